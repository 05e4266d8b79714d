/*
 * Event arguments carrying a TrackedCollectionBase; Value() asks that state for its owner on each
 * call instead of storing the owner.
 */
using Core;
using Wrappers;

namespace App.Contexts;

public class ModelEventArgs : IValueHolder
{
    protected readonly TrackedCollectionBase state;

    public TrackedCollectionBase State
    {
        get
        {
            return this.state;
        }
    }

    public IBindingSource Value()
    {
        return this.state.GetOwner();
    }

    public ModelEventArgs(TrackedCollectionBase state)
    {
        this.state = state;
    }
}
