using System;
using System.Reflection;
using Abstractions;
using Captions;
using Flows;
using RenreNex.Sheets;
using RenreNex.Diagrams.SFM.Sheets;
using RectangleEventHandler = Abstractions.RectangleChangedEventHandler;

namespace SfmNodes
{
	/// <summary>
	/// Represents the reference node.
	/// </summary>
	public class FormulaNode : FormulaNodeBase, IPropertySheetProvider
    {
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		public FormulaNode(string nickname) : base(nickname)
		{
		}

		/// <summary>
		/// The shape layer.
		/// </summary>
		public override ShapeElement GetShapeLayer()
		{
			// Relies on the component order of the descriptor: index 0 is the shape, index 1 the
			// label.
			return (ShapeElement)Children()[0];
		}

		/// <summary>
		/// The label layer.
		/// </summary>
		public override LabelElement GetLabelLayer()
		{
			return (LabelElement)Children()[1];
		}

		/// <summary>
		/// Gets the property sheet for given model element.
		/// </summary>
		public IPropertySheet GetPropertySheet()
		{
			// A new sheet is created on each call; it observes the node only between Bind and
			// Unbind.
			return new NodePropertySheet(this);
		}

		/// <summary>
		/// Represents the local property sheet for the node.
		/// </summary>
		[Obfuscation(Exclude = true, ApplyToMembers = true)]
		protected class NodePropertySheet : ReferencePropertySheet
		{
			private FormulaNodeBase node;

			/// <summary>
			/// Creates a new property sheet.
			/// </summary>
			/// <param name="node">the associated node</param>
			public NodePropertySheet(FormulaNodeBase node)
			{
				this.node = node;
			}

			/// <summary>
			/// The associated shape layer.
			/// </summary>
			protected override ShapeElement ShapeLayer
			{
				get { return node.GetShapeLayer(); }
			}

			/// <summary>
			/// The associated label layer.
			/// </summary>
			protected override LabelElement LabelLayer
			{
				get { return node.GetLabelLayer(); }
			}

			protected override void Bind()
			{
				base.Bind();
				// Path and rectangle events are relayed so the property grid refreshes when the
				// node changes.
				node.GetReferencedPath().AddStateChangedHandler(new EventHandler(ReferencedPathChanging));
				node.GetReferencedPath().AddDataChangedHandler(new EventHandler(ReferencedPathChanged));
				node.AddValueChanged(new RectangleEventHandler(ReferenceRectangleChanging));
				node.AddStateChanged(new RectangleEventHandler(ReferenceRectangleChanged));
			}

			protected override void Unbind()
			{
				base.Unbind();
				// Removal uses new delegate instances; this works because delegates to the same
				// method on the same target compare equal.
				node.GetReferencedPath().RemoveStateChangedHandler(new EventHandler(ReferencedPathChanging));
				node.GetReferencedPath().RemoveDataChangedHandler(new EventHandler(ReferencedPathChanged));
				node.RemoveValueChanged(new RectangleEventHandler(ReferenceRectangleChanging));
				node.RemoveStateChanged(new RectangleEventHandler(ReferenceRectangleChanged));
			}

			private void ReferencedPathChanging(object sender, EventArgs e)
			{
				OnPropertySheetChanging(e);
			}

			private void ReferencedPathChanged(object sender, EventArgs e)
			{
				OnPropertySheetChanged(e);
			}

			private void ReferenceRectangleChanging(RectangleBase node, Options member)
			{
				OnPropertySheetChanging(EventArgs.Empty);
			}

			private void ReferenceRectangleChanged(RectangleBase node, Options member)
			{
				OnPropertySheetChanged(EventArgs.Empty);
			}
		}
    }
}
