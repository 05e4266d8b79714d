/*
 * Dispatcher holds a private nested Invoker, whose Run passes its action to the static
 * Dispatcher.Execute.
 */
namespace Abstractions
{
    public partial class Dispatcher
    {
        public Dispatcher()
        {
        }

        private sealed partial class Invoker
        {
            public Invoker()
            {
            }

            internal void Run()
            {
                Dispatcher.Execute(action);
            }
        }
    }
}
