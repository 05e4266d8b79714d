/*
 * Polls by posting a callback to the Avalonia UI thread every 150 ms while running is set, then
 * posts one closing callback once Stop clears it. Pump blocks its calling thread until Stop is
 * called.
 */
using System;
using System.Threading;
using Avalonia.Threading;

namespace Interaction
{
  public partial class DispatcherPoller
  {
    internal CenteringView view;
    internal bool running;
    internal double threshold;
    internal double margin;

    public virtual void Refresh()
    {
    }

    public double Threshold
    {
      get { return threshold; }
      set { threshold = value; }
    }

    public double Margin
    {
      get { return margin; }
      set { margin = value; }
    }

    public void Stop()
    {
      this.running = false;
    }

    public void Pump()
    {
      while (this.running)
        {
          Dispatcher.UIThread.Post(new Action(new InteractionHelpers.ActionInvoker(this).Invoke2));
          Thread.Sleep(150);
        }

      Dispatcher.UIThread.Post(new Action(new InteractionHelpers.ActionInvokerTwo(this).InvokeAndDispose));
    }
  }
}
