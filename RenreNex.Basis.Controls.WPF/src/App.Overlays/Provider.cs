/*
 * Gives a named editor binding its own adapter: the factory override returns a nested bounds
 * adapter owned by this provider, whose capacity comes from a static value set before first use.
 */
namespace App.Overlays
{
    using Presentation;

    public abstract class Provider : EditorBinding
    {

        #region Constructors

        public Provider(string theName) : base(theName)
        {
        }

        #endregion

        protected override global::App.Axes.Adapter CreateAdapter()
        {
            return new ProviderAdapter(this);
        }

        protected class ProviderAdapter : ResizableNode.ResizableNodeBounds
        {
            static ProviderAdapter()
            {
                // The static constructor runs before any instance exists, so GetCapacity reads 20
                // unless it is reassigned later.
                DefaultCapacity = 20;
            }

            public ProviderAdapter(Provider theProvider) : base(theProvider)
            {
                this.Owner = theProvider;
            }

            public override int GetCapacity()
            {
                // Returns the static value, so all instances report the same capacity.
                return DefaultCapacity;
            }
        }
    }
}
