/*
 * Hands out reference handles for a shared recorder: each CreateHandle call builds a new
 * ReferenceRecorder wired to the recorder given at construction.
 */
using App.Adapters;
using App.Contexts;
using App.Controls.Base;

namespace Adapters;

public class ReferenceProvider : HandleFactory
{
    protected readonly IColumnInfo recorder;

    public ReferenceProvider(IColumnInfo recorder)
    {
        this.recorder = recorder;
    }

    public IColumnInfo Recorder
    {
        get
        {
            return this.recorder;
        }
    }

    public override IHandleSource CreateHandle()
    {
        return new ReferenceRecorder(this.recorder);
    }
}
