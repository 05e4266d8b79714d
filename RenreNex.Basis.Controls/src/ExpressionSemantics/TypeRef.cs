/*
 * Wraps an ActionShape, or names an answer for an expression without a type. An answer's shape is
 * a fresh Nothing, so every shape test is false for it and ToString shows its name. The Is methods
 * forward to the ActionShape tests.
 */
namespace ExpressionSemantics
{
	/// <summary>
	/// The type of an expression: its shape, or one of the answers for an expression that has no
	/// type (unknown, undefined, not supported...).
	/// </summary>
	public sealed class TypeRef
	{
		private readonly ActionShape shape;
		private readonly string name;

		public TypeRef (ActionShape shape)
		{
			this.shape = shape;
		}

		private TypeRef (string name)
		{
			this.shape = ActionShape.Nothing ();
			this.name = name;
		}

		public static readonly TypeRef Unknown = new TypeRef ("unknown");
		public static readonly TypeRef Undefined = new TypeRef ("undefined");
		/// <summary>
		/// The aliases are the same instances, so NotDefined == Undefined holds.
		/// </summary>
		public static readonly TypeRef NotDefined = Undefined;
		public static readonly TypeRef NotSupported = new TypeRef ("not supported");
		public static readonly TypeRef InvalidType = new TypeRef ("invalid");
		public static readonly TypeRef Nothing = new TypeRef ("nothing");
		public static readonly TypeRef None = Nothing;
		public static readonly TypeRef EmptyShape = Nothing;
		public static readonly TypeRef Any = new TypeRef ("any");
		/// <summary>
		/// Void has no name, so it prints as its shape, "unit".
		/// </summary>
		public static readonly TypeRef Void = new TypeRef (ActionShape.Unit);

		public ActionShape GetShape ()
		{
			return this.shape;
		}

		public ActionShape Shape ()
		{
			return this.shape;
		}

		public bool IsScalar ()
		{
			return ActionShape.IsScalar (this.shape);
		}

		public bool IsInteger ()
		{
			return ActionShape.IsInteger (this.shape);
		}

		public bool IsFloat ()
		{
			return ActionShape.IsFloat (this.shape);
		}

		public bool IsNumber ()
		{
			// Booleans are scalars but not numbers; Time counts as a number through its Real bit.
			return ActionShape.IsInteger (this.shape) || ActionShape.IsReal (this.shape);
		}

		public bool IsUnit ()
		{
			// ActionShape.Equals compares bits and kind, so any shape with the bits of Unit
			// matches here, not only that instance.
			return Equals (this.shape, ActionShape.Unit);
		}

		public bool IsProcess ()
		{
			return Equals (this.shape, ActionShape.Process);
		}

		public bool IsStream ()
		{
			return ActionShape.IsStream (this.shape);
		}

		public bool IsSignal ()
		{
			return ActionShape.IsSignal (this.shape);
		}

		public override string ToString ()
		{
			return this.name ?? this.shape.ToString ();
		}
	}
}
