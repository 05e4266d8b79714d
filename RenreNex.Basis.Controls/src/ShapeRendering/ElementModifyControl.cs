using System;
using System.Collections;
using System.Collections.Generic;

using App.Diagrams.Links;
using App.Selection;
using Modifications;

namespace ShapeRendering
{
	/// <summary>
	/// An element of a diagram that is edited through its view: it draws the values of its data
	/// model, keeps the state of its edits, and follows being entered, left, activated and
	/// attached to a parent element. Its flags say whether it may be moved, resized and edited.
	/// </summary>
	public abstract class ElementModifyControl : NodeBase
	{
		private ElementDataModel dataModel;
		private ViewHandle interfaceView;
		private ViewHandle labelView;
		private ElementModifyControl parent;
		private bool canEdit = true;
		private bool canDelete = true;
		private bool isReadOnly;
		private bool canMove = true;

		protected ElementModifyControl(string name) : base(name)
		{
		}

		protected ElementModifyControl() : this(string.Empty)
		{
		}

		#region Data model and state

		/// <summary>
		/// The data model whose values the element draws; made on first use.
		/// </summary>
		public ElementDataModel GetDataModel()
		{
			if (dataModel == null)
			{
				dataModel = CreateDataModel();
			}
			return dataModel;
		}

		/// <summary>
		/// Create the data model of the element: its text.
		/// </summary>
		protected virtual ElementDataModel CreateDataModel()
		{
			return new TextLayer();
		}

		/// <summary>
		/// Whether the element has edits not yet applied.
		/// </summary>
		protected virtual bool HasChanges()
		{
			return false;
		}

		/// <summary>
		/// The state of the element's edits, or null when it keeps none.
		/// </summary>
		protected virtual ViewState CurrentState()
		{
			return null;
		}

		/// <summary>
		/// The number of lines the element needs to draw its data.
		/// </summary>
		protected virtual int ComputeTotal()
		{
			return 0;
		}

		/// <summary>
		/// Records the element's bound properties in the state of its edits.
		/// </summary>
		protected void UpdateExpressionsInStates()
		{
			ViewState state = CurrentState();
			if (state != null)
			{
				foreach (DictionaryEntry entry in GetProperties())
				{
					state.SetValue(entry.Key, entry.Value);
				}
			}
		}

		#endregion Data model and state

		#region View

		/// <summary>
		/// The presenter of the element.
		/// </summary>
		public new ControlPresenter Context
		{
			get { return (ControlPresenter)GetContext(); }
		}

		/// <summary>
		/// The view that draws the element's interface; made on first use.
		/// </summary>
		protected ViewHandle InterfaceView
		{
			get
			{
				if (interfaceView == null)
				{
					interfaceView = CreateInterfaceView();
				}
				return interfaceView;
			}
		}

		/// <summary>
		/// The view that draws the element's label.
		/// </summary>
		protected ViewHandle LabelView
		{
			get
			{
				if (labelView == null)
				{
					labelView = new ViewAdapter.Overlay(this);
				}
				return labelView;
			}
		}

		/// <summary>
		/// Create the view that draws the element's interface: its presenter.
		/// </summary>
		protected virtual ViewHandle CreateInterfaceView()
		{
			return GetContext();
		}

		/// <summary>
		/// Set while the element is updating: its views are drawn once, at the end.
		/// </summary>
		protected bool InvalidationFlag
		{
			get { return IsUpdating(); }
		}

		/// <summary>
		/// Whether the element is on a diagram.
		/// </summary>
		protected bool IsAdded
		{
			get { return IsAttached(); }
		}

		/// <summary>
		/// The view of the diagram the element is drawn on: its parent's, or its own without one.
		/// </summary>
		public ViewHandle GetDiagram()
		{
			return parent != null ? parent.GetDiagram() : GetContext();
		}

		/// <summary>
		/// The layout of the element changed: it is drawn again.
		/// </summary>
		protected virtual void UpdateLayoutParameters()
		{
			GetContext().Invalidate();
		}

		/// <summary>
		/// The drawing of the element changed: its data is read again.
		/// </summary>
		protected virtual void UpdateDrawingParameters()
		{
			GetContext().InvalidateData();
		}

		#endregion View

		#region Parent, activation and pointer

		public void DetachFromParent()
		{
			if (parent != null)
			{
				parent = null;
				OnDetachedFromParent(EventArgs.Empty);
			}
		}

		protected virtual void OnAttachedToParent(EventArgs e)
		{
		}

		protected virtual void OnDetachedFromParent(EventArgs e)
		{
		}

		/// <summary>
		/// Makes the element the active one of its diagram.
		/// </summary>
		public virtual void Activate()
		{
			OnActivate(EventArgs.Empty);
		}

		protected virtual void OnActivate(EventArgs e)
		{
		}

		/// <summary>
		/// The pointer enters the element.
		/// </summary>
		public void Enter()
		{
			OnEnter();
		}

		/// <summary>
		/// The pointer leaves the element.
		/// </summary>
		public void Leave()
		{
			OnLeave();
		}

		protected virtual void OnEnter()
		{
		}

		protected virtual void OnLeave()
		{
		}

		#endregion Parent, activation and pointer

		#region Editing

		/// <summary>
		/// Whether the element keeps its place and size.
		/// </summary>
		protected virtual bool IsFixed
		{
			get { return false; }
		}

		protected virtual bool IsVisible
		{
			get { return true; }
		}

		/// <summary>
		/// Whether the element's values are frozen.
		/// </summary>
		protected virtual bool IsFrozen
		{
			get { return false; }
		}

		public virtual bool CanEdit
		{
			get { return canEdit; }
			set { canEdit = value; }
		}

		public virtual bool CanDelete
		{
			get { return canDelete; }
			set { canDelete = value; }
		}

		public virtual bool IsReadOnly
		{
			get { return isReadOnly; }
			set { isReadOnly = value; }
		}

		public virtual bool CanMove
		{
			get { return canMove; }
			set { canMove = value; }
		}

		/// <summary>
		/// The value layer of the element, or null.
		/// </summary>
		public new virtual ValueLayer GetValue()
		{
			return Find<ValueLayer>();
		}

		/// <summary>
		/// Moves the element by the given offsets.
		/// </summary>
		protected virtual void MoveBy(double x, double y)
		{
			SetStart(GetStart() + x);
			SetPosition(GetPosition() + y);
		}

		/// <summary>
		/// Grows the element by the given amounts.
		/// </summary>
		protected virtual void ResizeBy(double width, double height)
		{
			SetLength(GetLength() + width);
			SetValue(base.GetValue() + height);
		}

		#endregion Editing

		/// <inheritdoc/>
		protected override ViewHandle CreateContext()
		{
			return new ControlPresenter(this);
		}

		/// <summary>
		/// The presenter of an element: its view, with the state of the element's modification.
		/// </summary>
		public class ControlPresenter : ViewHandle
		{
			private readonly ModificationState modification;

			public ControlPresenter(ElementModifyControl owner) : base(owner)
			{
				modification = new ModificationState(owner);
			}

			public ModificationState Modification
			{
				get { return modification; }
			}
		}
	}
}
