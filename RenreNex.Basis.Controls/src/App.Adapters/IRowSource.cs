/*
 * A source that lets handlers subscribe to and leave collapse notifications through
 * CollapseHandler.
 */
namespace App.Adapters
{
    public interface IRowSource
    {
        [System.Runtime.CompilerServices.SpecialName]
        void AddCollapseHandler(CollapseHandler p0);

        [System.Runtime.CompilerServices.SpecialName]
        void RemoveCollapseHandler(CollapseHandler p0);
    }
}
