using System.Collections;
using System.Xml;
using App.Panels;
using Factories;
using Flows;
using Model;

namespace App.Layout
{
    /// <summary>
    /// Represents an element that shows an image chosen from a list.
    /// </summary>
    public partial class ImageItem: ElementBase, IImageOwner
    {
        private ImageEntry imageItem;
        private string imageName;
        private bool imageNameValid;        
        private int imageIndex;
        private bool enabled;
        private event DragHandler changing;
        private event DragHandler changed;

        /// <summary>
        /// Adds a handler called when a member is changing.
        /// </summary>
        public void AddChanging(DragHandler handler)
        {
            changing += handler;
        }

        /// <summary>
        /// Removes a handler called when a member is changing.
        /// </summary>
        public void RemoveChanging(DragHandler handler)
        {
            changing -= handler;
        }

        /// <summary>
        /// Adds a handler called when a member has been changed.
        /// </summary>
        public void AddChanged(DragHandler handler)
        {
            changed += handler;
        }

        /// <summary>
        /// Removes a handler called when a member has been changed.
        /// </summary>
        public void RemoveChanged(DragHandler handler)
        {
            changed -= handler;
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        public ImageEntry GetImage()
        {
            return imageItem;
        }

        /// <summary>
        /// Sets the image.
        /// </summary>
        public void SetImage(ImageEntry value)
        {
            if (!object.ReferenceEquals(imageItem, value)) {
                OnChanging(Corner.Image);                    
                imageItem  = value;
                // The index is computed before the validity flag, because MakeImageNameValid reads
                // imageIndex.
                imageIndex = GetIndex();
                imageNameValid = MakeImageNameValid();
                OnChanged(Corner.Image);
            }
        }

        /// <summary>
        /// Gets the image name.
        /// </summary>
        public string GetTitle()
        {
            return imageName;
        }

        /// <summary>
        /// Sets the image name.
        /// </summary>
        public void SetTitle(string value)
        {
            // An unchanged name raises no events and records nothing.
            if (imageName != value) {
                OnChanging(Corner.Title);
                imageName = value;
                OnChanged(Corner.Title);
            }
        }

        /// <summary>
        /// Gets whether the item is enabled.
        /// </summary>
        public bool GetIsEnabled()
        {
            return enabled;
        }

        /// <summary>
        /// Sets whether the item is enabled.
        /// </summary>
        public void SetIsEnabled(bool value)
        {
            if (enabled != value) {
                OnChanging(Corner.Enabled);
                enabled = value;
                OnChanged(Corner.Enabled);
            }
        }

        /// <summary>
        /// Gets the image and its name at the same time.
        /// </summary>
        public ItemState CaptureState()
        {
            return new ItemState(this, imageItem, imageName);
        }

        /// <summary>
        /// Sets the image and its name at the same time.
        /// </summary>
        public void RestoreState(ItemState value)
        {
            // Both differences are worked out before anything is set, because SetTitle and
            // SetImage change the fields being compared.
            bool changed1 = (imageName != value.GetTitle());
            bool changed2 = (!object.ReferenceEquals(imageItem, value.GetImage()));
            if (changed1 || changed2) {
                // The single title and image changes are nested inside Both events, so the
                // recorder brackets them with a log message and a reset notice.
                OnChanging(Corner.Both);
                SetTitle(value.GetTitle());
                SetImage(value.GetImage());
                OnChanged(Corner.Both);
            }
        }

        /// <summary>
        /// Returns the list of available images.
        /// </summary>
        public virtual ItemSource GetItemList()
        {
            return ItemSource.Default;
        }

        /// <summary>
        /// Returns whether the image refers to the list.
        /// </summary>
        public bool IsValid()
        {
            return imageNameValid;
        }

        /// <summary>
        /// Returns whether no image may be chosen.
        /// </summary>
        public virtual bool AllowsNone()
        {
            return false;
        }

        /// <summary>
        /// Returns the default image.
        /// </summary>
        protected virtual ImageEntry GetDefaultImage()
        {
            return null;
        }

        /// <summary>
        /// Returns the default image name.
        /// </summary>
        protected virtual string GetDefaultTitle()
        {
            return null;
        }

        /// <summary>
        /// Returns whether the item is enabled by default.
        /// </summary>
        protected virtual bool GetDefaultEnabled()
        {
            return true;
        }

        /// <summary>
        /// Invokes when the member is changing.
        /// </summary>
        /// <param name="member">The event member.</param>
        protected virtual void OnChanging(Corner member)
        {
            if (changing != null) {
                changing(this, member);
            }
            if (cachedView != null) {
                ((ImageLayerSink)cachedView).OnChanging(member);
            }
            // The cast holds only while CreateLayer returns an ImageLayer.
            if (cachedLayer != null) {
                ((ImageLayer)cachedLayer).RecordBefore(member);
            }
        }

        /// <summary>
        /// Invokes after the member was changed.
        /// </summary>
        /// <param name="member">The event member.</param>
        protected virtual void OnChanged(Corner member)
        {
            if (cachedLayer != null) {
                ((ImageLayer)cachedLayer).RecordAfter(member);
            }
            if (cachedView != null) {
                ((ImageLayerSink)cachedView).OnChanged(member);
            }
            if (changed != null) {
                changed(this, member);
            }
        }

        /// <summary>
        /// Creates a view for the item.
        /// </summary>
        protected override ShapeView CreateView()
        {
            return new ImageLayerSink(this);
        }

        /// <summary>
        /// Creates a recorder for the item.
        /// </summary>
        protected override ShapePart CreateLayer()
        {
            return new ImageLayer(this);
        }
        
        private int GetIndex()
        {
            // The index is -1 when the list is empty or does not contain the image.
            IList items = GetItemList().GetItems();
            if (items.Count == 0) {
                return -1;
            } else {
                return items.IndexOf(imageItem);
            }
        }

        private bool MakeImageNameValid()
        {
            IList items = GetItemList().GetItems();                        
            // A null image always counts as valid; any other image is valid only if it was found
            // in a non-empty list.
            if ((imageItem == null) || (items.Count > 0 && (imageIndex >= 0))) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Creates a new item.
        /// </summary>
        public ImageItem()
        {
            imageItem  = GetDefaultImage();
            imageName  = GetDefaultTitle();
            // The index and validity use the virtual GetItemList, so they are computed after the
            // image is set.
            imageIndex = GetIndex();
            imageNameValid = MakeImageNameValid();
            enabled = GetDefaultEnabled();
            selection = GetDefaultSelection();
        }

        /// <summary>
        /// Resets the item.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            imageItem  = GetDefaultImage();
            imageName  = GetDefaultTitle();
            imageIndex = GetIndex();
            imageNameValid = MakeImageNameValid();
            enabled = GetDefaultEnabled();
            selection = GetDefaultSelection();
        }

        /// <summary>
        /// Copies state from another item to this one.
        /// </summary>
        /// <param name="layer">The item from which we copy.</param>
        public override void Assign(IShape layer)
        {
            base.Assign(layer);
            ImageItem layer2 = (ImageItem)layer;
            imageItem  = layer2.imageItem;
            imageName  = layer2.imageName;
            // The index from the other item is reused only when both items use the same list
            // instance; otherwise it is looked up again.
            if (!object.ReferenceEquals(GetItemList(), layer2.GetItemList())) {
                imageIndex = GetIndex();
                imageNameValid = MakeImageNameValid();
            } else {
                imageIndex = layer2.imageIndex;
                imageNameValid = layer2.imageNameValid;
            }
            enabled = layer2.enabled;
            selection = layer2.selection;
        }

        /// <summary>
        /// Reads the image reference from the XML.
        /// </summary>
        private void ReadImageReference(XmlReader reader)
        {
            // The list-id attribute counts from one, for example list-id 1 maps to index 0. A
            // missing or out-of-range id throws.
            int index = System.Xml.XmlConvert.ToInt32(reader.GetAttribute("list-id"))-1;
            imageItem = (ImageEntry)GetItemList().GetItems()[index];
            // The names list must line up with the items list by index.
            imageName = (string)GetItemList().GetNames()[index];
            imageIndex = index;
            imageNameValid = true;
        }
    }
}
