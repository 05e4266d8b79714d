using System;

using Nodes;

namespace App.Core
{
	/// <summary>
	/// Represents a property of a model element as an element.
	/// </summary>
	public abstract class ValueSource
	{
		/// <summary>
		/// Adds new handler about changing the property.
		/// </summary>
		/// <param name="value">A handler that is invoked if the property has changed.</param>
		public abstract void AddChangedHandler(EventHandler value);

		/// <summary>
		/// Removes the handler about changing the property.
		/// </summary>
		/// <param name="value">A handler that is no longer invoked if the property has changed.</param>
		public abstract void RemoveChangedHandler(EventHandler value);

		/// <summary>
		/// Adds new handler about changing the property value.
		/// </summary>
		/// <param name="value">A handler that is invoked if the property value is changing.</param>
		public abstract void AddChangingHandler(EventHandler value);

		/// <summary>
		/// Removes the handler about changing the property value.
		/// </summary>
		/// <param name="value">A handler that is no longer invoked if the property value is changing.</param>
		public abstract void RemoveChangingHandler(EventHandler value);

		/// <summary>
		/// Gets a value indicating whether the property has a value.
		/// </summary>
		/// <returns>True if the property has a value, otherwise is false.</returns>
		public abstract bool HasValue();

		/// <summary>
		/// Gets a value of the property.
		/// </summary>
		/// <returns>A value of the property or null.</returns>
		public abstract object GetValue();

		/// <summary>
		/// Sets a new value of the property.
		/// </summary>
		/// <param name="value">A new value of the property.</param>
		public abstract void SetValue(object value);

		/// <summary>
		/// Sum up two properties.
		/// </summary>
		/// <param name="left">The left operand.</param>
		/// <param name="right">The right operand.</param>
		/// <returns>A new property or null.</returns>
		public static ValueSource operator +(ValueSource left, ValueSource right)
		{
			// Null acts as the identity: null + x yields x, and null + null yields null, so a sum
			// can start from a null accumulator.
			if (left == null)
			{
				return right;
			}
			else if (right == null)
			{
				return left;
			}
			else
			{
				var nLeft = left as BoundValue;
				var nRight = right as BoundValue;
				// Two BoundValue operands merge only when they share the very same group source
				// object, e.g. BoundValue(g, a) + BoundValue(g, b) gives BoundValue(g,
				// SyncedBinding(a, b)).
				if (nLeft != null && nRight != null && ReferenceEquals(nLeft.GroupSource(), nRight.GroupSource()))
				{
					var oLeft = nLeft.ValueSource2();
					var oRight = nRight.ValueSource2();
					return new BoundValue(nLeft.GroupSource(), new SyncedBinding(oLeft, oRight));
				}
				// Any other pair, including BoundValue operands with different group sources, is
				// kept as a SyncedBinding of both.
				return new SyncedBinding(left, right);
			}
		} // op_Addition
	} // ValueSource
} // App.Core
