/*
 * Extends Dispatcher with a constructor that takes a SwitchTarget, plus Subscribe and Unsubscribe
 * methods for DispatchSubscriber whose bodies are empty.
 */
using App.Containers;

namespace Listening
{
    /// <summary>
    /// A dispatcher that accepts subscribers.
    /// </summary>
    public class DispatchListener : Dispatcher
    {
        public DispatchListener(SwitchTarget target) : base(target)
        {
        }

        public void Subscribe(DispatchSubscriber subscriber)
        {
        }

        public void Unsubscribe(DispatchSubscriber subscriber)
        {
        }
    }
}
