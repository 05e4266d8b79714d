namespace App.Layout
{
    public partial class CurveShape
    {
        private bool cdc;
        private int cde;
        private int cdf;
        private readonly App.Panels.PointSequence points = new App.Panels.PointSequence();

        /// <summary>
        /// Gets the default flag of the curve.
        /// </summary>
        protected virtual bool l()
        {
            return false;
        }

        /// <summary>
        /// Gets the default line style of the curve.
        /// </summary>
        protected virtual int h()
        {
            return 0;
        }

        /// <summary>
        /// Gets the default color of the curve, as ARGB.
        /// </summary>
        protected virtual int I()
        {
            return unchecked((int)0xFF000000);
        }

        public bool GetFlag()
        {
            return cdc;
        }

        public void SetFlag(bool value)
        {
            if (cdc != value)
            {
                OnPointsChanging(Weight.Flag);
                cdc = value;
                OnPointsChanged(Weight.Flag);
            }
        }

        public int GetLineStyle()
        {
            return cde;
        }

        public void SetStyle(int value)
        {
            if (cde != value)
            {
                OnPointsChanging(Weight.Style);
                cde = value;
                OnPointsChanged(Weight.Style);
            }
        }

        public int GetColor()
        {
            return cdf;
        }

        public void SetColor(int value)
        {
            if (cdf != value)
            {
                OnPointsChanging(Weight.Color);
                cdf = value;
                OnPointsChanged(Weight.Color);
            }
        }

        /// <summary>
        /// Gets the points of the curve.
        /// </summary>
        public App.Panels.PointSequence GetPoints()
        {
            return points;
        }
    }
}
