/*
 * Decides which item may attach to a node through a check-then-complete handshake, and exposes
 * three events through IEventSource. CanAttach accepts only a Token for which A, a and B all
 * return false, and keeps it in pendingToken. CancelAttach drops that token, while CompleteAttach
 * raises Attaching, clears the pending slot and passes the stored token to b. The node's view
 * registers the node's a and A methods as handlers when it is constructed.
 */
namespace App.Diagrams.Nodes {
	using System;
	using global::App.Diagrams.Bases;
	using global::App.Diagrams.Links;
	using global::Panels;
	using global::ShapeRendering.NodeViews;

	/// <summary>
	/// Представляет абстрактный узел диаграммы с событиями присоединения.
	/// </summary>
	public abstract class EventedNode : TokenNodeBase, IEventSource {

		private Token pendingToken;

		private event EventHandler<EventArgs> FirstRaised;

		private event EventHandler<EventArgs> SecondRaised;

		private event EventHandler<EventArgs> Attaching;

		/// <summary>
		/// Инициализирует новый объект.
		/// </summary>
		public EventedNode(string key)
			: base(key) {
		}

		/// <summary>
		/// Создает представление узла.
		/// </summary>
		protected override ViewHandle CreateHandle() {
			return new EventedView(this);
		}

		/// <summary>
		/// The event is raised only when a handler is attached; the other two raisers use the same
		/// guard.
		/// </summary>
		private void OnFirstRaised(EventArgs args) {
			if (this.FirstRaised != null) {
				this.FirstRaised(this, args);
			}
		}

		private void OnSecondRaised(EventArgs args) {
			if (this.SecondRaised != null) {
				this.SecondRaised(this, args);
			}
		}

		private void OnAttaching(EventArgs args) {
			if (this.Attaching != null) {
				this.Attaching(this, args);
			}
		}

		/// <summary>
		/// These are explicit interface implementations, so handlers can be added and removed only
		/// through an IEventSource reference.
		/// </summary>
		void IEventSource.AddFirstRaisedHandler(EventHandler<EventArgs> value) {
			this.FirstRaised += value;
		}

		void IEventSource.RemoveFirstRaisedHandler(EventHandler<EventArgs> value) {
			this.FirstRaised -= value;
		}

		void IEventSource.AddSecondRaisedHandler(EventHandler<EventArgs> value) {
			this.SecondRaised += value;
		}

		void IEventSource.RemoveSecondRaisedHandler(EventHandler<EventArgs> value) {
			this.SecondRaised -= value;
		}

		void IEventSource.AddAttachingHandler(EventHandler<EventArgs> value) {
			this.Attaching += value;
		}

		void IEventSource.RemoveAttachingHandler(EventHandler<EventArgs> value) {
			this.Attaching -= value;
		}

		/// <summary>
		/// Проверяет, может ли элемент быть присоединен.
		/// </summary>
		bool IEventSource.CanAttach(IItem conn) {
			// Clearing first means that a rejected or non-Token request leaves nothing pending
			// from an earlier accepted one.
			this.pendingToken = null;
			if (conn is Token) {
				var node_conn = (Token)conn;
				// Example: if only B(node_conn) returns true, will_be_attached is false, the
				// method returns false and pendingToken stays null.
				var will_be_attached = (!this.A(node_conn)) && (!this.a(node_conn)) && (!this.B(node_conn));
				if (will_be_attached) {
					this.pendingToken = node_conn;
				}
				return will_be_attached;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Отменяет ожидающее присоединение.
		/// </summary>
		void IEventSource.CancelAttach(IItem conn) {
			this.pendingToken = null;
		}

		/// <summary>
		/// Выполняет присоединение ожидающего элемента.
		/// </summary>
		private void CompleteAttach() {
			// The token is copied to a local because the field is cleared before b runs, while
			// Attaching still fires with the field set. Without an accepted CanAttach beforehand,
			// null is passed to b.
			var input_conn = this.pendingToken;
			this.OnAttaching(EventArgs.Empty);
			this.pendingToken = null;
			this.b(input_conn);
		}

		/// <summary>
		/// Представление узла с событиями.
		/// </summary>
		protected class EventedView : ViewBase, IViewCore {
			private readonly EventedNode owner;

			/// <summary>
			/// Конструирует объект.
			/// </summary>
			public EventedView(EventedNode forme)
				: base(forme) {
				this.owner = forme;
				this.S().b().AddHandler(new EventHandler(forme.a));
				this.S().B().AddHandler(new EventHandler(forme.A));
			}

			/// <summary>
			/// Возвращает связанный узел.
			/// </summary>
			public IEventSource GetNode() {
				return this.owner;
			}
		}

		/// <summary>
		/// Владелец представления узла.
		/// </summary>
		protected class ViewOwner : ViewAdapterBase {
			private readonly EventedNode owner;

			/// <summary>
			/// Конструирует объект.
			/// </summary>
			public ViewOwner(EventedNode forme)
				: base(forme) {
				this.owner = forme;
			}
		}
	}

}
