using System;
using App.Contracts;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace App.Bases
{
    /// <summary>
    /// The page setup that printing follows: the page format, the margin kept inside the page's
    /// printable area, and the area left to draw on. Changed is raised when the format changes,
    /// AreaChanged when the area left changes with it.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class SettingsControl
    {
        internal readonly FormatCell ix;
        internal readonly double iy;
        internal SettingStore iz;
        internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> jc;
        internal readonly FSharpEvent<EventHandler<EventArgs>, EventArgs> ja;
        internal readonly FSharpFunc<EventArgs, Unit> formatChanged;

        public SettingsControl(PageFormat format, double margin)
        {
            FSharpRef<SettingsControl> self = new FSharpRef<SettingsControl>(null);
            this.ix = new FormatCell(format);
            this.iy = margin;
            this.iz = new SettingStore(format, margin);
            this.jc = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
            this.ja = new FSharpEvent<EventHandler<EventArgs>, EventArgs>();
            this.formatChanged = new global::XmlParsing.PageSetupReaders.Domain(this, self);
            self.contents = this;
        }

        public PageFormat Format()
        {
            return this.ix.GetFormat();
        }

        /// <summary>
        /// The area left to draw on.
        /// </summary>
        public Box Area()
        {
            return this.iz.it;
        }

        public void C(EventHandler<EventArgs> handler)
        {
            this.jc.Publish.AddHandler(handler);
        }

        public void c(EventHandler<EventArgs> handler)
        {
            this.jc.Publish.RemoveHandler(handler);
        }

        public IEvent<EventHandler<EventArgs>, EventArgs> AreaChanged()
        {
            return this.ja.Publish;
        }
    }

    /// <summary>
    /// The page format that a setup follows.
    /// </summary>
    [Serializable]
    public sealed class FormatCell
    {
        internal PageFormat value;

        public FormatCell(PageFormat value)
        {
            this.value = value;
        }

        public PageFormat GetFormat()
        {
            return this.value;
        }
    }

    /// <summary>
    /// The area left to draw on: the printable area of the page within the margin.
    /// </summary>
    [Serializable]
    public sealed class SettingStore
    {
        internal readonly Box it;

        public SettingStore(PageFormat format, double margin)
        {
            this.it = format.ImageableArea().Inflate(-margin, -margin);
        }
    }
}
