using Adapters;

namespace Collections;

public partial class PropertyChange
{
    private readonly ValueSource source;

    protected PropertyChange()
    {
    }

    protected PropertyChange(ValueSource source)
    {
        this.source = source;
    }

    /// <summary>
    /// Return the value source the change applies to.
    /// </summary>
    public ValueSource GetSource()
    {
        return source;
    }

    /// <summary>
    /// Suspend the notifications of the source while the change writes into it.
    /// </summary>
    protected void SuspendSource()
    {
        source.Suspend();
    }

    protected void ResumeSource()
    {
        source.Resume();
    }
}
