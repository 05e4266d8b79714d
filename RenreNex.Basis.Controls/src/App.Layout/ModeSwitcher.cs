/*
 * Keeps three property bindings of a curve shape current. While active, it listens for the shape's
 * points-changed notice and refreshes only the binding that matches the kind of change. Each
 * binding reads its value from the owner, cast to a curve shape, and only the count binding can
 * also write. Subscribing and unsubscribing are skipped while any binding is in the middle of an
 * update.
 */
using System;
using Factories;
using Model;

namespace App.Layout
{
	/// <summary>
	/// It observes a curve shape and refreshes the bindings of its properties.
	/// </summary>
	public class ModeSwitcher : LayerObserver
	{
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="shape">The observed shape.</param>
		public ModeSwitcher(CurveShape shape) : base(shape)
		{
			primaryBinding = new PrimaryBinding(this);
			secondaryBinding = new SecondaryBinding(this);
			tertiaryBinding = new TertiaryBinding(this);
		}

		public void ModeChanged(Weight change)
		{
		}

		public void ModeReset(Weight change)
		{
		}

		private void Shape_PointsChanged(CurveShape shape, Weight change)
		{
			// Count refreshes the count binding, Smooth the smoothness binding and Points the
			// points binding; any other Weight value is ignored.
			switch (change)
			{
				case Weight.Count:
					primaryBinding.Refresh();
					break;
				case Weight.Smooth:
					secondaryBinding.Refresh();
					break;
				case Weight.Points:
					tertiaryBinding.Refresh();
					break;
			}
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// The handler is not added or removed while a binding is updating, so a write made
			// through a binding leaves the subscription unchanged.
			if (!IsUpdating)
			{
				((CurveShape)element).AddPointsChanged(new LayoutHandler(Shape_PointsChanged));
			}
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			if (!IsUpdating)
			{
				((CurveShape)element).RemovePointsChanged(new LayoutHandler(Shape_PointsChanged));
			}
		}

		/// <summary>
		/// True when at least one of the three bindings reports an update in progress.
		/// </summary>
		private bool IsUpdating
		{
			get { return primaryBinding.IsUpdating() || secondaryBinding.IsUpdating() || tertiaryBinding.IsUpdating(); }
		}

		private PrimaryBinding primaryBinding;
		private SecondaryBinding secondaryBinding;
		private TertiaryBinding tertiaryBinding;

		protected abstract class ControllerBase : LayerObserver.Binding
		{
			protected ControllerBase(ModeSwitcher owner) : base(owner)
			{
			}

			protected new CurveShape GetOwner()
			{
				return (CurveShape)base.GetOwner();
			}
		}

		protected class PrimaryBinding : ControllerBase
		{
			public PrimaryBinding(ModeSwitcher owner) : base(owner)
			{
			}

			public override void AddChangeListener(EventHandler handler)
			{
			}

			public override void RemoveChangeListener(EventHandler handler)
			{
			}

			public override bool IsEnabled()
			{
				return true;
			}

			public override object GetValue()
			{
				return GetOwner().GetCount();
			}

			public override void SetValue(object value)
			{
				// The value must be an int, or the cast throws.
				GetOwner().SetCount((int)value);
			}
		}

		protected class SecondaryBinding : ControllerBase
		{
			public SecondaryBinding(ModeSwitcher owner) : base(owner)
			{
			}

			public override void AddChangeListener(EventHandler handler)
			{
			}

			public override void RemoveChangeListener(EventHandler handler)
			{
			}

			public override bool IsEnabled()
			{
				return true;
			}

			public override object GetValue()
			{
				return GetOwner().GetIsSmooth();
			}
		}

		protected class TertiaryBinding : ControllerBase
		{
			public TertiaryBinding(ModeSwitcher owner) : base(owner)
			{
			}

			public override void AddChangeListener(EventHandler handler)
			{
			}

			public override void RemoveChangeListener(EventHandler handler)
			{
			}

			public override bool IsEnabled()
			{
				return true;
			}

			public override object GetValue()
			{
				return GetOwner().GetPoints();
			}
		}
	}
}
