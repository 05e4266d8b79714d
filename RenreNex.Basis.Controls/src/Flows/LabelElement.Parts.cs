using System;

namespace Flows
{
    public partial class LabelElement
    {
        /// <summary>
        /// The default text of a caption label.
        /// </summary>
        protected const string CaptionText = "Caption";

        /// <summary>
        /// The default text of a plain label.
        /// </summary>
        protected const string DefaultCaption = "Label";

        private string cfy;
        private int cfz;
        private bool cga;
        private EventHandler<App.Layout.LayoutChangedEventArgs> cge;

        /// <summary>
        /// Gets the default title of the label.
        /// </summary>
        protected virtual string GetDefaultTitle()
        {
            return null;
        }

        /// <summary>
        /// Gets the default secondary value of the label.
        /// </summary>
        protected virtual int GetDefaultSecondary()
        {
            return 0;
        }

        /// <summary>
        /// Gets the default flag of the label.
        /// </summary>
        protected virtual bool GetDefaultTertiary()
        {
            return false;
        }

        /// <summary>
        /// Gets the title of the label.
        /// </summary>
        public string GetTitle()
        {
            return cfy;
        }

        /// <summary>
        /// Gets the secondary value of the label.
        /// </summary>
        public int GetSecondary()
        {
            return cfz;
        }

        /// <summary>
        /// Gets the flag of the label.
        /// </summary>
        public bool GetTertiary()
        {
            return cga;
        }

        /// <summary>
        /// Sets the text of the label.
        /// </summary>
        public void SetText(string value)
        {
            if (!Object.Equals(text, value))
            {
                RaiseRenderedLayers(Model.Sizing.A);
                text = value;
                RaiseMeasuredLayers(Model.Sizing.A);
            }
        }

        /// <summary>
        /// Sets the title of the label.
        /// </summary>
        public void SetTitle(string value)
        {
            if (!Object.Equals(cfy, value))
            {
                RaiseRenderedLayers(Model.Sizing.B);
                cfy = value;
                RaiseMeasuredLayers(Model.Sizing.B);
            }
        }

        /// <summary>
        /// Sets the secondary value of the label.
        /// </summary>
        public void SetSecondary(int value)
        {
            if (cfz != value)
            {
                RaiseRenderedLayers(Model.Sizing.a);
                cfz = value;
                RaiseMeasuredLayers(Model.Sizing.a);
            }
        }

        /// <summary>
        /// Sets the flag of the label.
        /// </summary>
        public void SetTertiary(bool value)
        {
            if (cga != value)
            {
                RaiseRenderedLayers(Model.Sizing.b);
                cga = value;
                RaiseMeasuredLayers(Model.Sizing.b);
            }
        }

        /// <summary>
        /// Gets the number of lines of the text.
        /// </summary>
        public int GetLineCount()
        {
            return string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length;
        }

        public void AddLayoutChanged(EventHandler<App.Layout.LayoutChangedEventArgs> handler)
        {
            cge += handler;
        }

        public void RemoveLayoutChanged(EventHandler<App.Layout.LayoutChangedEventArgs> handler)
        {
            cge -= handler;
        }
    }
}
