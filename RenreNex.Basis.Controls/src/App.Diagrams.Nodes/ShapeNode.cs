/*
 * Adds a diagram reference, a ready flag and Changed and Refreshed events to a token node, with
 * public add and remove methods and protected virtual raisers, and gives the node a view of
 * priority 4. Its adorner host places visuals on an Avalonia Canvas and removes them on disposal.
 * Two static helpers compute the points of a straight mark and of a chevron inside the shape's
 * bounds, which are inset by half the outline width. The direction comes from the diagram's bW()
 * value, and the points go to A(forme, points).
 */
namespace App.Diagrams.Nodes {
	using System;
	using global::App.Diagrams.Bases;
	using global::App.Diagrams.Links;
	using global::Domain;
	using global::ShapeRendering.NodeViews;

	/// <summary>
	/// Представляет абстрактную фигуру диаграммы.
	/// </summary>
	public abstract partial class ShapeNode : TokenNodeBase {

		private NodeContainer diagram;

		private bool ready;

		private event EventHandler Changed;

		private event EventHandler Refreshed;

		/// <summary>
		/// Создает представление фигуры.
		/// </summary>
		protected override ViewHandle CreateHandle() {
			return new ShapeView(this);
		}

		private void OnInvalidated(object sender, EventArgs e) {
			this.BK().aq();
		}

		/// <summary>
		/// Возвращает диаграмму фигуры.
		/// </summary>
		public NodeContainer GetDiagram() {
			return this.diagram;
		}

		/// <summary>
		/// Добавляет обработчик изменения.
		/// </summary>
		public void AddChangedHandler(EventHandler value) {
			this.Changed += value;
		}

		/// <summary>
		/// Удаляет обработчик изменения.
		/// </summary>
		public void RemoveChangedHandler(EventHandler value) {
			this.Changed -= value;
		}

		/// <summary>
		/// Добавляет обработчик обновления.
		/// </summary>
		public void AddRefreshedHandler(EventHandler value) {
			this.Refreshed += value;
		}

		/// <summary>
		/// Удаляет обработчик обновления.
		/// </summary>
		public void RemoveRefreshedHandler(EventHandler value) {
			this.Refreshed -= value;
		}

		/// <summary>
		/// Запускает событие изменения.
		/// </summary>
		protected virtual void OnChanged(EventArgs e) {
			// The event is raised only if a handler is attached; an override that skips the base
			// call stops the event.
			if (this.Changed != null) {
				this.Changed(this, e);
			}
		}

		/// <summary>
		/// Запускает событие обновления.
		/// </summary>
		protected virtual void OnRefreshed(EventArgs e) {
			if (this.Refreshed != null) {
				this.Refreshed(this, e);
			}
		}

		/// <summary>
		/// Прослеживает готовность фигуры.
		/// </summary>
		public override void OnReady(EventArgs e) {
			base.OnReady(e);
			// The flag is set after base.OnReady, so it records base.ab() as it stands once the
			// base handling has run.
			this.ready = base.ab();
		}

		/// <summary>
		/// Представление фигуры.
		/// </summary>
		protected class ShapeView : ViewBase {
			private readonly ShapeNode owner;

			/// <summary>
			/// Конструирует объект.
			/// </summary>
			public ShapeView(ShapeNode forme)
				: base(forme) {
				this.owner = forme;
			}

			/// <summary>
			/// Возвращает приоритет привязки создателя объекта.
			/// </summary>
			public override int GetPriority() {
				return 4;
			}
		}

		/// <summary>
		/// Предоставляет элементы, отображаемые поверх фигуры.
		/// </summary>
		protected partial class ShapeAdornerView : ViewAdapterBase {
			private readonly ShapeNode owner;

			/// <summary>
			/// Конструирует объект.
			/// </summary>
			public ShapeAdornerView(ShapeNode forme)
				: base(forme) {
				this.owner = forme;
			}

			private IDisposable CreateAdorner(global::Avalonia.Controls.Canvas element) {
				// The returned host stands for the adornments on this canvas; disposing it removes
				// its visuals from that canvas.
				return new AdornerHost(this.owner, element);
			}

			/// <summary>
			/// Предоставляет ассоциированные с фигурой элементы.
			/// </summary>
			private partial class AdornerHost : IDisposable {
				public void Dispose() {
					// Each visual is removed only when it is non-null, so a host that never
					// created one of them leaves the canvas alone for that visual.
					if (this.errorVisual != null) {
						this.element.Children.Remove(this.errorVisual);
					}
					if (this.buildVisual != null) {
						this.element.Children.Remove(this.buildVisual);
					}
				}

				/// <summary>
				/// Создает фигуру линии по направлению.
				/// </summary>
				private static global::Avalonia.Controls.Shapes.Shape CreateLine(ShapeNode forme) {
					// Half the outline width is added on the near sides and subtracted on the far
					// sides so the mark sits inside the outline; GetMinimum and GetMaximum serve
					// as the far x and y edges. Example: outline 2, start 10, position 20, minimum
					// 50 and maximum 60 give width 1, left 11, top 21, width2 38 and height 38.
					var width = 0.5 * forme.GetShapeLayer().GetOutlineWidth();
					var left = forme.GetStart() + width;
					var top = forme.GetPosition() + width;
					var width2 = forme.GetMinimum() - left - width;
					var height = forme.GetMaximum() - top - width;
					var x1 = 0.0;
					var y1 = 0.0;
					var x2 = 0.0;
					var y2 = 0.0;
					// Dashed and Dotted give a horizontal segment across the middle half, which
					// with the numbers above runs from (20.5, 40) to (39.5, 40). DashDot and
					// Double give the vertical one, from (30, 30.5) to (30, 49.5). Any other value
					// leaves both points at (0, 0).
					switch (forme.GetDiagram().bW()) {
						case LineStyle.Dashed:
						case LineStyle.Dotted:
							x1 = left + 0.25 * width2;
							y1 = top + 0.5 * height;
							x2 = left + 0.75 * width2;
							y2 = top + 0.5 * height;
							break;
						case LineStyle.DashDot:
						case LineStyle.Double:
							x1 = left + 0.5 * width2;
							y1 = top + 0.25 * height;
							x2 = left + 0.5 * width2;
							y2 = top + 0.75 * height;
							break;
					}
					return A(forme, new global::Avalonia.Point[] { new global::Avalonia.Point(x1, y1), new global::Avalonia.Point(x2, y2) });
				}

				/// <summary>
				/// Создает фигуру уголка по направлению.
				/// </summary>
				private static global::Avalonia.Controls.Shapes.Shape CreateChevron(ShapeNode forme) {
					var width = 0.5 * forme.GetShapeLayer().GetOutlineWidth();
					var left = forme.GetStart() + width;
					var top = forme.GetPosition() + width;
					var width2 = forme.GetMinimum() - left - width;
					var height = forme.GetMaximum() - top - width;
					var x1 = 0.0;
					var y1 = 0.0;
					var x2 = 0.0;
					var y2 = 0.0;
					var x3 = 0.0;
					var y3 = 0.0;
					// The chevron's tip points left for Dashed, right for Dotted, up for DashDot
					// and down for Double, with the arms a quarter of the size from the centre.
					// With the numbers above, Dashed gives (30, 30.5), (20.5, 40), (30, 49.5). Any
					// other value leaves all three points at (0, 0).
					switch (forme.GetDiagram().bW()) {
						case LineStyle.Dashed:
							x1 = left + 0.5 * width2;
							y1 = top + 0.5 * height - 0.25 * height;
							x2 = left + 0.25 * width2;
							y2 = top + 0.5 * height;
							x3 = left + 0.5 * width2;
							y3 = top + 0.5 * height + 0.25 * height;
							break;
						case LineStyle.Dotted:
							x1 = left + 0.5 * width2;
							y1 = top + 0.5 * height - 0.25 * height;
							x2 = left + 0.75 * width2;
							y2 = top + 0.5 * height;
							x3 = left + 0.5 * width2;
							y3 = top + 0.5 * height + 0.25 * height;
							break;
						case LineStyle.DashDot:
							x1 = left + 0.5 * width2 - 0.25 * width2;
							y1 = top + 0.5 * height;
							x2 = left + 0.5 * width2;
							y2 = top + 0.25 * height;
							x3 = left + 0.5 * width2 + 0.25 * width2;
							y3 = top + 0.5 * height;
							break;
						case LineStyle.Double:
							x1 = left + 0.5 * width2 - 0.25 * width2;
							y1 = top + 0.5 * height;
							x2 = left + 0.5 * width2;
							y2 = top + 0.75 * height;
							x3 = left + 0.5 * width2 + 0.25 * width2;
							y3 = top + 0.5 * height;
							break;
					}
					return A(forme, new global::Avalonia.Point[] { new global::Avalonia.Point(x1, y1), new global::Avalonia.Point(x2, y2), new global::Avalonia.Point(x3, y3) });
				}
			}
		}
	}
}
