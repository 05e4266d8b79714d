using System;
using App.Contracts;

namespace XmlParsing
{
    /// <summary>
    /// The text of a page orientation as it stands in the XML.
    /// </summary>
    public static class UnitConverter
    {
        public static string Format(Orientation orientation)
        {
            return orientation == Orientation.Landscape ? "landscape" : "portrait";
        }

        public static Orientation Parse(string text)
        {
            if (string.Equals(text, "portrait"))
            {
                return Orientation.Portrait;
            }
            if (string.Equals(text, "landscape"))
            {
                return Orientation.Landscape;
            }
            throw new FormatException("Illegal page orientation " + text);
        }
    }
}
