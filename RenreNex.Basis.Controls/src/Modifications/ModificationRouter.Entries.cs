/*
 * Adds the router's three entry fields: length, start and end.
 */
namespace Modifications
{
	public partial class ModificationRouter
	{
		private readonly LengthEntry lengthEntry;
		private readonly StartEntry startEntry;
		private readonly EndEntry endEntry;
	}
}
