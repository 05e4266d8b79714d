namespace App.Diagrams.Links {
	using global::App.Diagrams.Bases;
	using global::App.Diagrams.Descriptors;
	using global::Collections;
	using global::Diagrams.Parameters;
	using global::Domain;

	/// <summary>
	/// Представляет абстрактную связь с двумя слоями свойств.
	/// </summary>
	public abstract class LayeredLink : NodeContainer, IAxisProvider, IBindingSource {

		private bool subscribed;

		private readonly PropertyBinding firstLayer;

		private readonly PropertyBinding secondLayer;

		/// <summary>
		/// Exposes the dictionary the base class builds, so binding consumers read the same store
		/// the link uses.
		/// </summary>
		global::System.Collections.IDictionary IBindingSource.A() {
			return base.Z();
		}

		/// <summary>
		/// Прослеживает отсоединение первого конца.
		/// </summary>
		protected override void OnFirstDisconnected(global::System.EventArgs e) {
			base.OnFirstDisconnected(e);
			// Either end going away drops both model subscriptions, so a half-connected link no
			// longer reacts to model changes.
			this.Unsubscribe();
		}

		/// <summary>
		/// Прослеживает присоединение первого конца.
		/// </summary>
		protected override void OnFirstConnected(global::System.EventArgs e) {
			base.OnFirstConnected(e);
			// Reconnecting resubscribes to model changes through Subscribe and refreshes the
			// layers through CA.
			this.Subscribe();
			CA();
		}

		/// <summary>
		/// Прослеживает отсоединение второго конца.
		/// </summary>
		protected override void OnSecondDisconnected(global::System.EventArgs e) {
			base.OnSecondDisconnected(e);
			this.Unsubscribe();
		}

		/// <summary>
		/// Прослеживает присоединение второго конца.
		/// </summary>
		protected override void OnSecondConnected(global::System.EventArgs e) {
			base.OnSecondConnected(e);
			this.Subscribe();
			CA();
		}

		/// <summary>
		/// Прослеживает изменение расположения.
		/// </summary>
		public override void OnLayoutChanged(global::System.EventArgs e) {
			base.OnLayoutChanged(e);
			CA();
		}

		private void Subscribe() {
			// The flag keeps a second call from adding the handlers twice, which would fire CA
			// twice per change.
			if (!this.subscribed) {
				// Removal builds new delegates over the same instance methods; delegate equality
				// matches them, so RemoveHandler finds these.
				base.Ca().ak().AddHandler(new global::System.EventHandler<global::System.EventArgs>(this.model_Changed));
				base.CA().ak().AddHandler(new global::System.EventHandler<global::System.EventArgs>(this.definition_Changed));
				this.subscribed = true;
			}
		}

		private void Unsubscribe() {
			// Guarded by the same flag so an unmatched remove is never attempted after the link
			// was already unsubscribed.
			if (this.subscribed) {
				base.Ca().ak().RemoveHandler(new global::System.EventHandler<global::System.EventArgs>(this.model_Changed));
				base.CA().ak().RemoveHandler(new global::System.EventHandler<global::System.EventArgs>(this.definition_Changed));
				this.subscribed = false;
			}
		}

		private void model_Changed(object sender, global::System.EventArgs e) {
			CA();
		}

		private void definition_Changed(object sender, global::System.EventArgs e) {
			CA();
		}

		/// <summary>
		/// Осуществляет пересылку изменения источника в слои.
		/// </summary>
		protected override void ApplyChange(ValueSource source, MarkerStyle member) {
			// The base runs first so its own state reflects the change before the layers copy
			// values out of the source.
			base.ApplyChange(source, member);
			bool value;
			switch (member) {
				// Activity and dirty state are shared: one source value is written to both layers.
				// The other members each feed exactly one layer.
				case MarkerStyle.Point:
					value = source.Q();
					this.secondLayer.Active = value;
					this.firstLayer.Active = value;
					break;
				case MarkerStyle.None:
					value = source.p();
					this.secondLayer.Dirty = value;
					this.firstLayer.Dirty = value;
					break;
				case MarkerStyle.Circle:
					this.firstLayer.IsSelected = source.q();
					break;
				case MarkerStyle.Cross:
					this.secondLayer.IsSelected = source.R();
					break;
				case MarkerStyle.Plus:
					this.firstLayer.Index = source.r();
					break;
				case MarkerStyle.Star:
					this.secondLayer.Index = source.S();
					break;
				case MarkerStyle.Diamond:
					this.firstLayer.IsLocked = source.s();
					break;
				case MarkerStyle.Triangle:
					this.secondLayer.IsLocked = source.T();
					break;
				case MarkerStyle.Square:
					this.firstLayer.Position = source.t();
					break;
				case MarkerStyle.Pentagon:
					this.secondLayer.Position = source.U();
					break;
			}
		}

		/// <summary>
		/// Прослеживает изменение доступности.
		/// </summary>
		public override void OnEnabledChanged(global::System.EventArgs e) {
			base.OnEnabledChanged(e);
			// Layers are only refreshed when ab holds; otherwise they keep their last values until
			// the next enabled or state change.
			if (base.ab()) {
				this.UpdateFirstLayer();
				this.UpdateSecondLayer();
			}
		}

		/// <summary>
		/// Прослеживает изменение состояния.
		/// </summary>
		public override void OnStateChanged(global::System.EventArgs e) {
			base.OnStateChanged(e);
			// Requires both ac and ab, a stricter condition than the enabled-change path.
			if (base.ac() && base.ab()) {
				this.UpdateFirstLayer();
				this.UpdateSecondLayer();
			}
		}

		private void UpdateFirstLayer() {
			// The first layer reads the lower-case getters q, s, r and t; the second layer reads
			// R, T, S and U. Swapping them would cross the layers.
			this.firstLayer.Active = this.bV().Q();
			this.firstLayer.Dirty = this.bV().p();
			this.firstLayer.IsSelected = this.bV().q();
			this.firstLayer.IsLocked = this.bV().s();
			this.firstLayer.Index = this.bV().r();
			this.firstLayer.Position = this.bV().t();
		}

		private void UpdateSecondLayer() {
			this.secondLayer.Active = this.bV().Q();
			this.secondLayer.Dirty = this.bV().p();
			this.secondLayer.IsSelected = this.bV().R();
			this.secondLayer.IsLocked = this.bV().T();
			this.secondLayer.Index = this.bV().S();
			this.secondLayer.Position = this.bV().U();
		}

		/// <summary>
		/// Инициализирует новый объект.
		/// </summary>
		protected LayeredLink(string key)
			: base(key) {
			// Bindings are built in the constructor so Primary and Secondary are never null once
			// the object exists.
			this.firstLayer = new FirstLayerBinding(this);
			this.secondLayer = new SecondLayerBinding(this);
		}

		/// <summary>
		/// Возвращает первый слой.
		/// </summary>
		public IChartElement Primary {
			get {
				return this.firstLayer;
			}
		}

		/// <summary>
		/// Возвращает второй слой.
		/// </summary>
		public IChartElement Secondary {
			get {
				return this.secondLayer;
			}
		}

		/// <summary>
		/// Base for both layers: changes made on a layer are written back to the owner's value
		/// source, the reverse of ApplyChange.
		/// </summary>
		private abstract class PropertyBinding : NotifyingNode {
			protected readonly LayeredLink owner;

			protected PropertyBinding(LayeredLink forme) {
				this.owner = forme;
			}

			/// <summary>
			/// Возвращает связь, с которой связан текущий слой.
			/// </summary>
			public override IAxisProvider Provider {
				get {
					return this.owner;
				}
			}

			/// <summary>
			/// Осуществляет пересылку признака активности.
			/// </summary>
			protected override void OnEnabledChanged() {
				base.OnEnabledChanged();
				// Activity and dirty setters are shared by both layers, so editing either layer
				// changes the flag for both on the next ApplyChange.
				this.owner.bV().a(this.Active);
			}

			/// <summary>
			/// Осуществляет пересылку признака изменения.
			/// </summary>
			protected override void OnVisibleChanged() {
				base.OnVisibleChanged();
				this.owner.bV().A(this.Dirty);
			}
		}

		private class FirstLayerBinding : PropertyBinding {
			public FirstLayerBinding(LayeredLink forme)
				: base(forme) {
			}

			/// <summary>
			/// Осуществляет пересылку выделения для первого слоя.
			/// </summary>
			protected override void OnActiveChanged() {
				base.OnActiveChanged();
				// The first layer writes through B, C, A; the second through b, czb, a, keeping
				// each layer on its own source members.
				this.owner.bV().B(this.IsSelected);
			}

			/// <summary>
			/// Осуществляет пересылку блокировки для первого слоя.
			/// </summary>
			protected override void OnLockedChanged() {
				base.OnLockedChanged();
				this.owner.bV().C(this.IsLocked);
			}

			/// <summary>
			/// Осуществляет пересылку индекса для первого слоя.
			/// </summary>
			protected override void PushCount(int oldValue, int newValue) {
				base.PushCount(oldValue, newValue);
				this.owner.bV().A(this.Index);
			}

			/// <summary>
			/// Осуществляет пересылку положения для первого слоя.
			/// </summary>
			protected override void OnParentChanged(TextAlignment2 oldValue, TextAlignment2 newValue) {
				base.OnParentChanged(oldValue, newValue);
				this.owner.bV().A(this.Position);
			}
		}

		private class SecondLayerBinding : PropertyBinding {
			public SecondLayerBinding(LayeredLink forme)
				: base(forme) {
			}

			/// <summary>
			/// Осуществляет пересылку выделения для второго слоя.
			/// </summary>
			protected override void OnActiveChanged() {
				base.OnActiveChanged();
				// Pairs with the R getter used for the second layer's selection in
				// UpdateSecondLayer.
				this.owner.bV().b(this.IsSelected);
			}

			/// <summary>
			/// Осуществляет пересылку блокировки для второго слоя.
			/// </summary>
			protected override void OnLockedChanged() {
				base.OnLockedChanged();
				this.owner.bV().czb(this.IsLocked);
			}

			/// <summary>
			/// Осуществляет пересылку индекса для второго слоя.
			/// </summary>
			protected override void PushCount(int oldValue, int newValue) {
				base.PushCount(oldValue, newValue);
				this.owner.bV().a(this.Index);
			}

			/// <summary>
			/// Осуществляет пересылку положения для второго слоя.
			/// </summary>
			protected override void OnParentChanged(TextAlignment2 oldValue, TextAlignment2 newValue) {
				base.OnParentChanged(oldValue, newValue);
				this.owner.bV().a(this.Position);
			}
		}
	}

}
