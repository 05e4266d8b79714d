using System;
using Flows;
using Model;
using Presentation;

namespace App.Axes
{
	// Represents a node that can be neither moved nor resized by hand.
	public class LockedNode
		: AdornedSurface
	{
		// Return the figure.
		public override PolygonFigure Pointer
		{
			get
			{
				// Element 0 must be a polygon figure, or the cast throws.
				return (PolygonFigure)((ElementHost)this).GetElements()[0];
			}
		}

		// Determines whether the node can be selected.
		protected override bool AllowSelect
		{
			get
			{
				// Select, resize and move are allowed, but setting the size or position throws, so
				// only selection can take effect.
				return true;
			}
		}

		// Determines whether the node can be resized.
		protected override bool AllowResize
		{
			get
			{
				return true;
			}
		}

		// Determines whether the node can be moved.
		protected override bool AllowMove
		{
			get
			{
				return true;
			}
		}

		// The size cannot be set.
		protected override void SetWidthHeight(double width, double height)
		{
			// Any call that tries to resize this node throws.
			throw new InvalidOperationException();
		}

		// The position cannot be set.
		protected override void SetPosition(double x, double y)
		{
			// Any call that tries to move this node throws.
			throw new InvalidOperationException();
		}

		// The node is always expanded.
		public override bool Expanded
		{
			get
			{
				return true;
			}
			set
			{
				// Expanded, Visible, Locked and Pinned are fixed at true; every setter throws.
				throw new NotSupportedException();
			}
		}

		// The node is always visible.
		public override bool Visible
		{
			get
			{
				return true;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		// The node is always locked.
		public override bool Locked
		{
			get
			{
				return true;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		// The node is always pinned.
		public override bool Pinned
		{
			get
			{
				return true;
			}
			set
			{
				throw new NotSupportedException();
			}
		}
	}
}
