/*
 * Declares an empty class with only a parameterless constructor and no state.
 */
namespace Abstractions
{
    public class CommandRoot
    {
        public CommandRoot()
        {
        }
    }
}
