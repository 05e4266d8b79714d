namespace SfmNodes
{
    /// <summary>
    /// A value of a diagram model that is applied as a whole: the zoom and the scroll offset of
    /// the diagram. Its reverse undoes the scroll.
    /// </summary>
    public sealed class DiagramContext
    {
        private readonly double zoom;
        private readonly double offsetX;
        private readonly double offsetY;

        public DiagramContext(double zoom, double offsetX, double offsetY)
        {
            this.zoom = zoom;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        public double GetZoom()
        {
            return zoom;
        }

        /// <summary>
        /// Gets the context with the same zoom and the opposite offset.
        /// </summary>
        public DiagramContext Reverse()
        {
            return new DiagramContext(zoom, -offsetX, -offsetY);
        }

        public override bool Equals(object obj)
        {
            DiagramContext other = obj as DiagramContext;
            return other != null && other.zoom == zoom && other.offsetX == offsetX && other.offsetY == offsetY;
        }

        public override int GetHashCode()
        {
            return zoom.GetHashCode() ^ offsetX.GetHashCode() ^ offsetY.GetHashCode();
        }
    }
}
