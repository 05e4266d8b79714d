/*
 * Keeps a chart drawing current. Bind draws into a fresh Canvas, then hooks the source's Updated
 * and Changed events and the host container's SizeChanged event so that each one redraws that same
 * Canvas. Each hook is wrapped in a Subscription that holds the exact delegate it attached. The
 * three are gathered in one Subscriptions object, and disposing it detaches them in turn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using b;

namespace App.Controls
{
    public static partial class ChartBinding
    {
        public static IDisposable Bind(IChartHost host, IEventSource source)
        {
            var canvas = host.Container();
            var canvas2 = new Canvas();
            // The first draw happens before any handler is attached, so the Canvas has content
            // even if no event ever fires.
            Render(host, source, canvas2);

            // Subscribe to events
            var subscription1 =
                Subscribe<EventHandler<EventArgs>>(
                    h => source.Updated += h,
                    h => source.Updated -= h,
                    (sender, e) => Render(host, source, canvas2));
            var subscription2 =
                Subscribe<EventHandler<EventArgs>>(
                    h => source.Changed += h,
                    h => source.Changed -= h,
                    (sender, e) => Render(host, source, canvas2));
            var subscription3 =
                Subscribe<SizeChangedEventHandler>(
                    h => ((FrameworkElement)canvas).SizeChanged += h,
                    h => ((FrameworkElement)canvas).SizeChanged -= h,
                    (sender, e) => Render(host, source, canvas2));
            ((Panel)canvas.Content()).Children.Add(canvas2);
            return
                new Subscriptions(subscription1, subscription2, subscription3);
        }

        /// <summary>
        /// Attaches the handler at once and returns a token that later passes the same delegate
        /// instance to the remover, so exactly the handler that was added is detached.
        /// </summary>
        private static IDisposable Subscribe<THandler>(
            Action<THandler> add, Action<THandler> remove, THandler handler)
        {
            add(handler);
            return new Subscription<THandler>(remove, handler);
        }

        private sealed class Subscription<THandler> : IDisposable
        {
            private readonly Action<THandler> remove;
            private readonly THandler handler;

            public Subscription(Action<THandler> remove, THandler handler)
            {
                this.remove = remove;
                this.handler = handler;
            }

            public void Dispose()
            {
                remove(handler);
            }
        }

        internal sealed class Subscriptions : IDisposable
        {
            public IDisposable EventSubscription;
            public IDisposable ContentSubscription;
            public IDisposable SizeSubscription;

            public Subscriptions(
                IDisposable eventSubscription,
                IDisposable contentSubscription,
                IDisposable sizeSubscription)
            {
                EventSubscription = eventSubscription;
                ContentSubscription = contentSubscription;
                SizeSubscription = sizeSubscription;
            }

            /// <summary>
            /// Disposes the three tokens in field order, which detaches Updated, then Changed, then
            /// SizeChanged as they were passed in Bind.
            /// </summary>
            void IDisposable.Dispose()
            {
                EventSubscription.Dispose();
                ContentSubscription.Dispose();
                SizeSubscription.Dispose();
            }
        }
    }
}
