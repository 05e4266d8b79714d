/*
 * Section items cache a label that RefreshLabel rebuilds and stores only when it differs.
 */
namespace Sections {

    public abstract partial class SectionHost : SectionOwner {

        protected abstract partial class SectionItem : NamedNode {

            public override string GetLabel () {
                return label;
            }

            private string BuildLabel () {
                // The label is ChangeArgs.B applied to base.n().D(), with ".(section)" appended.
                return ChangeArgs.B(base.n().D()) + ".(section)";
            }

            internal void RefreshLabel() {
                SetLabel(BuildLabel());
            }

            private void SetLabel(string s1) {
                // An unchanged label skips l and M entirely.
                if (label != s1) {
                    l();
                    label = s1;
                    M();
                }
            }
        }
    }
}
