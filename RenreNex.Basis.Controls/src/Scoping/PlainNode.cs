/*
 * Declares PlainNode, which extends TimerNode. It keeps ProcessBuilder's kinds and flags apart
 * from the mode, which it fixes.
 */
using Core;
using ModelGraph;
using Models;

namespace Scoping
{
	/// <summary>
	/// Process node that reports kind Mode2.Value0.
	/// </summary>
	public class PlainNode : TimerNode
	{
		public PlainNode (ChangeArgs context, string moduleName)
			: base (context, moduleName)
		{
		}

		public PlainNode (ChangeArgs context, ChangeArgs rootContext, string moduleName)
			: base (context, rootContext, moduleName)
		{
		}

        /// <summary>
        /// TimerNode overrides nothing, so this mode is the one kind that differs from
        /// ProcessBuilder's.
        /// </summary>
        protected override Mode2 DefaultMode ()
        {
            return Mode2.Value0;
        }
	}
}
