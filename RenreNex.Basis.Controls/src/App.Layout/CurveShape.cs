namespace App.Layout
{
    using System;
    using Factories;
    using global::Model;

    /// <summary>
    /// It represents a diagram curve.
    /// </summary>
    public partial class CurveShape : ElementBase
    {
        // Fields

        private int count;
        private bool isClosed;
        private bool isSmooth;

        // Constructors

        public CurveShape()
        {

            this.cdc = this.l();
            this.count = this.DefaultCount();
            this.cde = this.h();
            this.cdf = this.I();
            this.isClosed = this.DefaultIsClosed();
            this.isSmooth = this.DefaultIsSmooth();

        }
        // Events

        private LayoutHandler pointsChanging;

        /// <summary>
        /// Adds a handler that is invoked before changing the curve.
        /// </summary>
        public void AddPointsChanging(LayoutHandler value)
        {
            LayoutHandler handler2;
            LayoutHandler handler = this.pointsChanging;
            do
            {
                handler2 = handler;
                LayoutHandler handler3 = (LayoutHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<LayoutHandler>(ref this.pointsChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Removes a handler that is invoked before changing the curve.
        /// </summary>
        public void RemovePointsChanging(LayoutHandler value)
        {
            LayoutHandler handler2;
            LayoutHandler handler = this.pointsChanging;
            do
            {
                handler2 = handler;
                LayoutHandler handler3 = (LayoutHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<LayoutHandler>(ref this.pointsChanging, handler3, handler2);
            }
            while (handler != handler2);
        }

        private LayoutHandler pointsChanged;

        /// <summary>
        /// Adds a handler that is invoked after changing the curve.
        /// </summary>
        public void AddPointsChanged(LayoutHandler value)
        {
            LayoutHandler handler2;
            LayoutHandler handler = this.pointsChanged;
            do
            {
                handler2 = handler;
                LayoutHandler handler3 = (LayoutHandler)Delegate.Combine(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<LayoutHandler>(ref this.pointsChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        /// <summary>
        /// Removes a handler that is invoked after changing the curve.
        /// </summary>
        public void RemovePointsChanged(LayoutHandler value)
        {
            LayoutHandler handler2;
            LayoutHandler handler = this.pointsChanged;
            do
            {
                handler2 = handler;
                LayoutHandler handler3 = (LayoutHandler)Delegate.Remove(handler2, value);
                handler = System.Threading.Interlocked.CompareExchange<LayoutHandler>(ref this.pointsChanged, handler3, handler2);
            }
            while (handler != handler2);
        }

        // Properties

        /// <summary>
        /// Gets the count of the curve.
        /// </summary>
        public int GetCount()
        {
            return this.count;
        }

        /// <summary>
        /// Sets the count of the curve.
        /// </summary>
        public void SetCount(int value)
        {

            if (this.count != value)
            {

                this.OnPointsChanging(Weight.a);

                // changing the value
                this.count = value;

                this.OnPointsChanged(Weight.a);
            }
        }

        /// <summary>
        /// Gets the value indicating whether the curve is closed.
        /// </summary>
        public bool GetIsClosed()
        {
            return this.isClosed;
        }

        /// <summary>
        /// Sets the value indicating whether the curve is closed.
        /// </summary>
        public void SetIsClosed(bool value)
        {

            if (this.isClosed != value)
            {

                this.OnPointsChanging(Weight.C);

                // changing the value
                this.isClosed = value;

                this.OnPointsChanged(Weight.C);
            }
        }

        /// <summary>
        /// Gets the value indicating whether the curve is smooth.
        /// </summary>
        public bool GetIsSmooth()
        {
            return this.isSmooth;
        }

        /// <summary>
        /// Sets the value indicating whether the curve is smooth.
        /// </summary>
        public void SetIsSmooth(bool value)
        {

            if (this.isSmooth != value)
            {

                this.OnPointsChanging(Weight.c);

                // changing the value
                this.isSmooth = value;

                this.OnPointsChanged(Weight.c);
            }
        }

        /// <summary>
        /// The default count.
        /// </summary>
        protected virtual int DefaultCount()
        {
            return 1;
        }

        /// <summary>
        /// The default value indicating whether the curve is closed.
        /// </summary>
        protected virtual bool DefaultIsClosed()
        {
            return true;
        }

        /// <summary>
        /// The default value indicating whether the curve is smooth.
        /// </summary>
        protected virtual bool DefaultIsSmooth()
        {
            return false;
        }

        // Event-raising methods

        /// <summary>Raises the event before changing the curve.</summary>
        protected virtual void OnPointsChanging(Weight e)
        {
            if (this.pointsChanging != null)
            {
                this.pointsChanging(this, e);
            }

            if (this.cachedView != null)
            {
                AsView(this.cachedView).ModeChanged(e);
            }

            if (this.cachedLayer != null)
            {
                AsLayer(this.cachedLayer).RecordBefore(e);
            }
        }

        /// <summary>Raises the event after changing the curve.</summary>
        protected virtual void OnPointsChanged(Weight e)
        {
            if (this.cachedLayer != null)
            {
                AsLayer(this.cachedLayer).RecordAfter(e);
            }

            if (this.cachedView != null)
            {
                AsView(this.cachedView).ModeReset(e);
            }

            if (this.pointsChanged != null)
            {
                this.pointsChanged(this, e);
            }
        }

        // Private data conversion methods

        private static ModeSwitcher AsView(ShapeView p)
        {
            return (ModeSwitcher)p;
        }

        private static CurveLayer AsLayer(ShapePart o)
        {
            return (CurveLayer)o;
        }

        // Methods 

        protected override ShapeView CreateView()
        {
            return new ModeSwitcher(this);
        }

        protected override ShapePart CreateLayer()
        {
            return new CurveLayer(this);
        }

        // Methods

        /// <summary>
        /// It resets the diagram object state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            this.cdc = this.l();
            this.count = this.DefaultCount();
            this.cde = this.h();
            this.cdf = this.I();
            this.isClosed = this.DefaultIsClosed();
            this.isSmooth = this.DefaultIsSmooth();

        }

        /// <summary>
        /// It copies the data from the specified object.
        /// </summary>
        /// <param name="n">It specifies an object to copy the data 
        /// from.</param>
        public override void Assign(IShape n)
        {

            base.Assign(n);
            CurveShape v1 = (CurveShape)n;

            this.cdc = v1.cdc;
            this.count = v1.count;
            this.cde = v1.cde;
            this.cdf = v1.cdf;
            this.isClosed = v1.isClosed;
            this.isSmooth = v1.isSmooth;

        }
    }
}
