namespace App.Controls.Base {
    public abstract partial class SectionNaming {
        // This abstract nested class creates an anchored address,
        // that is, a model element that is created for each
        // corresponding entity instance to make it possible
        // to access an entity by a fixed address.
        protected abstract class SectionNameBase : App.Rules.SelectionBase.SelectionState {
            // The name under which the element is anchored; null until the first refresh.
            private string sectionName;

            // This property returns the name of the model element.
            [System.Runtime.CompilerServices.SpecialName]
            public override string GetSectionName() {
                return sectionName;
            }

            // This function calculates the name of the model element.
            private string ComputeSectionName() {
                // The suffix is fixed, so two names differ only when the owner's name differs.
                return string.Concat(global::Core.NamePath.ToText(base.GetHost().GetTypeDescriptor()), ".(section)");
            }

            // This internal procedure should be called when a new entity
            // instance is created and the related model element should be
            // reinstalled as the anchored address.
            internal void RefreshSectionName() {
                this.ApplySectionName(ComputeSectionName());
            }

            // This procedure reinstalls the model element as the anchored
            // address, where the new name of the model element has already
            // been specified.
            private void ApplySectionName(string name) {
                // Same name means no change, so the element is not detached and re-attached; only
                // a real rename moves it.
                if (sectionName != name) {
                    // The element is detached before the field changes, so it is removed under the
                    // name it was attached with.
                    NotifyDetaching();
                    sectionName = name;
                    // Re-attaching after the assignment makes the element reachable under the new
                    // name.
                    NotifyAttaching();
                }
            }
        }
    }
}
