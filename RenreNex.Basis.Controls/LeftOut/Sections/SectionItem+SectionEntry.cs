/*
 * Derives the entry's name from formatted base data plus a ".(section)" suffix; RefreshName
 * rebuilds it, and GetName returns the stored value.
 */
using System;
using G.y;
using a;

namespace Sections
{
    public abstract partial class SectionItem : NodeBase
    {
        protected abstract partial class SectionEntry : TextNode
        {
            [System.Runtime.CompilerServices.SpecialName]
            public override string GetName()
            {
                return this.sectionName;
            }
            
            private void SetSectionName(String name)
            {
                // Equal names return early, so k and L run only on a real change, with k before
                // the assignment and L after.
                if (this.sectionName != name)
                {
                    this.k();
                    this.sectionName = name;
                    this.L();
                }
            }
            
            private string BuildSectionName()
            {
                // If B returns "Intro", the name becomes "Intro.(section)".
                return (TextFormatter.B(base.m().D()) + ".(section)");
            }
            
            internal void RefreshName()
            {
                this.SetSectionName(this.BuildSectionName());
            }
        }
    }
}
