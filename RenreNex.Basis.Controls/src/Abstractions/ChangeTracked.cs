using App.Layout;
using Factories;
using SfmNodes;

namespace Abstractions
{
    public abstract partial class ChangeTracked : UndoableCommand
    {
        protected bool hasFirstValue;
        protected bool hasSecondValue;
        protected DiagramContext firstValue;
        protected DiagramContext secondValue;

        /// <summary>
        /// The model whose context the record restores.
        /// </summary>
        protected DiagramModel model;

        /// <summary>
        /// Gets the model whose context the record restores.
        /// </summary>
        protected DiagramModel target
        {
            get { return model; }
        }

        /// <summary>
        /// Private constructors: only nested types can create these records.
        /// </summary>
        private ChangeTracked(DiagramContext value, DiagramModel model)
        {
            this.model = model;
            hasFirstValue = true;
            firstValue = value;
        }

        /// <summary>
        /// Captures the context from after the change, for the same model.
        /// </summary>
        private ChangeTracked(DiagramModel model, DiagramContext value)
        {
            this.model = model;
            hasSecondValue = true;
            secondValue = value;
        }
    }
}
