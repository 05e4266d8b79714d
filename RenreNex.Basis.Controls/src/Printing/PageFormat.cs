/*
 * Holds the six settings that a printed item carries. Each value changes only through its own Set
 * method or through CopyTo, which overwrites every value on another format. PrintedItem and both
 * template bases each own one. PageSettings.CreateFrom and the templates' ApplyDefaults copy a
 * format onto a new item with CopyTo.
 */
using System;
using RenreNex.Basis;

namespace Printing {
    /// <summary>
    /// The format of a printed page: layout, margin, header and theme, and whether the header
    /// and the theme are shown.
    /// </summary>
    [Serializable]
    public class PageFormat {
        public Settings.PageLayout Layout { get; private set; }

        /// <summary>
        /// Kept exactly as given: SetMargin checks no range, so zero or negative margins pass
        /// through.
        /// </summary>
        public int Margin { get; private set; }

        public PageText Header { get; private set; }

        public PageText Theme { get; private set; }

        public bool HeaderVisible { get; private set; }

        public bool ThemeApplied { get; private set; }

        public void SetLayout(Settings.PageLayout value) {
            this.Layout = value;
        }

        public void SetMargin(int value) {
            this.Margin = value;
        }

        public void SetHeader(PageText value) {
            this.Header = value;
        }

        public void SetTheme(PageText value) {
            this.Theme = value;
        }

        public void SetHeaderVisible(bool value) {
            this.HeaderVisible = value;
        }

        public void SetThemeApplied(bool value) {
            this.ThemeApplied = value;
        }

        /// <summary>
        /// Overwrites all six values of the target with this format's values, so nothing of the
        /// target survives. A null target throws NullReferenceException, and copying a format onto
        /// itself changes nothing.
        /// </summary>
        internal void CopyTo(PageFormat other) {
            other.Layout = this.Layout;
            other.Margin = this.Margin;
            other.Header = this.Header;
            other.Theme = this.Theme;
            other.HeaderVisible = this.HeaderVisible;
            other.ThemeApplied = this.ThemeApplied;
        }
    }
}
