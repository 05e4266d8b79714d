using c;
using Shapes;

namespace Diagram;

/// <summary>
/// Represents an abstract drawing surface.
/// </summary>
public abstract class Surface : SurfaceBase
{
    /// <summary>
    /// Instantiates the surface by the specified text of label.
    /// </summary>
    public Surface(string labelText) : base(labelText)
    {
    }

    /// <summary>
    /// Gets the handler of the surface, creating it on first use.
    /// </summary>
    protected override SurfaceHandlerBase GetHandler()
    {
        // The handler is created lazily, once per surface; later calls return the same instance.
        if (mHandler == null)
        {
            mHandler = new SurfaceState(this);
        }
        return mHandler;
    }

    private SurfaceHandlerBase? mHandler;

    /// <summary>
    /// The state keeps a back reference to its surface, so it lives exactly as long as the surface
    /// that owns it.
    /// </summary>
    private class SurfaceState : SurfaceHandlerBase
    {
        public SurfaceState(Surface surface)
        {
            mSurface = surface;
        }

        private readonly Surface mSurface;
    }
}
