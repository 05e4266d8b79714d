/*
 * Holds the captured state of ChangeRegistry's change closures and the function objects that apply
 * a recorded change to a named item. Each nested partial class here adds a single readonly step
 * field, which holds the value or step object its closure works on. DeserializeAction and
 * StepAction are F# functions from INamedItem to unit. The first lets a stored property value
 * deserialize itself onto the item. The second casts the item to a composite element and runs an
 * undo action on it. ShapeUpdates passes an action to the array search over a composite node's
 * elements, starting at the first element.
 */
using System;
using App.Bases;
using App.Contracts;
using App.Model;
using Microsoft.FSharp.Core;
using Shapes;

namespace XmlParsing;

internal static partial class ChangeRegistry
{
    internal sealed partial class ApplyFirstValue
    {
        /// <summary>
        /// Being readonly, each step field can be set only at construction, so the object a closure
        /// works on cannot be swapped afterwards.
        /// </summary>
        internal readonly ZOrderValue step;
    }

    internal sealed partial class ApplySecondValue
    {
        /// <summary>
        /// ApplySecondValue and ApplyThirdValue hold the same type, ValueChangeStep. The later
        /// pairs likewise share BoundsStep, MoveStartStep, MoveFinishStep, ShapeKindStep,
        /// StrokeStep, StrokeWidthStep, StrokeDashStep, FillStep and NameStep.
        /// </summary>
        internal readonly ValueChangeStep step;
    }

    internal sealed partial class ApplyThirdValue
    {
        internal readonly ValueChangeStep step;
    }

    internal sealed partial class ApplyFourthValue
    {
        internal readonly BoundsValue step;
    }

    internal sealed partial class ApplyFifthValue
    {
        internal readonly BoundsStep step;
    }

    internal sealed partial class ApplySixthValue
    {
        internal readonly BoundsStep step;
    }

    internal sealed partial class RaiseAndSetDefault
    {
        internal readonly MoveStartValue step;
    }

    internal sealed partial class RaiseAndSetFlag
    {
        internal readonly MoveFinishValue step;
    }

    internal sealed partial class RaiseAndSetAlt
    {
        internal readonly MoveStartStep step;
    }

    internal sealed partial class ApplyAltValue
    {
        internal readonly MoveStartStep step;
    }

    internal sealed partial class ClearFlag
    {
        internal readonly MoveFinishStep step;
    }

    internal sealed partial class RaiseAndSetOther
    {
        internal readonly MoveFinishStep step;
    }

    internal sealed partial class SetGroupOne
    {
        /// <summary>
        /// SetGroupOne to SetGroupFour and WriteTextChild each hold a value object rather than a
        /// step: shape kind, brush, stroke width, stroke dash and fill.
        /// </summary>
        internal readonly ShapeKindValue step;
    }

    internal sealed partial class SetGroupTwo
    {
        internal readonly BrushValue step;
    }

    internal sealed partial class SetGroupThree
    {
        internal readonly StrokeWidthValue step;
    }

    internal sealed partial class SetGroupFour
    {
        internal readonly StrokeDashValue step;
    }

    internal sealed partial class WriteTextChild
    {
        internal readonly FillValue step;
    }

    internal sealed partial class SetGroupFive
    {
        internal readonly ShapeKindStep step;
    }

    internal sealed partial class SetGroupSix
    {
        internal readonly ShapeKindStep step;
    }

    internal sealed partial class SetGroupSeven
    {
        internal readonly StrokeStep step;
    }

    internal sealed partial class SetGroupEight
    {
        internal readonly StrokeStep step;
    }

    internal sealed partial class SetGroupNine
    {
        internal readonly StrokeWidthStep step;
    }

    internal sealed partial class SetGroupTen
    {
        internal readonly StrokeWidthStep step;
    }

    internal sealed partial class SetGroupEleven
    {
        internal readonly StrokeDashStep step;
    }

    internal sealed partial class SetGroupTwelve
    {
        internal readonly StrokeDashStep step;
    }

    internal sealed partial class WriteChildA
    {
        internal readonly FillStep step;
    }

    internal sealed partial class WriteChildB
    {
        internal readonly FillStep step;
    }

    internal sealed partial class ApplyNameValue
    {
        /// <summary>
        /// ApplyNameValue holds a NameValue, while ApplyTitleValue and ApplyLabelValue both hold a
        /// NameStep.
        /// </summary>
        internal readonly NameValue step;
    }

    internal sealed partial class ApplyTitleValue
    {
        internal readonly NameStep step;
    }

    internal sealed partial class ApplyLabelValue
    {
        internal readonly NameStep step;
    }

    /// <summary>
    /// Replays a property value on the element it names.
    /// </summary>
    [Serializable]
    internal sealed class DeserializeAction : FSharpFunc<INamedItem, Unit>
    {
        /// <summary>
        /// The recorded value applies itself through its own Deserialize method, so Invoke adds
        /// nothing beyond that call.
        /// </summary>
        internal readonly PropertyValue value;

        internal DeserializeAction(PropertyValue value)
        {
            this.value = value;
        }

        public override Unit Invoke(INamedItem item)
        {
            this.value.Deserialize(item);
            // Compiled F# code represents the unit value as null, and unit is what this function
            // returns.
            return null;
        }
    }

    /// <summary>
    /// Runs an undo step's action on the node it names, which must be a node made of elements.
    /// </summary>
    internal sealed class StepAction : FSharpFunc<INamedItem, Unit>
    {
        /// <summary>
        /// The action takes a composite element, not just any named item. The cast in Invoke
        /// enforces this.
        /// </summary>
        internal readonly Action<CompositeGraphElement> action;

        internal StepAction(Action<CompositeGraphElement> action)
        {
            this.action = action;
        }

        public override Unit Invoke(INamedItem item)
        {
            // Any other kind of item throws InvalidCastException here.
            this.action((CompositeGraphElement)item);
            return null;
        }
    }
}

/// <summary>
/// Finds the element of a kind among the elements of a node and runs an action on it. A node
/// without such an element throws, so a change is never silently dropped.
/// </summary>
public static class ShapeUpdates
{
    /// <summary>
    /// The four Apply overloads differ only in the element type the F# action accepts, and the
    /// compiler picks one from the action's type. Each overload searches the host's elements from
    /// index 0.
    /// </summary>
    public static GraphNode Apply(CompositeGraphElement host, FSharpFunc<ObservableShape, Unit> action)
    {
        return ArraySearch.FindFromConnector(action, host.Elements, 0);
    }

    public static GraphNode Apply(CompositeGraphElement host, FSharpFunc<DrawingElement, Unit> action)
    {
        return ArraySearch.FindFromConnector(action, host.Elements, 0);
    }

    public static GraphNode Apply(CompositeGraphElement host, FSharpFunc<ShapeElement, Unit> action)
    {
        return ArraySearch.FindFromConnector(action, host.Elements, 0);
    }

    public static GraphNode Apply(CompositeGraphElement host, FSharpFunc<NamedItem, Unit> action)
    {
        return ArraySearch.FindFromConnector(action, host.Elements, 0);
    }

    /// <summary>
    /// The first widget among the elements of the node.
    /// </summary>
    public static DrawingElement FindDrawing(CompositeGraphElement host)
    {
        // The cast throws InvalidCastException when FindLeaf returns an object of another type.
        return (DrawingElement)ArraySearch.FindLeaf(host.Elements, 0);
    }
}
