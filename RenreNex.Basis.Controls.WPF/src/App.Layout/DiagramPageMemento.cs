/*
 * Captures a DiagramPage's design-tab active flag and undo step count when constructed, and
 * HandlePage writes them back onto the page. Matches pairs two mementos of the exact same type for
 * the same page, and Apply copies the other memento's captured values into this one.
 */
using RenreNex.UI.Documents;
using Factories;
using Model;

namespace App.Layout
{
    /// <summary>
    /// Represents a Memento for the design page.    
    /// </summary>
    public class DiagramPageMemento: MementoBase
    {
        /// <summary>
        /// The design tab's IsActive state at capture time, which HandlePage passes back to
        /// SetActive.
        /// </summary>
        private bool onlyPermanentValue;

        /// <summary>
        /// Holds the design tab's undo step count at capture time.
        /// </summary>
        private int undoStepsCountValue;

        public DiagramPageMemento(DiagramPage p):base(p)
        {
            onlyPermanentValue = p.DesignTab.IsActive;
            undoStepsCountValue = p.DesignTab.msm.undoStepsCount;
        }

        protected override void HandlePage(DiagramPage p)
        {
            p.DesignTab.SetActive(onlyPermanentValue);
            p.DesignTab.msm.undoStepsCount = undoStepsCountValue;
        }
        
        public override bool Matches(Subject m)
        {
            DiagramPageMemento m1 = m as DiagramPageMemento;
            // The exact runtime type must match, so subclasses are excluded, and the page is
            // compared by reference, not by equality.
            return
                m1 != null &&
                ReferenceEquals(m1.GetType(), this.GetType()) && 
                ReferenceEquals(m1.Page(), this.Page());
        }
        
        public override void Apply(Subject m)
        {
            // A memento of another type throws InvalidCastException here, and Matches is the check
            // that rules that case out.
            DiagramPageMemento m1 = (DiagramPageMemento) m;
            onlyPermanentValue = m1.onlyPermanentValue;
            undoStepsCountValue = m1.undoStepsCountValue;
        }
    }
}
