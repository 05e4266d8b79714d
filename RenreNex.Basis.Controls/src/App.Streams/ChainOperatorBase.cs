/*
 * Abstract subclass of SamplingTermBase that adds no members of its own.
 */
namespace App.Streams
{
    public abstract class ChainOperatorBase : global::App.Expressions.SamplingTermBase
    {
        protected ChainOperatorBase()
        {
        }
    }
}
