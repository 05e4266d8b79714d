/*
 * Supplies uniform doubles from the platform cryptographic generator, refilling one 8-byte buffer
 * on each call.
 */
namespace RenreNex.Lang.Simulations.Generators
{
	using System.Security.Cryptography;

	///<summary>
	/// A strong provider of the random instance.
	///</summary>
	public class StrongProvider : RandomProvider
	{
		private RandomNumberGenerator gen;
		private byte[] data;

		public StrongProvider() {
			this.gen = RandomNumberGenerator.Create();
			this.data = new byte[8];
		}

		public double NextDouble() {
			gen.GetBytes(data);

			long a = data[0] & 3;
			a = (a << 8) + data[1];
			a = (a << 8) + data[2];
			a = (a << 8) + data[3];

			long b = data[4] & 7;
			b = (b << 8) + data[5];
			b = (b << 8) + data[6];
			b = (b << 8) + data[7];

			// a holds 26 random bits and b holds 27, so the joined 53-bit integer divided by 2^53
			// lies in [0, 1).
			return ((a << 27) + b) / 9007199254740992.0;
		}
	}
}
