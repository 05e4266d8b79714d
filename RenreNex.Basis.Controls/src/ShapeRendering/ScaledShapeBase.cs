/*
 * Path shape whose desired size grows linearly with Thickness, which PathShapeBase defines as the
 * point count. Its renderer attachment adds up to two ornament shapes to a canvas, each built from
 * a start point and an end point. Ornaments are built only when the owner's showsOrnaments flag is
 * set, and disposal removes whatever was added.
 */
using System;
using System.Collections.Generic;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;

using App.Diagrams.Links;

namespace ShapeRendering
{
	/// <summary>
	/// Represents a path shape whose size depends on its thickness.
	/// </summary>
	public abstract partial class ScaledShapeBase: PathShapeBase
	{
		protected override ViewHandle CreateHandler()
		{
			return new ScaledShapeAdapter(this);
		}

		/// <summary>
		/// Gets the desired height.
		/// </summary>
		private double DesiredHeight
		{
			// Adds 1.5 per point above one to a base of 4: three points give 2 × 1.5 + 4 = 7.0,
			// one point gives 4.0, and zero points give 2.5.
			get { return (this.Thickness - 1) * 1.5 + 4.0;  }
		}

		/// <summary>
		/// Gets the desired width.
		/// </summary>
		private double DesiredWidth
		{
			// Adds 4 per point above one to a base of 12: three points give 20.0, and one point
			// gives 12.0.
			get { return (this.Thickness - 1) * 4.0 + 12.0; }
		}

		protected class ScaledShapeAdapter: PathShapeBase.PathShapeAdapter
		{
			private readonly ScaledShapeBase owner;

			public ScaledShapeAdapter(ScaledShapeBase l) : base(l)
			{
				this.owner = l;
			}
		}

		protected partial class ScaledShapeRenderer: PathShapeBase.PathShapeRenderer
		{
			private readonly ScaledShapeBase owner;

			public ScaledShapeRenderer(ScaledShapeBase l) : base(l)
			{
				this.owner = l;
			}

			private IDisposable CreateAttachment(Canvas l)
			{
				return new ScaledShapeAttachment(this.owner, l);
			}

			/// <summary>
			///  Represents a drawing container.
			/// </summary>
			private partial class ScaledShapeAttachment: IDisposable
			{
				private readonly ScaledShapeBase owner;
				private readonly Canvas canvas;
				private readonly Control firstOrnament;
				private readonly Control secondOrnament;

				/// <summary>
				/// Both ornaments are created before either is added, and each is added only if it
				/// is not null, so with showsOrnaments off the canvas is left unchanged.
				/// </summary>
				public ScaledShapeAttachment(ScaledShapeBase l, Canvas m)
				{
					this.owner = l;
					this.canvas = m;
					this.firstOrnament = CreateFirstOrnament(l);
					this.secondOrnament = CreateSecondOrnament(l);
					if (this.firstOrnament != null) {
						m.Children.Add(this.firstOrnament);
					}
					if (this.secondOrnament != null) {
						m.Children.Add(this.secondOrnament);
					}
				}

				/// <summary>
				/// Releases all resources used by this object.
				/// </summary>
				public void Dispose()
				{
					if (this.firstOrnament != null) {
						this.canvas.Children.Remove(this.firstOrnament);
					}
					if (this.secondOrnament != null) {
						this.canvas.Children.Remove(this.secondOrnament);
					}
				}

				/// <summary>
				/// Returns the first ornament.
				/// </summary>
				private static Shape CreateFirstOrnament(ScaledShapeBase l)
				{
					// Passes the owner, then the start point's Abscissa and Ordinate, then the end
					// point's; the second ornament does the same with its own pair of points.
					if (l.showsOrnaments) {
						return InterfaceForAnElementByTwoPoints(l, l.firstOrnamentStart.Abscissa(), l.firstOrnamentStart.Ordinate(), l.firstOrnamentEnd.Abscissa(), l.firstOrnamentEnd.Ordinate());
					}
					return null;
				}

				/// <summary>
				/// Returns the second ornament.
				/// </summary>
				private static Shape CreateSecondOrnament(ScaledShapeBase l)
				{
					if (l.showsOrnaments) {
						return InterfaceForAnElementByTwoPoints(l, l.secondOrnamentStart.Abscissa(), l.secondOrnamentStart.Ordinate(), l.secondOrnamentEnd.Abscissa(), l.secondOrnamentEnd.Ordinate());
					}
					return null;
				}
			}
		}
	}
}
