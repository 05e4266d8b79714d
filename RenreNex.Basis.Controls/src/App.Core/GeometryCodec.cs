using System;
using System.Xml;

namespace App.Core
{
    /// <summary>
    /// Text forms of the geometry and binary data kept in the project file: a point or a size is
    /// its two numbers separated by a space, in invariant form; bytes are Base64.
    /// </summary>
    public static class GeometryCodec
    {
        public static string PointToText(PointD point)
        {
            return XmlConvert.ToString(point.GetX()) + " " + XmlConvert.ToString(point.GetY());
        }

        public static PointD ParsePoint(string text)
        {
            string[] parts = Split(text);
            return new PointD(XmlConvert.ToDouble(parts[0]), XmlConvert.ToDouble(parts[1]));
        }

        public static string SizeToText(PointD size)
        {
            return PointToText(size);
        }

        public static PointD ParseSize(string text)
        {
            return ParsePoint(text);
        }

        public static string BytesToBase64(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        public static byte[] Base64ToBytes(string text)
        {
            return Convert.FromBase64String(text.Trim());
        }

        private static string[] Split(string text)
        {
            string[] parts = (text ?? string.Empty).Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2)
            {
                throw new XmlException("Expected two numbers: " + text);
            }
            return parts;
        }
    }
}
