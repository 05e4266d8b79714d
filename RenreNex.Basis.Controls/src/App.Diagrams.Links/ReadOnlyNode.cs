/*
 * A host control that stays fixed, visible and frozen, and whose value is the value layer in its
 * first child. Moving and resizing throw InvalidOperationException. Each of the four flag setters
 * throws NotSupportedException, so the values returned by their getters cannot be changed.
 */
using System;
using App.Diagrams.Bases;
using Modifications;

namespace App.Diagrams.Links
{
	public class ReadOnlyNode : EventRaisingHostControl
	{
		public override ValueLayer GetValue ()
		{
			return (ValueLayer)Children [0];
		}

		protected override bool IsFixed {
			get {
				return true;
			}
		}

		protected override bool IsVisible {
			get {
				return true;
			}
		}

		protected override bool IsFrozen {
			get {
				return true;
			}
		}

		protected override void MoveBy (double x, double y)
		{
			throw new InvalidOperationException ();
		}

		protected override void ResizeBy (double width, double height)
		{
			throw new InvalidOperationException ();
		}

		public override bool CanEdit {
			get {
				return true;
			}
			set {
				throw new NotSupportedException ();
			}
		}

		public override bool CanDelete {
			get {
				return true;
			}
			set {
				throw new NotSupportedException ();
			}
		}

		public override bool IsReadOnly {
			get {
				return true;
			}
			set {
				throw new NotSupportedException ();
			}
		}

		public override bool CanMove {
			get {
				return false;
			}
			set {
				throw new NotSupportedException ();
			}
		}
	}
}
