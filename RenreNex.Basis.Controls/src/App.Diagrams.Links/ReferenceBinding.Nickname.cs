using System;
using Collections;

namespace App.Diagrams.Links
{
	public abstract partial class ReferenceBinding
	{
		private string nickname;

		/// <summary>
		/// Whether the binding follows an active reference that has a target.
		/// </summary>
		protected bool IsConnected
		{
			get { return reference != null && reference.IsActive() && reference.GetTarget() != null; }
		}

		/// <summary>
		/// Whether the nickname can be worked out: the reference has a target.
		/// </summary>
		protected bool CanEvaluateExpression
		{
			get { return reference != null && reference.GetTarget() != null; }
		}

		/// <summary>
		/// The expression that stands for the referenced element, or null once released.
		/// </summary>
		public object GetExpression()
		{
			return expression;
		}

		public override void OnAttach()
		{
			base.OnAttach();
			isTracking = true;
		}

		public override void OnDetach()
		{
			base.OnDetach();
			isTracking = false;
		}

		private void RefreshGeometry()
		{
			GetContext().Invalidate();
		}

		private void RefreshAppearance()
		{
			GetContext().InvalidateData();
		}

		/// <summary>
		/// The name of the referenced element, or an empty name.
		/// </summary>
		private string GetReferenceName()
		{
			object target = reference == null ? null : reference.GetTarget();
			ElementNodeBase node = target as ElementNodeBase;
			object name = node != null ? node.GetName() : target;
			return name == null ? string.Empty : name.ToString();
		}

		/// <summary>
		/// The name of the page the binding is on, or an empty name.
		/// </summary>
		private string GetParentName()
		{
			DiagramList page = GetPage();
			return page == null ? string.Empty : page.GetName().GetText();
		}

		private NicknameResolver GetNicknameResolver()
		{
			return NicknameResolver.Instance;
		}

		private NicknameFormatter GetNicknameFormatter()
		{
			return NicknameFormatter.Instance;
		}

		private NicknameProperty GetNicknameProperty()
		{
			return new NicknameProperty(this);
		}

		/// <summary>
		/// Opens a modification of the binding, titled for its undo step.
		/// </summary>
		private void BeginModification(string title, bool recorded)
		{
			BeginUpdate();
		}

		private void EndModification()
		{
			EndUpdate();
		}

		/// <summary>
		/// Binds the expression to the referenced element again when it was released.
		/// </summary>
		private void RecreateExpressionIfDisconnected()
		{
			if (expression == null && reference != null)
			{
				expression = reference.GetTarget();
			}
		}

		private void ReleaseExpression()
		{
			expression = null;
		}

		private void OnAfterActivate(ElementReference source, EventArgs e)
		{
			RecreateExpressionIfDisconnected();
			if (CanEvaluateExpression)
			{
				EvaluateExpression();
			}
		}

		private void OnAfterInactivate(ElementReference source, EventArgs e)
		{
			ReleaseExpression();
		}

		protected internal partial class BoundReference
		{
			public BoundReference(ReferenceBinding owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Works out a nickname from a qualified name: its last part.
		/// </summary>
		private sealed class NicknameResolver
		{
			public static readonly NicknameResolver Instance = new NicknameResolver();

			public string Resolve(string name)
			{
				int dot = name.LastIndexOf('.');
				return dot < 0 ? name : name.Substring(dot + 1);
			}
		}

		/// <summary>
		/// Qualifies a name by its parent's.
		/// </summary>
		private sealed class NicknameFormatter
		{
			public static readonly NicknameFormatter Instance = new NicknameFormatter();

			public string Format(string name, string parentName)
			{
				return string.IsNullOrEmpty(parentName) ? name : parentName + "." + name;
			}
		}

		/// <summary>
		/// The nickname of the binding, shown by its label when it has one.
		/// </summary>
		private sealed class NicknameProperty
		{
			private readonly ReferenceBinding owner;

			public NicknameProperty(ReferenceBinding owner)
			{
				this.owner = owner;
			}

			public string GetValue()
			{
				return owner.nickname;
			}

			public void SetValue(string value)
			{
				owner.nickname = value;
				Modifications.LabelLayer label = owner.GetLabelLayer();
				if (label != null)
				{
					label.Text = value;
				}
			}
		}
	}
}
