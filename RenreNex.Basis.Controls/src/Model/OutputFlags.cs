/*
 * Two enums, each with members Value0 and Value1 set to 0 and 1.
 */
namespace Model
{
	public enum OutputFlag
	{
		Value0 = 0,
		Value1 = 1,
	}
	public enum OutputChoice
	{
		Value0 = 0,
		Value1 = 1,
	}
}
