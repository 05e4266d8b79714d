/*
 * Three sort modes; Ascending is 0 and so the default of an unset field.
 */
namespace Commands
{
    public enum SortMode
    {
        Ascending = 0,
        Descending = 1,
        None = 2,
    }
}
