/*
 * Connects a graphical element to its controller's channel events and derives WPF layout values
 * from the controller's nine-way alignment. Change and update notifications from the controller
 * are passed to overridable hooks. The update, mode and refresh paths re-query the enabled state
 * in some cases, then invalidate the renderer unless the element is frozen. The three alignment
 * getters split the alignment into a horizontal column, a vertical row and a text alignment. A
 * nested guard lets decorated operations run only while the element is not empty, and a disposable
 * scope keeps a child on a canvas until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using App.Common;
using App.Definitions;
using App.Presentation;
using Switching;

namespace App.Arrows
{
	/// <summary>
	/// Represents the graphical element aligned according to its definition.
	/// </summary>
	public abstract partial class AlignedElement : GraphicalElement, IPresenter, IModel
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		protected AlignedElement(string n) : base(n)
		{
			// Both handlers are registered at construction, so controller notifications reach the
			// virtual hooks from the start; subclasses override ApplyChange or ApplyUpdate instead
			// of subscribing themselves.
			GetController().AddChangeHandler(new ChannelChangeHandler(this.HandleChange));
			GetController().AddUpdateHandler(new ChannelChangeHandler(this.HandleUpdate));
		}

		private void HandleChange(IChannelSource source, ChannelMode mode)
		{
			this.ApplyChange(mode);
		}

		private void HandleUpdate(IChannelSource source, ChannelMode mode)
		{
			this.ApplyUpdate(mode);
		}

		/// <summary>
		/// Applies the channel change.
		/// </summary>
		protected virtual void ApplyChange(ChannelMode mode)
		{
		}

		/// <summary>
		/// Applies the render mode.
		/// </summary>
		protected override void ApplyMode(RenderMode mode)
		{
			base.ApplyMode(mode);
			// Only the full and partial render modes re-query the enabled state; every other mode
			// goes straight to invalidation.
			if (mode == RenderMode.Full || mode == RenderMode.Partial) {
				GetIsEnabled();
			}
			// A frozen element is not invalidated here, so a mode applied while frozen does not
			// trigger a redraw through this call.
			if (!IsFrozen()) {
				GetRenderer().Invalidate();
			}
		}

		/// <summary>
		/// Applies the channel update.
		/// </summary>
		protected virtual void ApplyUpdate(ChannelMode mode)
		{
			// Only the connected and disconnected channel modes re-query the enabled state.
			if (mode == ChannelMode.Connected || mode == ChannelMode.Disconnected) {
				GetIsEnabled();
			}
			if (!IsFrozen()) {
				GetRenderer().Invalidate();
			}
		}

		/// <summary>
		/// Handles the refresh.
		/// </summary>
		protected virtual void OnRefresh(EventArgs eventArgs)
		{
			if (!IsFrozen()) {
				GetRenderer().Invalidate();
			}
		}

		/// <summary>
		/// Returns the presenter.
		/// </summary>
		public Presenter GetPresenter()
		{
			return GetController();
		}

		/// <summary>
		/// Returns the state view.
		/// </summary>
		public IStateView GetState()
		{
			return GetController();
		}

		private int GetFontSize()
		{
			// The return type forces integer division, so a stencil size of 7 gives (1+7)/2 = 4
			// and 8 gives 9/2 = 4. With no stencil the result is 0, and Math.Max keeps it from
			// going below zero.
			return Math.Max(0, StencilSize.HasStencil ? ((1 + StencilSize.StencilSize) / 2) : 0);
		}

		/// <summary>
		/// Handles the loaded event.
		/// </summary>
		public override void OnLoaded(EventArgs eventArgs)
		{
			// On load, only elements that are both shape and meta shape re-query enabled state,
			// bracketed by BeginUpdate and EndUpdate; the base handler runs afterwards.
			if (IsShapeElement && IsMetaShapeElement) {
				BeginUpdate();
				GetIsEnabled();
				EndUpdate();
			}
			base.OnLoaded(eventArgs);
		}

		/// <summary>
		/// Handles the unloaded event.
		/// </summary>
		public override void OnUnloaded(EventArgs eventArgs)
		{
			// On unload, the opposite set re-queries: shape elements that are not meta shapes.
			if (IsShapeElement && !IsMetaShapeElement) {
				BeginUpdate();
				GetIsEnabled();
				EndUpdate();
			}
			base.OnUnloaded(eventArgs);
		}

		/// <summary>
		/// Get the horizontal alignment.
		/// </summary>
		protected new System.Windows.HorizontalAlignment GetThickness()
		{
			// Returns the horizontal column of the alignment (Left, Center or Right); `new` hides
			// an inherited member of the same name.
			switch (GetController().GetAlignment())
			{
				case Alignment.TopLeft:
				case Alignment.MiddleLeft:
				case Alignment.BottomLeft:
					return HorizontalAlignment.Left;
				case Alignment.TopCenter:
				case Alignment.MiddleCenter:
				case Alignment.BottomCenter:
					return HorizontalAlignment.Center;
				case Alignment.TopRight:
				case Alignment.MiddleRight:
				case Alignment.BottomRight:
					return HorizontalAlignment.Right;
				// Any value outside the nine named alignments throws, and the message includes the
				// value.
				default:
					throw new ArgumentException("Invalid alignment: " + GetController().GetAlignment().ToString());
			}
		}

		/// <summary>
		/// Get the vertical alignment.
		/// </summary>
		protected System.Windows.VerticalAlignment GetVerticalAlignment()
		{
			switch (GetController().GetAlignment())
			{
				case Alignment.TopLeft:
				case Alignment.TopCenter:
				case Alignment.TopRight:
					return VerticalAlignment.Top;
				case Alignment.MiddleLeft:
				case Alignment.MiddleCenter:
				case Alignment.MiddleRight:
					return VerticalAlignment.Center;
				case Alignment.BottomLeft:
				case Alignment.BottomCenter:
				case Alignment.BottomRight:
					return VerticalAlignment.Bottom;
				default:
					throw new ArgumentException("Invalid alignment: " + GetController().GetAlignment().ToString());
			}
		}

		/// <summary>
		/// Get the text alignment.
		/// </summary>
		protected System.Windows.TextAlignment GetTextAlignment()
		{
			// Uses the same column mapping as GetThickness, but returns a TextAlignment.
			switch (GetController().GetAlignment())
			{
				case Alignment.TopLeft:
				case Alignment.MiddleLeft:
				case Alignment.BottomLeft:
					return TextAlignment.Left;
				case Alignment.TopCenter:
				case Alignment.MiddleCenter:
				case Alignment.BottomCenter:
					return TextAlignment.Center;
				case Alignment.TopRight:
				case Alignment.MiddleRight:
				case Alignment.BottomRight:
					return TextAlignment.Right;
				default:
					throw new ArgumentException("Invalid alignment: " + GetController().GetAlignment().ToString());
			}
		}

		/// <summary>
		/// Defines the input guard class.
		/// </summary>
		protected class InputGuard : GraphicalElement.HandleDecorator
		{
			private readonly AlignedElement owner;

			/// <summary>
			/// Initializes a new instance.
			/// </summary>
			public InputGuard(AlignedElement element) : base(element)
			{
				this.owner = element;
			}

			/// <summary>
			/// Every Core override returns this same test, so all eight operations proceed only
			/// while the owner is not empty.
			/// </summary>
			protected override bool RefreshCore()
			{
				return !owner.ElementIsEmpty;
			}

			protected override bool DefineCore()
			{
				return !owner.ElementIsEmpty;
			}

			protected override bool UpdateCore()
			{
				return !owner.ElementIsEmpty;
			}

			protected override bool ClearCore()
			{
				return !owner.ElementIsEmpty;
			}

			protected override bool BeginUpdateCore()
			{
				return !owner.ElementIsEmpty;
			}

			protected override bool EndUpdateCore()
			{
				return !owner.ElementIsEmpty;
			}

			protected override bool ShowCore()
			{
				return !owner.ElementIsEmpty;
			}

			protected override bool HideCore()
			{
				return !owner.ElementIsEmpty;
			}

			/// <summary>
			/// The returned scope adds the child when it is created and removes it on Dispose, so
			/// disposing the scope undoes the addition.
			/// </summary>
			private IDisposable WithChildren(Canvas canvas)
			{
				return new CanvasChildScope(owner, canvas);
			}

			// Represents children
			private class CanvasChildScope : IDisposable
			{
				private readonly AlignedElement owner;
				private readonly Canvas canvas;
				private readonly UIElement child;

				public CanvasChildScope(AlignedElement element, Canvas canvas)
				{
					this.owner = element;
					this.canvas = canvas;
					this.child = CreateChild(element);
					// A null child is never added, and Dispose skips removing it.
					if (child != null) {
						canvas.Children.Add(child);
					}
				}

				public void Dispose()
				{
					if (child != null) {
						canvas.Children.Remove(child);
					}
				}
			}
		}
	}
}
