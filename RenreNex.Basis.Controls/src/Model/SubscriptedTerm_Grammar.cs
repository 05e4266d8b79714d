/*
 * Builds CodeDom expressions and models a subscripted array term. ParameterConverter emits code
 * that reads a named entry from the F# map held in the "transact" argument's Value and converts it
 * with System.Convert. ArrayQuery.CreateCore chains a source, index, proxy and value stream, looks
 * up one index unit per name or key plus an element unit and a result unit, and binds values to
 * them. Build then turns those units into a SubscriptedTerm. A self-owned query resolves every
 * unit through GetInitUnit and wraps bound values in ReferenceComputation, and CreateCopy produces
 * such a self-owned copy of a detached query.
 */
namespace Model
{
	using System;
	using System.CodeDom;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using Microsoft.FSharp.Collections;
	using Microsoft.FSharp.Core;
	using App.Blocks;
	using App.Evaluation;
	using App.Expressions;
	using App.Translation;
	using CacheMetricExpressions;
	using App.Facility;
	using CodeDomAdapters;
	using Core;
	using ModelGraph;
	using Models;
	using CodeGenerator = CodeDomAdapters.CodeGenerator;

	public class ParameterConverter
	{
        /// <summary>
        /// Name of the generated method's argument whose Value property is the map being searched.
        /// </summary>
        const string TRANSACT = "transact";

        public static CodeExpression ConvertToDouble(string act_name) 
        {
		    CodeExpression code = FindParameter(act_name);

			return 
				new CodeMethodInvokeExpression(
					new CodeTypeReferenceExpression(typeof(Convert)),
					"ToDouble",
					new CodeExpression [] { code });
        }

        public static CodeExpression ConvertToInt32(string act_name) 
        {
		    CodeExpression code = FindParameter(act_name);

			return 
				new CodeMethodInvokeExpression(
					new CodeTypeReferenceExpression(typeof(Convert)),
					"ToInt32",
					new CodeExpression [] { code });
        }

        public static CodeExpression ConvertToBoolean(string act_name) 
        {
		    CodeExpression code = FindParameter(act_name);

			return 
				new CodeMethodInvokeExpression(
					new CodeTypeReferenceExpression(typeof(Convert)),
					"ToBoolean",
					new CodeExpression [] { code });
        }
		
		/// <summary>
		/// The key is passed before the map, which matches the argument order of F# Map.find.
		/// </summary>
		private static CodeExpression FindParameter(string act_name) 
		{
			CodeExpression codeExpr1 = new CodeTypeReferenceExpression(typeof(MapModule));
			CodeExpression codeExpr2 = new CodePropertyReferenceExpression(new CodeArgumentReferenceExpression(TRANSACT), "Value");
			CodeExpression codeExpr3 = new CodePrimitiveExpression(act_name);

			return
				new CodeMethodInvokeExpression(codeExpr1, "Find<string, object>", 
					new CodeExpression [] { codeExpr3, codeExpr2 });
		}
	}
		
	public partial class ArrayQuery
	{
        /// <summary>
        /// For a self-owned query this equals this. A detached query keeps it null until CreateCopy
        /// points it at the copy.
        /// </summary>
        ArrayQuery owner;

        /// <summary>
        /// Set only on copies made by CreateCopy, where it points back at the detached query.
        /// </summary>
        ArrayQuery origin;

        /// <summary>
        /// One unit per subscript, looked up in the IndexStream by name or key.
        /// </summary>
        DataUnit[] indices;

        DataUnit element;

        DataUnit result;
		
		[SpecialName]
		public int ElementCount()
		{
			return this.indices.Length;
		}

		public DataUnit GetElement(int index)
		{
			return (this.Resolve(this.indices[index]));
		}

		[SpecialName]
		public DataUnit GetElementRoot()
		{
			return (this.Resolve(this.element));
		}

		[SpecialName]
		public DataUnit GetResultRoot()
		{
			return (this.Resolve(this.result));
		}

		/// <summary>
		/// A self-owned query maps each unit to its init unit; a detached query uses the unit as
		/// given.
		/// </summary>
		private DataUnit Resolve(DataUnit unit)
		{
			if (!this.IsOwnerSelf())
			{
				return unit;
			}
			else
			{
				return unit.GetInitUnit();
			}
		}

		private Expression GetExpression(DataUnit unit)
		{
			return this.Resolve(unit).GetValue().GetStatements();
		}

		/// <summary>
		/// Each index must carry the ValueDescriptor bound by CreateCore, or the cast fails. Its
		/// aa() supplies the index value, and the substituting scope names each index from its init
		/// owner. A self-owned query additionally wraps the element in a ConstantTerm inside an
		/// InitWrapper.
		/// </summary>
		public Expression Build()
		{
			Expression[] indexValues = new Expression[this.indices.Length];
			for (int i = 0; i < this.indices.Length; i++)
			{
				indexValues[i] = ((ValueBuilder.ValueDescriptor)this.GetElement(i).GetValue()).aa();
			}

			string[] indexNames = new string[this.indices.Length];
			for (int i = 0; i < this.indices.Length; i++)
			{
				indexNames[i] = SubstitutingScope.SubstituteName(this.indices[i].GetInitOwner());
			}

			return
				this.IsOwnerSelf()
                ? new InitWrapper(
                    new SubscriptedTerm(
                        new ConstantTerm(
                            this.GetExpression(this.element)),
                        indexValues,
                        indexNames))
                : new SubscriptedTerm(
                    this.GetExpression(this.element),
                        indexValues,
                        indexNames);
		}

		[SpecialName]
		public bool IsOwnerSelf()
		{
			return owner == this;
		}

		[SpecialName]
		public bool HasOwner()
		{
			return (this.owner != null);
		}

		/// <summary>
		/// A self-owned query returns itself. A detached query first forces GetInitUnit on every
		/// index, the element and the result. It then builds a copy that owns itself, so
		/// IsOwnerSelf is true, and records this query as its origin. Later calls return the same
		/// copy because owner is no longer null. Each loop runs j from 0 to lastIndex and is
		/// skipped when there are no indices.
		/// </summary>
		[SpecialName]
		public ArrayQuery CreateCopy()
		{
			if (this.owner == null)
			{
				int lastIndex = (this.indices.Length) - 1;
				if (0 <= lastIndex)
				{
					for (int j = 0; ; )
					{
						this.indices[j].GetInitUnit();

						j = j + 1;

						if (j > lastIndex) break;
					}
				}

				this.element.GetInitUnit();
				this.result.GetInitUnit();
				if (this.owner == null)
				{
					this.owner = new ArrayQuery();
					this.owner.owner = this.owner;
					this.owner.origin = this;
					this.owner.indices = new DataUnit[this.indices.Length];
					int lastCopyIndex = (this.indices.Length) - 1;
					if (0 <= lastCopyIndex)
					{
						for (int i = 0; ; )
						{
							this.owner.indices[i] = this.indices[i].GetInitUnit();

							i = i + 1;

							if (i > lastCopyIndex) break;
						}
					}

					this.owner.element = this.element.GetInitUnit();
					this.owner.result = this.result.GetInitUnit();
				}
			}

			return this.owner;
		}

		/// <summary>
		/// Returns this for queries not made by CreateCopy.
		/// </summary>
		[SpecialName]
		public ArrayQuery GetOrigin()
		{
			if (this.origin == null)
			{
				return this;
			}
			else
			{
				return this.origin;
			}
		}

		private ArrayQuery()
		{
		}

		/// <summary>
		/// The Create overloads produce self-owned queries, and the CreateDetached overloads
		/// produce detached ones; names and keys are the two ways to identify the indices.
		/// </summary>
		public static ArrayQuery Create(DataUnit unit, Expression value, Expression[] indexValues, string[] names)
		{
			return ArrayQuery.CreateCore(unit, value, indexValues, names, null, true);
		}
		
		public static ArrayQuery Create(DataUnit unit, Expression value, Expression[] indexValues, UnitKey[] keys)
		{
			return ArrayQuery.CreateCore(unit, value, indexValues, null, keys, true);
		}
		
		public static ArrayQuery CreateDetached(DataUnit unit, Expression value, Expression[] indexValues, string[] names)
		{
			return ArrayQuery.CreateCore(unit, value, indexValues, names, null, false);
		}

		public static ArrayQuery CreateDetached(DataUnit unit, Expression value, Expression[] indexValues, UnitKey[] keys)
		{
			return ArrayQuery.CreateCore(unit, value, indexValues, null, keys, false);
		}

		/// <summary>
		/// Names take priority over keys, and whichever is used needs at least indexValues.Length
		/// entries. For example, two index values with names ["i","j"] give indices[0] from
		/// Lookup("i") and indices[1] from Lookup("j"), each marked Value1. Each one is then bound
		/// to ValueDescriptor(query, 0 or 1, value). The element comes from the value stream and
		/// the result from the source stream.
		/// </summary>
		private static ArrayQuery CreateCore(DataUnit unit, Expression value, Expression[] indexValues, string[] names, UnitKey[] keys, bool isSelfOwned)
		{
			ArrayQuery query = new ArrayQuery();

			query.owner = isSelfOwned ? query : null;
			query.origin = null;
			query.indices = new DataUnit[indexValues.Length];

			// The streams chain as source, then index, then proxy, then value; the value stream's
			// layer exposes the query's indices.
			ArrayQuery.SourceStream sourceStream = new ArrayQuery.SourceStream(unit.GetContext());
			ArrayQuery.IndexStream indexStream = new ArrayQuery.IndexStream(sourceStream, isSelfOwned);
			ArrayQuery.ValueStream valueStream = new ArrayQuery.ValueStream(new ArrayQuery.ProxyStream(indexStream), query);

			int lastIndex = (query.indices.Length) - 1;
			if (0 <= lastIndex)
			{
				for (int i = 0; ; )
				{
					string s = names != null ? names[i] : keys[i].ToString();
					
					query.indices[i] = indexStream.Value().Lookup(s);
					query.indices[i].SetCategory(Status.Value1);

					i = i + 1;

					if (i > lastIndex) break;
				}
			}
			
			query.element = valueStream.Value().Lookup("(element)");
			query.result = sourceStream.Value().Lookup("(result)");
			
			int lastValueIndex = (query.indices.Length) - 1;
			if (0 <= lastValueIndex)
			{
				for (int i = 0; ; )
				{
					query.Bind(query.indices[i], new ValueBuilder.ValueDescriptor(query, i, indexValues[i]));

					i = i + 1;

					if (i > lastValueIndex) break;
				}
			}

			// A self-owned element gets the value passed through LiftReference; a detached one
			// gets the value as given.
			query.Bind(query.result, new ValueBuilder(query));
			query.Bind(query.element, 
				isSelfOwned 
				? (CodeGenerator)Expression.LiftReference(value)
				: (CodeGenerator)value);

			return query;
		}

		/// <summary>
		/// When self-owned, the value is wrapped in a ReferenceComputation tied to the unit's init
		/// unit.
		/// </summary>
		private void Bind(DataUnit unit, CodeGenerator value)
		{
			unit.SetValue(
				this.IsOwnerSelf()
				? new ReferenceComputation(unit.GetInitUnit(), value)
                : value);
		}
		
		private partial class SourceStream : TimerNode
		{
			protected override Mode2 DefaultMode()
			{
				return parent.GetMode();
			}
		}
		
		private class IndexStream : SubstitutingScope
		{
			public IndexStream(ChangeArgs owner, bool isSubstituting) : base(owner, "(index)", isSubstituting)
			{
			}

			[SpecialName]
			public override bool IsCollapsed()
			{
				return true;
			}
			
			protected override Mode2 DefaultMode()
			{
				return parent.GetMode();
			}

			/// <summary>
			/// Returns true unless the first unit's init owner lives in an IndexStream; the second
			/// unit is not consulted.
			/// </summary>
			protected override bool AreDifferent(DataUnit first, DataUnit second)
			{
				return !(first.GetInitOwner().GetContext() is ArrayQuery.IndexStream);
			}
		}

		private class ProxyStream : TimerNode
		{
			public ProxyStream(ChangeNotice source) : base(source, "(proxy)")
			{
			}
			
			protected override Mode2 DefaultMode()
			{
				return parent.GetMode();
			}
		}

		private class ValueStream : TimerNode
		{
			ArrayQuery query;

			public ValueStream(ChangeArgs owner, ArrayQuery query) : base(owner, "(value)")
			{
				this.query = query;
			}

			protected override Mode2 DefaultMode()
			{
				return parent.GetMode();
			}

			/// <summary>
			/// Stacks a row source for this query on top of the parent's layer.
			/// </summary>
			protected override IExpressionNode DefaultLayer()
			{
				return new ArrayQuery.ValueStream.ValueRowSource(this.query, parent.GetLayer());
			}
			
			private class ValueRowSource : ArrayDimension
			{
				ArrayQuery query;

				IExpressionNode next;

				int depth;

				public ValueRowSource(ArrayQuery query, IExpressionNode next) : base()
				{
					this.query = query;
					this.next = next;
					// Computed once at construction: for example, 2 indices over a next layer of
					// depth 1 gives a depth of 3, and a null next gives a depth of 2.
					this.depth = query.ElementCount() + (next != null ? next.Depth() : 0);
				}

				[SpecialName]
				public override IExpressionNode Next()
				{
					return (this.next);
				}
				
				[SpecialName]
				public override int Depth()
				{
					return (this.depth);
				}
				
				[SpecialName]
				public override int SubRank()
				{
					return (this.query.ElementCount());
				}

				[SpecialName]
				public override DataUnit Current()
				{
					return (this.query.GetResultRoot());
				}

				[SpecialName]
				public override ModelCollection Owner()
				{
					return new ArrayQuery.ElementList(this.query);
				}
				
				/// <summary>
				/// Uses the index's ValueDescriptor aA() cast to IComparisonOperator; RenderIndexed
				/// below renders the inverted comparison instead.
				/// </summary>
				public override CodeExpression Render(SimulationCodeTypes types, int index)
				{
					return ((IComparisonOperator)this.GetOperator(index)).Render(types);
				}
				
				public override CodeExpression RenderIndexed(SimulationCodeTypes types, int index)
				{
					return ((IComparisonOperator)this.GetOperator(index)).RenderInverted(types);
				}
				
				private ICodeGenerator GetOperator(int index)
				{
					return ((ValueBuilder.ValueDescriptor)this.query.GetElement(index).GetValue()).aA();
				}
			}
		}
		
		/// <summary>
		/// Exposes the query's live indices array as a collection. Count, CopyTo and both
		/// enumerators read that array directly, and SyncRoot is the query itself.
		/// </summary>
		private class ElementList : ModelCollection, ITermSequence, IEnumerable, ICollection
		{
			ArrayQuery query;
			
			public ElementList(ArrayQuery query) : base()
			{
				this.query = query;
			}
			
			public object SyncRoot
			{
				get { return this.query; }
			}
			
			public bool IsSynchronized
			{
				get { return false; }
			}
			
			public int Count
			{
				get { return this.query.indices.Length; }
			}
			
			public void CopyTo(Array array, int index)
			{
				this.query.indices.CopyTo(array, index);
			}
			
			public ITermEnumerator GetTermEnumerator()
			{
				return new ArrayQuery.ElementList.ElementEnumerator(this.query.indices.GetEnumerator());
			}
			
			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.query.indices.GetEnumerator();
			}

			/// <summary>
			/// Forwards to the array's enumerator, with the typed Current casting each element to
			/// DataUnit.
			/// </summary>
			private class ElementEnumerator : ITermEnumerator, IEnumerator
			{
				private IEnumerator inner;
				
				public ElementEnumerator(IEnumerator inner) : base()
				{
					this.inner = inner;
				}
				
				public void Reset()
				{
					this.inner.Reset();
				}
				
				public bool MoveNext()
				{
					return this.inner.MoveNext();
				}
				
				[SpecialName]
				public DataUnit Current()
				{
					return ((DataUnit)this.inner.Current);
				}

				object IEnumerator.Current
				{
					get { return this.inner.Current; }
				}
			}
		}
	}
}
