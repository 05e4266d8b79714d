using System;
using System.Collections.Generic;

namespace App.Diagrams.Links
{
	/// <summary>
	/// A node with a view of its own that follows the view onto the canvas and off it; tokens
	/// may be attached to it, one each, and never its own.
	/// </summary>
	public abstract class TokenNodeBase : NodeBase
	{
		private readonly List<Token> tokens = new List<Token>();
		private ViewHandle view;

		protected TokenNodeBase(string name) : base(name)
		{
		}

		/// <summary>
		/// The view of the node; made on first use.
		/// </summary>
		public ViewHandle BK()
		{
			if (view == null)
			{
				view = CreateHandle();
			}
			return view;
		}

		protected abstract ViewHandle CreateHandle();

		/// <summary>
		/// Whether the node is ready: initialized and on a diagram.
		/// </summary>
		public bool ab()
		{
			return IsInitialized && IsAttached();
		}

		/// <summary>
		/// The node becomes ready.
		/// </summary>
		public virtual void OnReady(EventArgs e)
		{
		}

		public override void OnAttach()
		{
			base.OnAttach();
			OnReady(EventArgs.Empty);
		}

		/// <summary>
		/// Whether the token is attached already.
		/// </summary>
		protected bool A(Token token)
		{
			return tokens.Contains(token);
		}

		/// <summary>
		/// Whether the token is the node's own.
		/// </summary>
		protected bool a(Token token)
		{
			return token.Owner == this;
		}

		/// <summary>
		/// Whether the token is held by another node.
		/// </summary>
		protected bool B(Token token)
		{
			return token.Holder != null && token.Holder != this;
		}

		/// <summary>
		/// Attaches the token.
		/// </summary>
		protected void b(Token token)
		{
			if (token != null)
			{
				tokens.Add(token);
				token.Holder = this;
			}
		}

		/// <summary>
		/// The view of the node is shown: the node is on the diagram.
		/// </summary>
		protected void A(object sender, EventArgs e)
		{
			Attach();
		}

		/// <summary>
		/// The view of the node is taken off: the node leaves the diagram.
		/// </summary>
		protected void a(object sender, EventArgs e)
		{
			Detach();
		}
	}

	/// <summary>
	/// An item that may be attached to a node.
	/// </summary>
	public interface IItem
	{
	}

	/// <summary>
	/// A token of a node, attached to at most one other node.
	/// </summary>
	public class Token : IItem
	{
		private readonly object owner;

		public Token(object owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// The node the token stands for.
		/// </summary>
		public object Owner
		{
			get { return owner; }
		}

		/// <summary>
		/// The node the token is attached to, or null.
		/// </summary>
		public object Holder { get; set; }
	}
}
