/*
 * ChangeNotifier subclass that adds no members beyond a parameterless constructor.
 */
using Abstractions;

namespace App.Graphing
{
    public class SourceLink : ChangeNotifier
    {
        public SourceLink()
        {
        }
    }
}
