using System;

namespace App.Controls
{
    /// <summary>
    /// Where an element sits in its layer: xu is its slot, 0 to 7, inside the layer's block of ten
    /// z-indexes.
    /// </summary>
    [Serializable]
    public class LayerInfo
    {
        internal readonly int xu;

        public LayerInfo(int slot)
        {
            xu = slot;
        }
    }
}
