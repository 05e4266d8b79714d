/*
 * Exposes a shape-and-image element's border, border weight, filling and image title to a property
 * grid, passing each get and set directly to one of the two layers a subclass supplies. Bind runs
 * when the first listener subscribes to the sheet's changing or changed events and hooks the
 * before- and after-change notifications of both layers. Unbind runs when the last listener leaves
 * and removes them again. A change to either layer is raised as the sheet's own changing or
 * changed event, so a grid bound to the sheet refreshes whichever layer moved.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using App.Layout;
using Flows;
using Model;

namespace RenreNex.Sheets
{
    /// <summary>
    /// The properties of an element drawn as a shape with an image: the border and the filling
    /// of the shape, and the title of the image.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class ShapedImagePropertySheet : PropertySheet
    {
        protected abstract ShapeElement ShapeLayer { get; }

        protected abstract ImageItem ImageLayer { get; }

        protected override void Bind()
        {
            base.Bind();
            ShapeLayer.AddBeforeChange(new ScrollHandler(ShapeLayerChanging));
            ShapeLayer.AddAfterChange(new ScrollHandler(ShapeLayerChanged));
            ImageLayer.AddChanging(new DragHandler(ImageLayerChanging));
            ImageLayer.AddChanged(new DragHandler(ImageLayerChanged));
        }

        protected override void Unbind()
        {
            base.Unbind();
            ShapeLayer.RemoveBeforeChange(new ScrollHandler(ShapeLayerChanging));
            ShapeLayer.RemoveAfterChange(new ScrollHandler(ShapeLayerChanged));
            ImageLayer.RemoveChanging(new DragHandler(ImageLayerChanging));
            ImageLayer.RemoveChanged(new DragHandler(ImageLayerChanged));
        }

        /// <summary>
        /// The arguments are ignored, so a change to any member of the shape layer is reported as
        /// one sheet-wide change.
        /// </summary>
        private void ShapeLayerChanging(ShapeElement layer, Placement member)
        {
            OnPropertySheetChanging(EventArgs.Empty);
        }

        private void ShapeLayerChanged(ShapeElement layer, Placement member)
        {
            OnPropertySheetChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The image layer's notifications feed the same sheet events as the shape layer's, so
        /// listeners cannot tell which layer changed.
        /// </summary>
        private void ImageLayerChanging(ImageItem layer, Corner member)
        {
            OnPropertySheetChanging(EventArgs.Empty);
        }

        private void ImageLayerChanged(ImageItem layer, Corner member)
        {
            OnPropertySheetChanged(EventArgs.Empty);
        }

        [PropertyName("Border Shape")]
        [Category("Shape")]
        [Description("Has the shape border?")]
        public bool IsBordered
        {
            get { return ShapeLayer.GetBordered(); }
            set { ShapeLayer.SetBordered(value); }
        }

        /// <summary>
        /// The converter only governs how the grid shows and parses the width; the int itself goes
        /// to the shape layer unchanged.
        /// </summary>
        [PropertyName("Border Weight")]
        [Category("Shape")]
        [Description("The border weight")]
        [TypeConverter(typeof(WeightPropertyConverter))]
        public int BorderWeight
        {
            get { return ShapeLayer.GetBorderWidth(); }
            set { ShapeLayer.SetBorderWidth(value); }
        }

        [PropertyName("Fill Shape")]
        [Category("Shape")]
        [Description("Has the shape filling?")]
        public bool IsFilled
        {
            get { return ShapeLayer.GetFilled(); }
            set { ShapeLayer.SetFilled(value); }
        }

        /// <summary>
        /// The converter shapes the title's text in the grid, while the value read or written is
        /// the image layer's own title.
        /// </summary>
        [PropertyName("Image Title")]
        [Category("Image")]
        [Description("The title of the image")]
        [TypeConverter(typeof(TextPropertyConverter))]
        public string ImageTitle
        {
            get { return ImageLayer.GetTitle(); }
            set { ImageLayer.SetTitle(value); }
        }
    }
}
