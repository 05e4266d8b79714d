using System;
using System.Windows;
using System.Windows.Controls;

namespace Captions
{
	/// <summary>
	/// Represents a raw adapter of a form element.
	/// </summary>
	/// <remarks>The classes follows the <b>Adapter</b> design pattern [GoF].</remarks>
	public abstract partial class RectangleBase : Flows.LinkBase
	{
		#region events

		/// <summary>
		/// Occurs when a rectangle member is about to change.
		/// </summary>
		public event Abstractions.RectangleChangedEventHandler ValueChanged;

		#endregion

		#region события

		/// <summary>
		/// Occurs when a rectangle member has been changed.
		/// </summary>
		public event Abstractions.RectangleChangedEventHandler StateChanged;

		#region implementation

		/// <summary>
		/// Raises the ValueChanged event.
		/// </summary>
		/// <param name="members">The rectangle members.</param>
		protected virtual void OnValueChanged(Abstractions.Options members)
		{
			if (ValueChanged != null)
			{
				ValueChanged(this, members);
			}
		}

		/// <summary>
		/// Raises the StateChanged event.
		/// </summary>
		/// <param name="members">The rectangle members.</param>
		protected virtual void OnStateChanged(Abstractions.Options members)
		{
			if (StateChanged != null)
			{
				StateChanged(this, members);
			}
		}

		/// <summary>
		/// Called when the rectangle is changing.
		/// </summary>
		/// <param name="members">The rectangle members.</param>
		private void OnRectangleChanging(Abstractions.Options members)
		{
			this.OnValueChanged(members);
			// The before-value is recorded after the ValueChanged handlers have run, so it
			// reflects any changes those handlers made.
			AddBacktrackRectangle(members);
		}

		/// <summary>
		/// Called when the rectangle has been changed.
		/// </summary>
		/// <param name="members">The rectangle members.</param>
		private void OnRectangleChanged(Abstractions.Options members)
		{
			// The after-value is recorded before StateChanged is raised. Handlers that change the
			// rectangle therefore record their own changes after this one.
			NotifyBacktrackRectangle(members);
			this.OnStateChanged(members);
		}

		/// <summary>
		/// Records the value of the rectangle before the change.
		/// </summary>
		/// <param name="members">The rectangle members.</param>
		private void AddBacktrackRectangle(Abstractions.Options members)
		{
			// Nothing is recorded while recording is off, and the member is then not checked
			// either.
			if (IsRecording())
			{
				switch (members)
				{
				case Abstractions.Options.X:
					Record(new Abstractions.RectangleMember.FirstValueCommand(container.GetLeftValue(), this));
					break;
				case Abstractions.Options.Width:
					Record(new Abstractions.RectangleMember.SecondValueCommand(container.GetWidthValue(), this));
					break;
				case Abstractions.Options.Right:
					Record(new Abstractions.RectangleMember.ThirdValueCommand(container.GetRight(), this));
					break;
				case Abstractions.Options.Bottom:
					Record(new Abstractions.RectangleMember.FourthValueCommand(container.GetBottom(), this));
					break;
				case Abstractions.Options.Position:
					Record(new Abstractions.RectangleMember.PositionMember(container.GetPosition(), this));
					break;
				case Abstractions.Options.Size:
					Record(new Abstractions.RectangleMember.SizeMember(container.GetSize(), this));
					break;
				case Abstractions.Options.Bounds:
					Record(new Abstractions.RectangleMember.ObjectValueCommand(container, this));
					break;
				default:
					// Only single members are accepted here; a member value outside the listed
					// cases throws.
					throw new InvalidOperationException("Invalid rectangle member: " + members.ToString());
				}
			}
		}

		/// <summary>
		/// Records the value of the rectangle after the change.
		/// </summary>
		/// <param name="members">The rectangle members.</param>
		private void NotifyBacktrackRectangle(Abstractions.Options members)
		{
			if (IsRecording())
			{
				switch (members)
				{
				case Abstractions.Options.X:
					// Here the argument order is reversed from the before-change record: the
					// target comes first and the new value second.
					Record(new Abstractions.RectangleMember.FirstValueCommand(this, container.GetLeftValue()));
					break;
				case Abstractions.Options.Width:
					Record(new Abstractions.RectangleMember.SecondValueCommand(this, container.GetWidthValue()));
					break;
				case Abstractions.Options.Right:
					Record(new Abstractions.RectangleMember.ThirdValueCommand(this, container.GetRight()));
					break;
				case Abstractions.Options.Bottom:
					Record(new Abstractions.RectangleMember.FourthValueCommand(this, container.GetBottom()));
					break;
				case Abstractions.Options.Position:
					Record(new Abstractions.RectangleMember.PositionMember(this, container.GetPosition()));
					break;
				case Abstractions.Options.Size:
					Record(new Abstractions.RectangleMember.SizeMember(this, container.GetSize()));
					break;
				case Abstractions.Options.Bounds:
					Record(new Abstractions.RectangleMember.ObjectValueCommand(this, container));
					break;
				default:
					throw new InvalidOperationException("Invalid rectangle member: " + members.ToString());
				}
			}
		}

		#endregion

		#endregion

		#region свойства

		/// <summary>
		/// Gets the rectangle X coordinate.
		/// </summary>
		public double GetX()
		{
			return container.GetLeft();
		}

		/// <summary>
		/// Sets the rectangle X coordinate.
		/// </summary>
		/// <param name="value">The new value.</param>
		public void SetX(double value)
		{
			// An equal value raises no events and records no undo step.
			if (container.GetLeft() != value)
			{
				OnRectangleChanging(Abstractions.Options.X);
				container.SetLeft(value);
				OnRectangleChanged(Abstractions.Options.X);
			}
		}

		/// <summary>
		/// Gets the rectangle Y coordinate.
		/// </summary>
		public double GetY()
		{
			return container.GetTop();
		}

		/// <summary>
		/// Gets the rectangle width.
		/// </summary>
		public double GetWidth()
		{
			return container.GetWidth();
		}

		/// <summary>
		/// Sets the rectangle width.
		/// </summary>
		/// <param name="value">The new value.</param>
		public void SetWidth(double value)
		{
			if (container.GetWidth() != value)
			{
				OnRectangleChanging(Abstractions.Options.Width);
				container.SetWidth(value);
				OnRectangleChanged(Abstractions.Options.Width);
			}
		}

		/// <summary>
		/// Gets the rectangle depth.
		/// </summary>
		public double GetDepth()
		{
			return container.GetDepth();
		}

		/// <summary>
		/// Gets the rectangle right edge.
		/// </summary>
		public double GetRight()
		{
			return container.GetRight();
		}

		/// <summary>
		/// Sets the rectangle right edge.
		/// </summary>
		/// <param name="value">The new value.</param>
		public void SetRight(double value)
		{
			if (container.GetRight() != value)
			{
				OnRectangleChanging(Abstractions.Options.Right);
				container.SetRight(value);
				OnRectangleChanged(Abstractions.Options.Right);
			}
		}

		/// <summary>
		/// Gets the rectangle bottom edge.
		/// </summary>
		public double GetBottom()
		{
			return container.GetBottom();
		}

		/// <summary>
		/// Sets the rectangle bottom edge.
		/// </summary>
		/// <param name="value">The new value.</param>
		public void SetBottom(double value)
		{
			if (container.GetBottom() != value)
			{
				OnRectangleChanging(Abstractions.Options.Bottom);
				container.SetBottom(value);
				OnRectangleChanged(Abstractions.Options.Bottom);
			}
		}

		/// <summary>
		/// Whether the rectangle is locked.
		/// </summary>
		protected virtual bool IsLocked2()
		{
			return false;
		}

		#endregion

		#region методы

		/// <summary>
		/// Returns the adapter of element.
		/// </summary>
		/// <returns></returns>
		protected override App.Axes.ViewAdapter CreateView()
		{
			return new RectangleView(this);
		}

		#endregion
	}
}
