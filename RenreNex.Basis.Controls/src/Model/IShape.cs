using System.Xml;

namespace Model
{
    /// <summary>
    /// The data of a diagram element: it is read and written as XML, copied from another element
    /// of its kind, reset to its defaults, shown by a view and recorded by a layer.
    /// </summary>
    public interface IShape
    {
        void WriteXml(XmlWriter writer);

        bool ReadXml(XmlReader reader);

        void Assign(IShape source);

        void Reset();

        ShapeView GetSurface();

        ShapePart GetStyle();
    }
}
