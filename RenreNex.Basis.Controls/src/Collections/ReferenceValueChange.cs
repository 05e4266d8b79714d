/*
 * Undoable step that sets the target of an owner's reference: the new target on apply and the old
 * one on revert, each written between the owner's BeginUpdate and EndUpdate.
 */
using App.Diagrams.Links;
using Modifications;

namespace Collections;

/// <summary>
/// A change of the target of a bound reference.
/// </summary>
public class ReferenceValueChange : SelectionBase
{
    private ReferenceBinding owner;
    private object newValue;
    private bool hasNewValue;
    private bool hasOldValue;
    private object oldValue;

    /// <inheritdoc/>
    public override void OnApply()
    {
        base.OnApply();
        if (hasNewValue)
        {
            owner.BeginUpdate();
            owner.GetReference().SetTarget(newValue);
            owner.EndUpdate();
        }
    }

    /// <inheritdoc/>
    public override void OnRevert()
    {
        base.OnRevert();
        if (hasOldValue)
        {
            owner.BeginUpdate();
            owner.GetReference().SetTarget(oldValue);
            owner.EndUpdate();
        }
    }

    /// <inheritdoc/>
    public override bool IsRedundant()
    {
        // object.Equals also treats two null targets as equal, so such a change is redundant.
        return hasNewValue && hasOldValue && object.Equals(newValue, oldValue);
    }
}
