/*
 * Adapts an enumerator of visual items into one over their sources: Current reads Source from the
 * wrapped enumerator's current item, and moving, resetting and disposing pass straight through to
 * it.
 */
using System.Collections;
using System.Collections.Generic;

namespace App.Controls
{
    public partial class VisualEnumerator
    {
        public VisualEnumerator(IEnumerator<global::Visuals.VisualItem> enumerator)
        {
            this.enumerator = enumerator;
        }

        /// <summary>
        /// The source of the current visual.
        /// </summary>
        public IVisualSource Current
        {
            // The source is read anew on each call, since nothing is cached between MoveNext
            // calls.
            get { return enumerator.Current.Source; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            return enumerator.MoveNext();
        }

        public void Reset()
        {
            enumerator.Reset();
        }

        public void Dispose()
        {
            enumerator.Dispose();
        }
    }
}
