namespace RenreNex.Lang.Simulations.Generators
{
	// Every new noise generated is a function of the last generated value only. 
	// Half-period is enormously big in this implementations.
	public class NoiseGenerator
	{
		/// <summary>
		/// Two counters wrap at their own moduli; their sum gives the result's high and low bits.
		/// </summary>
		private static int c1 = 257;
		private static int c2 = 260;
		private static int m1 = 65536;
		private static int m2 = 65535;
		private static int s1 = 1002;
		private static int s2 = 2004;

		private static object noiseLock = new object();

		///<summary>
		/// Read noise as an integer from the interval [-(2^31-1), (2^31-1)].
		///</summary>
		public static int Next() {
			// The counters are static, so the lock keeps them consistent across threads.
			lock (noiseLock) {
				s1 += c1;
				s2 += c2 - 1;
				if (s1 >= m1)
					s1 -= m1;
				if (s2 >= m2)
					s2 -= m2;
				// s1 is shifted into the upper 16 bits, so a value of s1 at or above 32768 gives a
				// negative number.
				return (s1 << 16) | s2;
			}
		}
	}
}
