namespace App.Events;

using App.Model;
using Shapes;

/// <summary>
/// Queries over the shapes of composite elements.
/// </summary>
public static class ShapeQuery
{
    /// <summary>
    /// Determines whether the element contains a drawing element.
    /// </summary>
    public static bool ContainsLeafShape(CompositeGraphElement element)
    {
        var children = element.Elements;
        // A null child array throws ArgumentNullException.
        if (children == null)
        {
            throw new System.ArgumentNullException("array");
        }

        var found = false;
        var i = 0;

        // The scan stops at the first drawing element, and an empty array gives false.
        while (!found && i < children.Length)
        {
            found = children[i] is DrawingElement;
            i = i + 1;
        }

        return found;
    }
}
