// Stands in for the registration service of the program's maker, which cannot be reached from
// here: it makes no key and always refuses.
namespace App
{
	/// <summary>
	/// The answer of the registration service.
	/// </summary>
	public class Registration
	{
		private readonly bool valid;

		public Registration(bool valid)
		{
			this.valid = valid;
		}

		public bool IsValid()
		{
			return valid;
		}
	}

	/// <summary>
	/// The registration service: every request is refused.
	/// </summary>
	public static class RegistrationService
	{
		public static Registration Register()
		{
			return new Registration(false);
		}
	}
}
