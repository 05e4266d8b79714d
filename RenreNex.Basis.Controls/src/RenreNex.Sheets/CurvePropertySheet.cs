/*
 * Exposes a curve element's closed and smooth flags to a property grid by reading and writing them
 * directly on the layer a subclass supplies. It also turns the layer's points-changing and
 * points-changed notifications into the sheet's own changing and changed events. The base sheet
 * calls Bind when the first listener subscribes to either event and Unbind when the last one
 * leaves, so the layer is followed only while someone listens.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using App.Layout;

namespace RenreNex.Sheets
{
    /// <summary>
    /// The properties of an element drawn as a curve: whether the curve is closed and smooth.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class CurvePropertySheet : PropertySheet
    {
        /// <summary>
        /// Unbind builds its handlers from this property again, so they are removed from whatever
        /// layer it returns at that moment.
        /// </summary>
        protected abstract CurveShape CurveLayer { get; }

        protected override void Bind()
        {
            base.Bind();
            CurveLayer.AddPointsChanging(new LayoutHandler(CurveLayerChanging));
            CurveLayer.AddPointsChanged(new LayoutHandler(CurveLayerChanged));
        }

        protected override void Unbind()
        {
            base.Unbind();
            CurveLayer.RemovePointsChanging(new LayoutHandler(CurveLayerChanging));
            CurveLayer.RemovePointsChanged(new LayoutHandler(CurveLayerChanged));
        }

        /// <summary>
        /// The layer and member arguments are ignored, so any point change is reported as a change
        /// of the whole sheet.
        /// </summary>
        private void CurveLayerChanging(CurveShape layer, Weight member)
        {
            OnPropertySheetChanging(EventArgs.Empty);
        }

        private void CurveLayerChanged(CurveShape layer, Weight member)
        {
            OnPropertySheetChanged(EventArgs.Empty);
        }

        [PropertyName("Closed Curve")]
        [Category("Curve")]
        [Description("Is the curve closed?")]
        public bool IsClosed
        {
            get { return CurveLayer.GetIsClosed(); }
            set { CurveLayer.SetIsClosed(value); }
        }

        [PropertyName("Smooth Curve")]
        [Category("Curve")]
        [Description("Is the curve smooth?")]
        public bool IsSmooth
        {
            get { return CurveLayer.GetIsSmooth(); }
            set { CurveLayer.SetIsSmooth(value); }
        }
    }
}
