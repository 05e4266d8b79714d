/*
 * Generates CodeDom code that keeps one model unit's value in a field of the generated class and
 * lets other generated code read it. An emitter pairs an expression with a DataUnit. The unit's
 * style picks the field type in GetFieldType and the rendering call in a RenderValue overload. Its
 * context mode decides whether the field exists at all, and its context's layer, when present,
 * routes every write and read through index expressions. EmitMember declares the field named "var"
 * plus the unit id, EmitStatements, EmitStatementsAt, EmitInitialization and the two Add methods
 * write it, and EmitFinalization hands it to the layer's Assign. Readers get a DeferredAccessor
 * from CreateExpression, which at render time returns the field or forwards to the expression,
 * according to the unit's mode and mask.
 */
using System;
using System.CodeDom;
using App.CodeGeneration;
using App.Evaluation;
using App.Expressions;
using App.Streams;
using CacheMetricExpressions;
using CodeDomAdapters;
using Core;
using ModelGraph;
using Model;
using Simulation.Expressions;
using App.Translation;
using CodeGenerator = CodeDomAdapters.CodeGenerator;
using ExpressionBase = CacheMetricExpressions.ExpressionBase;

namespace ComputeNodes
{
	public partial class IExpressionEmitter: ComputeNodeBase
	{
		/// <summary>
		/// The expression this node represents. The simple queries forward to it, and by default
		/// CreateTarget renders from it. It therefore supplies the value written into the field in
		/// every fill path, except the Option2 branch of EmitStatements for an init-owned unit.
		/// </summary>
		protected global::CodeDomAdapters.Expression expression;
		/// <summary>
		/// Source of everything style-dependent. GetId names the field, and GetStyle picks the
		/// type, the rendering and the mask. GetContext().GetMode() decides whether a field is
		/// declared, and GetContext().GetLayer() decides whether access is indexed. Each of these
		/// is read again on every call rather than cached.
		/// </summary>
		private global::ModelGraph.DataUnit dataUnit;
		/// <summary>
		/// Neither argument is checked. A null unit fails only later, at the first member that
		/// calls into dataUnit.
		/// </summary>
		public IExpressionEmitter (DataUnit unit, Expression entry) : base()
		{
		this.dataUnit = unit;
		this.expression = entry;
		}
		
		public IExpressionEmitter (Expression entry) : base()
		{
		// Leaves dataUnit at its default value. Members that read dataUnit, including field
		// declaration, the assignments and DeferredAccessor, rely on the two-argument constructor.
		// Members that read only the expression do not.
		this.dataUnit = default(DataUnit);
		this.expression = entry;
		}
		
				
		/// <summary>
		/// Wraps the derivative with respect to unit in a BindingWrapper tied to that same unit.
		/// Unlike Prepend it makes no category test, so Append never yields a new
		/// IExpressionEmitter.
		/// </summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			return new BindingWrapper (
				unit, 
				this.expression.Derivative (unit));
		} 
		
		public override CodeGenerator Prepend (DataUnit unit)
		{
			// Units whose category is not Status.Value1 get a new IExpressionEmitter over the
			// gradient, so the gradient again has the backing-field members of this class.
			// Status.Value1 units get a BindingWrapper.
			if (unit.GetCategory () != Status.Value1) 
			{
				// The new emitter's dataUnit is the argument unit, not this emitter's unit. Its
				// field is therefore named from that unit's id and typed from that unit's style.
				return new IExpressionEmitter (
					unit, 
					this.expression.Gradient (unit));
			}
			else 
			{
				return new BindingWrapper (
					unit, 
					this.expression.Gradient (unit));
			}
		} 
				
				
		/// <summary>
		/// The members from here down to GetDepthOrNull forward to the expression in one step and
		/// add no check of their own. Null results and exceptions come straight from the
		/// expression's method.
		/// </summary>
		public override DynamicValue CreateHandle ()
		{
			return this.expression.ResultType ();
		}
		
		public override Marker ToDescriptor ()
		{
			return this.expression.Simplify ();
		}
		
		public override Marker ToReference ()
		{
			return this.expression.Normalize ();
		}
		
		public override string Translate (string indent)
		{
			return this.expression.Describe (indent);
		}
		
		public override System.Nullable<double> GetWeightOrNull ()
		{
			return this.expression.AsNullableDouble ();
		}
		
		public override System.Nullable<int> GetDepthOrNull ()
		{
			return this.expression.AsNullableInt32 ();
		}
		
		/// <summary>
		/// True only for a StreamExpression; every other expression reports false.
		/// </summary>
		public override bool ShouldEmit ()
		{
			return this.expression is StreamExpression;
		}
		
		/// <summary>
		/// Picks the expression that supplies the value: the init unit's value when dataUnit is
		/// init-owned, otherwise this emitter's own expression. Only the Option2 branch of
		/// AddTypedAssignment uses it.
		/// </summary>
		private ICodeGenerator ResolveAccessor (SimulationCodeTypes expr)
		{
			if (!this.dataUnit.IsInitOwned ()) 
			{
				return this.expression.CreateExpression (expr);
			}
			else 
			{
				// Reached only when IsInitOwned is true, so GetInitUnit is never called for a unit
				// that is not init-owned.
				return this.dataUnit.GetInitUnit ().GetValue ().CreateExpression (expr);
			}
		}
		
		/// <summary>
		/// Indexed counterpart of the method above, with the same choice between the init unit's
		/// value and this emitter's expression.
		/// </summary>
		private ICodeGenerator ResolveAccessor (SimulationCodeTypes expr, CodeExpression [] args)
		{
			if (!this.dataUnit.IsInitOwned ()) 
			{
				return this.expression.CreateIndexedExpression (expr, args);
			}
			else 
			{
				return this.dataUnit.GetInitUnit ().GetValue ().CreateIndexedExpression (expr, args);
			}
		}
		
		/// <summary>
		/// Virtual source for reads and stores. DeferredAccessor forwards to it, and
		/// AddConditionalAssignment and AddStoreStatement take their values from it. Unlike
		/// ResolveAccessor it does not consult init ownership.
		/// </summary>
		public virtual ICodeGenerator CreateTarget (SimulationCodeTypes expr)
		{
			// Returns the expression's own generator, not a DeferredAccessor. The fill methods
			// rely on this: for an active unit a DeferredAccessor would render from the field
			// itself, so the assignment would read the very field it writes.
			return this.expression.CreateExpression (expr);
		}
		
		public virtual ICodeGenerator CreateIndexedTarget (SimulationCodeTypes expr, CodeExpression [] args)
		{
			// In the fill methods args comes from the layer's block, and in
			// DeferredAccessor.GetSource it is the accessor's stored arguments. Either way the
			// target is addressed with the same indexes as the field element.
			return this.expression.CreateIndexedExpression (expr, args);
		}
		
		/// <summary>
		/// Returns a reader bound to this emitter rather than to the expression. Each read then
		/// decides, when it is rendered, between the backing field and the expression, based on the
		/// unit's mode and mask.
		/// </summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes expr)
		{
			// A new accessor is built on each call. It keeps only this emitter and the arguments,
			// and reads style, mode and layer again at every render. It therefore reflects the
			// unit's state when the code is rendered, not when the accessor was made.
			return new DeferredAccessor (this, expr);
		}
		
		/// <summary>
		/// Indexed form. The arguments take effect only if the unit's context has an indexer.
		/// </summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes expr, CodeExpression [] args)
		{
			// The array is stored by reference, not copied, so later changes to its elements show
			// up in every render through this accessor.
			return new DeferredAccessor (this, expr, args);
		}
		
		/// <summary>
		/// Declares the backing field named "var" plus the unit id. Only active units get a field.
		/// Styles Option7, Option6, Option10 and Option11 never get one, and any style outside the
		/// listed cases throws InvalidOperationException.
		/// </summary>
		public override void EmitMember (CodeTypeMemberCollection source, SimulationCodeTypes expr, CodeGenOptions req)
		{
			// The style is fetched once. The rest of EmitMember tests this single Marker, while
			// GetFieldType fetches the style again on its own.
			Marker debugU = this.dataUnit.GetStyle ();
			
			// Option2 is handled before the exclusion list. A style for which IsOption2 is true
			// never reaches the chain below, even if later tests would also match it.
			if (debugU.IsOption2 ()) 
			{
				// Inactive units get no field. EmitStatements, EmitStatementsAt,
				// EmitInitialization and EmitFinalization all test IsActiveMode in the same way
				// before writing or passing it.
				if (this.IsActiveMode ()) 
				{
					// GetFieldType tests Option4 and Option3 before Option2. For example, a style
					// that passes IsOption4 gets a Boolean field here and is filled later through
					// RenderAlt.
					CodeTypeReference newType = this.GetFieldType (expr, req);
					
					// In an indexed context the indexer wraps the element type. The indexed
					// assignments pass the unwrapped type from GetFieldType to
					// CreateAssignmentBlock instead.
					if (this.dataUnit.GetContext ().GetLayer () != null) 
					{
						newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
					}
					
					CodeMemberField varName = new CodeMemberField ();
					// The name must match GetFieldReference exactly. A unit whose id renders as 42
					// gets the field var42, so two units with the same id would declare the same
					// name.
					varName.Name = "var" + this.dataUnit.GetId ().ToString ();
					varName.Type = newType;
					source.Add (varName);
				}
			}
			else 
				if (!debugU.IsOption7 () &&
					!debugU.IsOption6 () &&
					!debugU.IsOption10 () &&
					!debugU.IsOption11 ()) 
			{
				// Every branch below declares the field in the same way, except Option30, which
				// maps the type first. The chain's effect is that unlisted styles reach the final
				// else and throw.
				if (debugU.IsOption13 () ||
					debugU.IsOption14 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// GetFieldType gives TransactBlockType for Option13 and SinkBlockType for
						// Option14, once its Option4 and Option3 tests fail. Within this class the
						// two styles differ only in this type.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption15 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option15 is declared with GeneratorBlockType, from GetFieldType's
						// Option15 case.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption16 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option16 is declared with StreamOfArrivalType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption17 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option17 is declared with SignalOfArrivalType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption18 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option18 is declared with SimulationOfUnitType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption19 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option19's field type is the F# Unit type.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption12 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option12 also gets the F# Unit type as its field type.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption20 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option20 is declared with LazyQueueType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption21 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option21 is declared with LazyFacilityType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption22 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option22 is declared with LazyStorageType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption23 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option23 is declared with LazyMatchChainType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption24 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option24 is declared with LazyLinkChainType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption25 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option25 is declared with LazyTransactCounterType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption33 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// For Option33 the type is one of six lazy reference types, chosen by the
						// ClrTypeDescriptor qualifier. GetFieldType can throw here, either from
						// that cast or when no qualifier test matches.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption26 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option26 is declared with IntSamplingStatsType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption27 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option27 is declared with DoubleSamplingStatsType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption28 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option28 is declared with IntTimingStatsType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption29 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option29 is declared with DoubleTimingStatsType.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption32 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option32's field is declared with typeof(string).
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption30 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option30 declares expr.MapDeclaringType of the field type. The indexed
						// Option30 branch of AddTypedAssignment passes the same mapped type to
						// CreateAssignmentBlock, and the two must stay in step.
						CodeTypeReference newType = expr.MapDeclaringType (this.GetFieldType (expr, req));
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
					if (debugU.IsOption31 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						// Option31's field uses the F# Unit type, like Option19 and Option12.
						CodeTypeReference newType = this.GetFieldType (expr, req);
						
						if (this.dataUnit.GetContext ().GetLayer () != null) 
						{
							newType = this.dataUnit.GetContext ().GetLayer ().ResolveType (newType);
						}
						
						CodeMemberField varName = new CodeMemberField ();
						varName.Name = "var" + this.dataUnit.GetId ().ToString ();
						varName.Type = newType;
						source.Add (varName);
					}
				}
				else 
				{
					// Reached only by a style outside every listed case, so generation stops here
					// instead of leaving such a unit without a field.
					throw new InvalidOperationException ();
				}
			}
		}
		
		/// <summary>
		/// Assigns a caller-supplied expression to the field as it is, without RenderValue. It
		/// accepts only Option2 styles of unindexed units and throws for an indexed unit or another
		/// style. For an inactive unit it emits nothing, since there is no field. It uses
		/// expr.CreateAssignment, where AddStoreAssignment uses expr.CreateAssignmentValue.
		/// </summary>
		public virtual void AddValueAssignment (CodeStatementCollection target, SimulationCodeTypes expr, CodeExpression statement)
		{
			if (this.dataUnit.GetStyle ().IsOption2 ()) 
			{
				if (this.IsActiveMode ()) 
				{
					// The method builds only the unindexed field reference. A unit whose context
					// has a layer therefore throws below instead of being assigned as a whole.
					if (this.dataUnit.GetContext ().GetLayer () == null) 
					{
						CodeExpression varExpr = this.GetFieldReference (
							expr);
						CodeExpression resultExpr = 
							statement;
						target.Add (
							expr.CreateAssignment (varExpr, resultExpr));
					}
					else 
					{
						throw new InvalidOperationException ();
					}
				}
			}
			else 
			{
				// A style that fails IsOption2 throws, even one such as Option7 that EmitMember
				// passes over without error.
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Emits the assignment that fills the backing field from the expression. Option2 and
		/// Options 26, 27, 28, 29 and 32 use expr.CreateAssignment. The other listed styles use a
		/// plain CodeAssignStatement. Options 7, 6, 10 and 11 emit nothing, inactive units emit
		/// nothing, and unlisted styles throw.
		/// </summary>
		public override void EmitStatements (CodeStatementCollection target, SimulationCodeTypes expr, CodeGenOptions req)
		{
			// The chain of style tests is the same as in EmitMember. Every style that gets a field
			// there gets an assignment here, and the same styles throw.
			Marker debugU = this.dataUnit.GetStyle ();
			
			if (debugU.IsOption2 ()) 
			{
				if (this.IsActiveMode ()) 
				{
					// Without a layer the field is assigned directly. With one, the assignment is
					// built inside the block that the layer's Declare returns.
					if (this.dataUnit.GetContext ().GetLayer () == null) 
					{
						CodeExpression varExpr = this.GetFieldReference (
							expr);
						// Only this Option2 branch goes through ResolveAccessor, so an init-owned
						// unit takes its value from the init unit's expression. The other styles
						// always use this.expression.
						CodeExpression resultExpr = this.RenderValue (
							expr,
							(IRoundOperator) 
							this.ResolveAccessor (
								expr));
						target.Add (
							expr.CreateAssignment (varExpr, resultExpr));
					}
					else 
					{
						// The indexer builds the block from the unindexed field reference and the
						// element type. Its Expressions() are the index expressions, and they
						// address one element on both sides of the assignment.
						StatementBlock correctExpr =
							this.dataUnit.GetContext ().GetLayer ().Declare (
								expr,
								this.GetFieldReference (
									expr),
								this.GetFieldType (
									expr,
									req));
						CodeExpression [] list = correctExpr.Expressions ();
						CodeExpression varExpr = this.GetFieldReference (
							expr,
							list);
						CodeExpression resultExpr = this.RenderValue (
							expr,
							(IRoundOperator) 
							this.ResolveAccessor (
								expr,
								list));
						// The assignment goes into the block's statement collection before the
						// block's statements are added to target, so it sits inside the block the
						// indexer built.
						correctExpr.StatementCollection ().Add (
							expr.CreateAssignment (varExpr, resultExpr));
						target.AddRange (
							correctExpr.Statements ());
					}
				}
			}
			else 
				if (!debugU.IsOption7 () &&
					!debugU.IsOption6 () &&
					!debugU.IsOption10 () &&
					!debugU.IsOption11 ()) 
			{
				if (debugU.IsOption13 () ||
					debugU.IsOption14 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// The cast selects the RenderValue overload for this style. The
							// generator from CreateExpression must implement ISubtractOperator or
							// the cast throws InvalidCastException. The same holds for each cast
							// in the branches below.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ISubtractOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							// Declare gets the field type unmapped here. Only the Option30 branch
							// passes it through MapDeclaringType, matching EmitMember.
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ISubtractOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption15 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option15 values come from IModuloOperator.Render on the expression's
							// generator. DeferredAccessor answers the same member from the field
							// under the Indexed flag.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IModuloOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IModuloOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption16 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option16 renders through CodeStreamBase.GetInitExpression.
							// DeferredAccessor's counterpart tests the Typed flag.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(CodeStreamBase) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(CodeStreamBase) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption17 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option17 renders through ExpressionBase.GetPlainExpression.
							// DeferredAccessor's counterpart tests Ranged.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ExpressionBase) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ExpressionBase) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption18 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option18 renders through IAddOperator.Render. DeferredAccessor's
							// counterpart tests Keyed.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IAddOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IAddOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption19 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option19 renders through IMaxOperator.Render2. DeferredAccessor's
							// counterpart tests Signed.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IMaxOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IMaxOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption12 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option12 renders through ITypeOfOperator.GetTypeOfExpression.
							// DeferredAccessor's counterpart tests Packed.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ITypeOfOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ITypeOfOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption20 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option20 renders through ICeilOperator.Render. DeferredAccessor's
							// counterpart tests Boxed.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ICeilOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ICeilOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption21 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option21 renders through IDivideOperator.Render. DeferredAccessor's
							// counterpart tests Looped.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IDivideOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IDivideOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption22 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option22 renders through ValueWrapper.GetBoxedExpression.
							// DeferredAccessor's counterpart tests Named.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ValueWrapper) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ValueWrapper) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption23 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option23 renders through INegateOperator.Render. DeferredAccessor's
							// counterpart tests Dynamic.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(INegateOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(INegateOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption24 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option24 renders through ILogOperator.Render. DeferredAccessor's
							// counterpart tests Cached.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ILogOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ILogOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption25 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option25 renders through CodeExpressionRef.GetUncheckedExpression.
							// DeferredAccessor's counterpart tests Generic.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(CodeExpressionRef) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(CodeExpressionRef) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption33 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option33 renders through IFloorOperator.Render. DeferredAccessor's
							// counterpart tests Async.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IFloorOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IFloorOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption26 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option26 renders through ISqrtOperator.Render3. DeferredAccessor's
							// counterpart tests Weak and wraps the field in MapExpression.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ISqrtOperator) 
								this.expression.CreateExpression (
									expr));
							// Options 26, 27, 28, 29 and 32 assign through expr.CreateAssignment
							// rather than a plain CodeAssignStatement. This matches
							// DeferredAccessor, which reads these fields through
							// expr.MapExpression.
							target.Add (
								expr.CreateAssignment (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ISqrtOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignment (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption27 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option27 renders through IMultiplyOperator.Render4.
							// DeferredAccessor's counterpart tests Global.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IMultiplyOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								expr.CreateAssignment (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IMultiplyOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignment (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption28 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option28 renders through IRangeNode.GetPointerExpression.
							// DeferredAccessor's counterpart tests Lazy.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IRangeNode) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								expr.CreateAssignment (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IRangeNode) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignment (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption29 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option29 renders through IAbsOperator.Render. DeferredAccessor's
							// counterpart tests Static.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IAbsOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								expr.CreateAssignment (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IAbsOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignment (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption32 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option32 renders through ITupleOperator.GetTupleExpression.
							// DeferredAccessor's counterpart tests Pooled.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ITupleOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								expr.CreateAssignment (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ITupleOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignment (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption30 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option30 renders through INotOperator.Render. DeferredAccessor's
							// counterpart tests Inline.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(INotOperator) 
								this.expression.CreateExpression (
									expr));
							// Options 30 and 31 go back to a plain CodeAssignStatement, since
							// their readers return the raw field.
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							// The element type is mapped with MapDeclaringType here, matching the
							// field that AddBackingField declares for Option30.
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									expr.MapDeclaringType (
										this.GetFieldType (
											expr,
											req)));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(INotOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption31 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option31 renders through IDecimalOperator.GetDecimalExpression.
							// DeferredAccessor's counterpart tests Readonly.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IDecimalOperator) 
								this.expression.CreateExpression (
									expr));
							target.Add (
								new CodeAssignStatement (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().Declare (
									expr,
									this.GetFieldReference (
										expr),
									this.GetFieldType (
										expr,
										req));
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IDecimalOperator) 
								this.expression.CreateIndexedExpression (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								new CodeAssignStatement (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
				{
					// Not reached for any style EmitMember accepts, since the two chains list the
					// same styles. A style added to EmitMember's chain but not to this one would
					// get a field and then throw here.
					throw new InvalidOperationException ();
				}
			}
		}
		
		/// <summary>
		/// Emits an assignment of the expression's current value into the field, through
		/// expr.CreateAssignmentValue. Only Option2 and Options 26, 27, 28, 29 and 32 produce
		/// statements. Options 30 and 31 emit nothing, as do 7, 6, 10, 11, 12, 13 to 25 and 33. Any
		/// style outside these lists throws.
		/// </summary>
		public override void EmitStatementsAt (CodeStatementCollection target, SimulationCodeTypes expr, CodeGenOptions req, int depend)
		{
			// depend matters only for a style that passes IsOption5. The test is repeated in each
			// branch that writes, and the branches that write nothing ignore depend entirely.
			Marker debugU = this.dataUnit.GetStyle ();
			
			if (debugU.IsOption2 ()) 
			{
				// With Option5 set, the assignment is emitted only when depend is 0. Without
				// Option5, depend is ignored. For example, depend = 2 with Option5 emits nothing,
				// while depend = 2 without Option5 emits the assignment.
				if (this.IsActiveMode () && 
					(depend == 0 ||
						!debugU.IsOption5 ())) 
				{
					if (this.dataUnit.GetContext ().GetLayer () == null) 
					{
						CodeExpression varExpr = this.GetFieldReference (
							expr);
						// The value comes from the virtual CreateTarget, not from ResolveAccessor,
						// so init ownership does not change it and an override of CreateTarget
						// does.
						CodeExpression resultExpr = this.RenderValue (
							expr,
							(IRoundOperator) 
							this.CreateTarget (
								expr));
						// This method, EmitInitialization and AddStoreAssignment write the Option2
						// field through CreateAssignmentValue. EmitStatements and
						// AddValueAssignment write it through CreateAssignment. Which form appears
						// depends only on which method is called.
						target.Add (
							expr.CreateAssignmentValue (varExpr, resultExpr));
					}
					else 
					{
						// Unlike AddTypedAssignment, the block comes from CreateIterationBlock and
						// needs no field type.
						StatementBlock correctExpr =
							this.dataUnit.GetContext ().GetLayer ().DefineAll (
								expr);
						// The index expressions come from DefineAll's block, so the field element
						// and the CreateIndexedTarget value share them.
						CodeExpression [] list = correctExpr.Expressions ();
						CodeExpression varExpr = this.GetFieldReference (
							expr,
							list);
						CodeExpression resultExpr = this.RenderValue (
							expr,
							(IRoundOperator) 
							this.CreateIndexedTarget (
								expr,
								list));
						correctExpr.StatementCollection ().Add (
							expr.CreateAssignmentValue (varExpr, resultExpr));
						target.AddRange (
							correctExpr.Statements ());
					}
				}
			}
			else 
				if (!debugU.IsOption7 () &&
					!debugU.IsOption6 () &&
					!debugU.IsOption10 () &&
					!debugU.IsOption11 () &&
					!debugU.IsOption13 () &&
					!debugU.IsOption14 () &&
					!debugU.IsOption15 () &&
					!debugU.IsOption16 () &&
					!debugU.IsOption17 () &&
					!debugU.IsOption18 () &&
					!debugU.IsOption19 () &&
					!debugU.IsOption20 () &&
					!debugU.IsOption21 () &&
					!debugU.IsOption22 () &&
					!debugU.IsOption23 () &&
					!debugU.IsOption24 () &&
					!debugU.IsOption25 () &&
					!debugU.IsOption33 () &&
					!debugU.IsOption12 ()) 
			{
				// The test above lets through only Options 26 to 29, 32, 30, 31 and styles in no
				// list. Options 30 and 31 fall to the last else-if and pass without throwing.
				if (debugU.IsOption26 ()) 
				{
					// Options 26 to 29 and 32 repeat the Option2 depend test. For example, depend
					// 1 with IsOption5 true skips the write for any of them.
					if (this.IsActiveMode () && 
						(depend == 0 ||
							!debugU.IsOption5 ())) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option26's value comes from ISqrtOperator.Render3 on CreateTarget's
							// generator. The cast throws InvalidCastException if that generator
							// lacks the interface.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ISqrtOperator) 
								this.CreateTarget (
									expr));
							target.Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().DefineAll (
									expr);
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ISqrtOperator) 
								this.CreateIndexedTarget (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption27 ()) 
				{
					if (this.IsActiveMode () && 
						(depend == 0 ||
							!debugU.IsOption5 ())) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option27 renders through IMultiplyOperator.Render4 on CreateTarget's
							// generator.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IMultiplyOperator) 
								this.CreateTarget (
									expr));
							target.Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().DefineAll (
									expr);
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IMultiplyOperator) 
								this.CreateIndexedTarget (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption28 ()) 
				{
					if (this.IsActiveMode () && 
						(depend == 0 ||
							!debugU.IsOption5 ())) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option28 renders through IRangeNode.GetPointerExpression on
							// CreateTarget's generator.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IRangeNode) 
								this.CreateTarget (
									expr));
							target.Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().DefineAll (
									expr);
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IRangeNode) 
								this.CreateIndexedTarget (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption29 ()) 
				{
					if (this.IsActiveMode () && 
						(depend == 0 ||
							!debugU.IsOption5 ())) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option29 renders through IAbsOperator.Render on CreateTarget's
							// generator.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IAbsOperator) 
								this.CreateTarget (
									expr));
							target.Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().DefineAll (
									expr);
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IAbsOperator) 
								this.CreateIndexedTarget (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption32 ()) 
				{
					if (this.IsActiveMode () && 
						(depend == 0 ||
							!debugU.IsOption5 ())) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option32 renders through ITupleOperator.GetTupleExpression on
							// CreateTarget's generator.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ITupleOperator) 
								this.CreateTarget (
									expr));
							target.Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().DefineAll (
									expr);
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ITupleOperator) 
								this.CreateIndexedTarget (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (!debugU.IsOption30 () &&
						!debugU.IsOption31 ()) 
				{
					// Reached only by a style that appears in no list. Options 30 and 31 stop at
					// the test just above and emit nothing.
					throw new InvalidOperationException ();
				}
			}
		}
		
		/// <summary>
		/// Same rules as AddValueAssignment: Option2 only, unindexed only, and nothing for an
		/// inactive unit. The statement is stored through expr.CreateAssignmentValue.
		/// </summary>
		public virtual void AddStoreAssignment (CodeStatementCollection target, SimulationCodeTypes expr, CodeExpression statement)
		{
			if (this.dataUnit.GetStyle ().IsOption2 ()) 
			{
				if (this.IsActiveMode ()) 
				{
					if (this.dataUnit.GetContext ().GetLayer () == null) 
					{
						CodeExpression varExpr = this.GetFieldReference (
							expr);
						CodeExpression resultExpr = statement;
						// The caller's expression is stored as given. No RenderValue conversion to
						// the Boolean, Int32 or Double field type is applied.
						target.Add (
							expr.CreateAssignmentValue (varExpr, resultExpr));
					}
					else 
					{
						throw new InvalidOperationException ();
					}
				}
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Covers the same cases as AddConditionalAssignment, without the depend test. Option2 and
		/// Options 26 to 29 and 32 emit an expr.CreateAssignmentValue store. Options 30 and 31 emit
		/// nothing, and unlisted styles throw.
		/// </summary>
		public override void EmitInitialization (CodeStatementCollection target, SimulationCodeTypes expr, CodeGenOptions req)
		{
			// The branches and values match EmitStatementsAt exactly, without the depend test.
			// With depend 0 both methods therefore produce the same statements for a given unit.
			Marker debugU = this.dataUnit.GetStyle ();
			
			if (debugU.IsOption2 ()) 
			{
				if (this.IsActiveMode ()) 
				{
					if (this.dataUnit.GetContext ().GetLayer () == null) 
					{
						CodeExpression varExpr = this.GetFieldReference (
							expr);
						CodeExpression resultExpr = this.RenderValue (
							expr,
							(IRoundOperator) 
							this.CreateTarget (
								expr));
						target.Add (
							expr.CreateAssignmentValue (varExpr, resultExpr));
					}
					else 
					{
						StatementBlock correctExpr =
							this.dataUnit.GetContext ().GetLayer ().DefineAll (
								expr);
						CodeExpression [] list = correctExpr.Expressions ();
						CodeExpression varExpr = this.GetFieldReference (
							expr,
							list);
						CodeExpression resultExpr = this.RenderValue (
							expr,
							(IRoundOperator) 
							this.CreateIndexedTarget (
								expr,
								list));
						correctExpr.StatementCollection ().Add (
							expr.CreateAssignmentValue (varExpr, resultExpr));
						target.AddRange (
							correctExpr.Statements ());
					}
				}
			}
			else 
				if (!debugU.IsOption7 () &&
					!debugU.IsOption6 () &&
					!debugU.IsOption10 () &&
					!debugU.IsOption11 () &&
					!debugU.IsOption13 () &&
					!debugU.IsOption14 () &&
					!debugU.IsOption15 () &&
					!debugU.IsOption16 () &&
					!debugU.IsOption17 () &&
					!debugU.IsOption18 () &&
					!debugU.IsOption19 () &&
					!debugU.IsOption20 () &&
					!debugU.IsOption21 () &&
					!debugU.IsOption22 () &&
					!debugU.IsOption23 () &&
					!debugU.IsOption24 () &&
					!debugU.IsOption25 () &&
					!debugU.IsOption33 () &&
					!debugU.IsOption12 ()) 
			{
				if (debugU.IsOption26 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							// Option26 again goes through Render3 on CreateTarget's generator, so
							// an override of CreateTarget changes this initial value too.
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ISqrtOperator) 
								this.CreateTarget (
									expr));
							target.Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().DefineAll (
									expr);
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ISqrtOperator) 
								this.CreateIndexedTarget (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption27 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IMultiplyOperator) 
								this.CreateTarget (
									expr));
							target.Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().DefineAll (
									expr);
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IMultiplyOperator) 
								this.CreateIndexedTarget (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption28 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IRangeNode) 
								this.CreateTarget (
									expr));
							target.Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().DefineAll (
									expr);
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IRangeNode) 
								this.CreateIndexedTarget (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption29 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IAbsOperator) 
								this.CreateTarget (
									expr));
							target.Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().DefineAll (
									expr);
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(IAbsOperator) 
								this.CreateIndexedTarget (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (debugU.IsOption32 ()) 
				{
					if (this.IsActiveMode ()) 
					{
						if (this.dataUnit.GetContext ().GetLayer () == null) 
						{
							CodeExpression varExpr = this.GetFieldReference (
								expr);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ITupleOperator) 
								this.CreateTarget (
									expr));
							target.Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
						}
						else 
						{
							StatementBlock correctExpr =
								this.dataUnit.GetContext ().GetLayer ().DefineAll (
									expr);
							CodeExpression [] list = correctExpr.Expressions ();
							CodeExpression varExpr = this.GetFieldReference (
								expr,
								list);
							CodeExpression resultExpr = this.RenderValue (
								expr,
								(ITupleOperator) 
								this.CreateIndexedTarget (
									expr,
									list));
							correctExpr.StatementCollection ().Add (
								expr.CreateAssignmentValue (varExpr, resultExpr));
							target.AddRange (
								correctExpr.Statements ());
						}
					}
				}
				else 
					if (!debugU.IsOption30 () &&
						!debugU.IsOption31 ()) 
				{
					throw new InvalidOperationException ();
				}
			}
		}
		
		/// <summary>
		/// For an active indexed unit, appends the statements that the indexer's CreateFinalization
		/// builds for the field. Unindexed or inactive units add nothing. The style list matches
		/// AddBackingField, so every style that can declare a field passes here, and unlisted
		/// styles throw.
		/// </summary>
		public override void EmitFinalization (CodeStatementCollection target, SimulationCodeTypes expr, CodeGenOptions req)
		{
			// The style chain is the same as in EmitMember and EmitStatements, but every accepted
			// style does the same thing. The branches differ only in which style they admit.
			Marker debugU = this.dataUnit.GetStyle ();
			
			if (debugU.IsOption2 ()) 
			{
				// Both conditions are needed: an inactive unit has no field to pass, and an
				// unindexed unit has no layer to call Assign on. For example, an active unit
				// without a layer adds nothing.
				if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
				{
					// Assign receives the plain field reference, not an element reference, and
					// returns the statements added to target.
					target.AddRange (
						this.dataUnit.GetContext ().GetLayer ().Assign (
							expr,
							this.GetFieldReference (
								expr)));
				}
			}
			else 
				if (!debugU.IsOption7 () &&
					!debugU.IsOption6 () &&
					!debugU.IsOption10 () &&
					!debugU.IsOption11 ()) 
			{
				if (debugU.IsOption13 () ||
					debugU.IsOption14 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption15 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption16 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption17 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption18 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption19 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption20 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption21 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption22 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption23 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption24 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption25 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption33 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption12 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption26 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption27 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption28 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption29 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption32 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption30 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
					if (debugU.IsOption31 ()) 
				{
					if (this.IsActiveMode () && this.dataUnit.GetContext ().GetLayer () != null) 
					{
						target.AddRange (
							this.dataUnit.GetContext ().GetLayer ().Assign (
								expr,
								this.GetFieldReference (
									expr)));
					}
				}
				else 
				{
					// A style unknown to every chain throws here too, so finalization fails for
					// the same styles that EmitMember rejects.
					throw new InvalidOperationException ();
				}
			}
		}
		
		
		
		/// <summary>
		/// Delegates to the expression, so the unit and its id do not appear in the text.
		/// </summary>
		public override string ToString ()
		{
			return this.expression.ToString ();
		}
		
		/// <summary>
		/// Returns the stored expression reference itself, not a copy.
		/// </summary>
		public override Expression GetStatements ()
		{
			return this.expression;
		}
		
		/// <summary>
		/// Always addresses this.var plus the unit id, the same name that AddBackingField declares.
		/// </summary>
		private CodeExpression GetFieldReference (SimulationCodeTypes expr)
		{
			// Builds this.varN, with N from GetId().ToString(). For id 5 the result is this.var5.
			return new CodeFieldReferenceExpression (
				new CodeThisReferenceExpression (),
				"var" + this.dataUnit.GetId ().ToString ());
		}
		
		/// <summary>
		/// Requires the unit's context to have an indexer. The indexer turns the field reference
		/// and the index expressions into a reference to one element.
		/// </summary>
		private CodeExpression GetFieldReference (SimulationCodeTypes expr, CodeExpression [] args)
		{
			CodeExpression thisExpr = new CodeFieldReferenceExpression (
				new CodeThisReferenceExpression (),
				"var" + this.dataUnit.GetId ().ToString ());
			// RenderWithArgs gets args and the plain field reference and returns the element
			// reference. The layer is not null-checked here, so an unindexed unit raises
			// NullReferenceException at this call.
			return this.dataUnit.GetContext ().GetLayer ().RenderWithArgs (expr, args, thisExpr);
		}
		
		/// <summary>
		/// Chooses the accessor that matches the field type from GetFieldType: Option4 selects
		/// RenderAlt, Option3 selects RenderNegated, and otherwise Option2 selects Render5. Any
		/// other style throws, so this overload serves only the Option2 branches.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, IRoundOperator type)
		{
			// The caller's cast chooses this overload at compile time, and the style is then
			// checked again at run time. For example, a style that passes both IsOption4 and
			// IsOption2 is rendered with RenderAlt, matching its Boolean field.
			Marker debugU = this.dataUnit.GetStyle ();
			
			if (debugU.IsOption4 ()) 
			{
				return type.RenderAlt (expr);
			}
			else 
				if (debugU.IsOption3 ()) 
			{
				return type.RenderNegated (expr);
			}
			else 
				if (debugU.IsOption2 ()) 
			{
				return type.Render5 (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Option13 and Option14 share this overload. Each overload below accepts exactly one style
		/// and throws for the rest, which repeats the style test already made by the caller.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, ISubtractOperator type)
		{
			// Option13 and Option14 both call the same Render, so one rendering call fills both
			// field types.
			Marker debugU = this.dataUnit.GetStyle ();
			
			if (debugU.IsOption13 () ||
				debugU.IsOption14 ()) 
			{
				return type.Render (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the GeneratorBlockType field's value through IModuloOperator.Render.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, IModuloOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption15 ()) 
			{
				return type.Render (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the StreamOfArrivalType field's value through GetInitExpression.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, CodeStreamBase type)
		{
			if (this.dataUnit.GetStyle ().IsOption16 ()) 
			{
				return type.GetInitExpression (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the SignalOfArrivalType field's value through GetPlainExpression.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, ExpressionBase type)
		{
			if (this.dataUnit.GetStyle ().IsOption17 ()) 
			{
				return type.GetPlainExpression (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the SimulationOfUnitType field's value through IAddOperator.Render.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, IAddOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption18 ()) 
			{
				return type.Render (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders Option19's Unit-typed field through Render2.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, IMaxOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption19 ()) 
			{
				return type.Render2 (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders Option12's Unit-typed field through GetTypeOfExpression.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, ITypeOfOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption12 ()) 
			{
				return type.GetTypeOfExpression (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the LazyQueueType field's value through ICeilOperator.Render.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, ICeilOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption20 ()) 
			{
				return type.Render (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the LazyFacilityType field's value through IDivideOperator.Render.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, IDivideOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption21 ()) 
			{
				return type.Render (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the LazyStorageType field's value through GetBoxedExpression.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, ValueWrapper type)
		{
			if (this.dataUnit.GetStyle ().IsOption22 ()) 
			{
				return type.GetBoxedExpression (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the LazyMatchChainType field's value through INegateOperator.Render.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, INegateOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption23 ()) 
			{
				return type.Render (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the LazyLinkChainType field's value through ILogOperator.Render.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, ILogOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption24 ()) 
			{
				return type.Render (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the LazyTransactCounterType field's value through GetUncheckedExpression.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, CodeExpressionRef type)
		{
			if (this.dataUnit.GetStyle ().IsOption25 ()) 
			{
				return type.GetUncheckedExpression (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders Option33's lazy reference field through IFloorOperator.Render, whatever
		/// qualifier chose its type.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, IFloorOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption33 ()) 
			{
				return type.Render (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the IntSamplingStatsType field's value through Render3.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, ISqrtOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption26 ()) 
			{
				return type.Render3 (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the DoubleSamplingStatsType field's value through Render4.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, IMultiplyOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption27 ()) 
			{
				return type.Render4 (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the IntTimingStatsType field's value through GetPointerExpression.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, IRangeNode type)
		{
			if (this.dataUnit.GetStyle ().IsOption28 ()) 
			{
				return type.GetPointerExpression (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the DoubleTimingStatsType field's value through IAbsOperator.Render.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, IAbsOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption29 ()) 
			{
				return type.Render (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders the string field's value through GetTupleExpression.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, ITupleOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption32 ()) 
			{
				return type.GetTupleExpression (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders Option30's module-typed field through INotOperator.Render.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, INotOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption30 ()) 
			{
				return type.Render (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Renders Option31's Unit-typed field through GetDecimalExpression.
		/// </summary>
		private CodeExpression RenderValue (SimulationCodeTypes expr, IDecimalOperator type)
		{
			if (this.dataUnit.GetStyle ().IsOption31 ()) 
			{
				return type.GetDecimalExpression (expr);
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Maps the style to the declared field type. Option4 and Option3 are tested before Option2
		/// here and also in RenderValue(IRoundOperator). That method pairs a Boolean field with
		/// RenderAlt, an Int32 field with RenderNegated and a Double field with Render5. Reordering
		/// the tests in only one of the two places would render a value of one type for a field of
		/// another.
		/// </summary>
		private CodeTypeReference GetFieldType (SimulationCodeTypes expr, CodeGenOptions req)
		{
			// The style is fetched here rather than passed in. EmitMember and the indexed branches
			// of EmitStatements both call this, so the two see the unit as it is at each call.
			Marker debugU = this.dataUnit.GetStyle ();
			
			if (debugU.IsOption4 ()) 
			{
				return expr.BooleanType ();
			}
			else 
				if (debugU.IsOption3 ()) 
			{
				return expr.Int32Type ();
			}
			else 
				if (debugU.IsOption2 ()) 
			{
				return expr.DoubleType ();
			}
			else 
				if (debugU.IsOption13 ()) 
			{
				// The block and lazy types come from SimulationCodeTypes, so the concrete type
				// references depend on the expr passed in.
				return expr.TransactBlockType ();
			}
			else 
				if (debugU.IsOption14 ()) 
			{
				return expr.SinkBlockType ();
			}
			else 
				if (debugU.IsOption15 ()) 
			{
				return expr.GeneratorBlockType ();
			}
			else 
				if (debugU.IsOption16 ()) 
			{
				return expr.StreamOfArrivalType ();
			}
			else 
				if (debugU.IsOption17 ()) 
			{
				return expr.SignalOfArrivalType ();
			}
			else 
				if (debugU.IsOption18 ()) 
			{
				return expr.SimulationOfUnitType ();
			}
			else 
				if (debugU.IsOption19 ()) 
			{
				// Options 19, 12 and 31 all declare a field of FSharp.Core's Unit type. They
				// differ only in the reader: Render2, GetTypeOfExpression or GetDecimalExpression.
				return new CodeTypeReference (
					typeof (Microsoft.FSharp.Core.Unit));
			}
			else 
				if (debugU.IsOption20 ()) 
			{
				return expr.LazyQueueType ();
			}
			else 
				if (debugU.IsOption21 ()) 
			{
				return expr.LazyFacilityType ();
			}
			else 
				if (debugU.IsOption22 ()) 
			{
				return expr.LazyStorageType ();
			}
			else 
				if (debugU.IsOption23 ()) 
			{
				return expr.LazyMatchChainType ();
			}
			else 
				if (debugU.IsOption24 ()) 
			{
				return expr.LazyLinkChainType ();
			}
			else 
				if (debugU.IsOption25 ()) 
			{
				return expr.LazyTransactCounterType ();
			}
			else 
				if (debugU.IsOption33 ()) 
			{
				// Option33 requires Options() to be a ClrTypeDescriptor; any other TypeMask makes
				// the cast throw InvalidCastException. The qualifier tests run in a fixed order
				// and the first match wins, so a qualifier that is both sized and optional gets
				// LazyIntRefType. A qualifier matching none of the six throws.
				TypeMask lr = ((ClrTypeDescriptor) debugU.Options ()).GetQualifier ();
				
				// Example: a qualifier for which only IsWeak holds fails IsSized and IsOptional
				// and gets LazyIntSamplingStatsRefType. The six tests share their names with mask
				// flags in DeferredAccessor. Each lazy type pairs with the type those readers
				// serve: Sized with Int32, Optional with Double, Weak with IntSamplingStats,
				// Global with DoubleSamplingStats, Lazy with IntTimingStats, Static with
				// DoubleTimingStats.
				if (TypeMask.IsSized (lr)) 
				{
					return expr.LazyIntRefType ();
				}
				else 
					if (TypeMask.IsOptional (lr)) 
				{
					return expr.LazyDoubleRefType ();
				}
				else 
					if (TypeMask.IsWeak (lr)) 
				{
					return expr.LazyIntSamplingStatsRefType ();
				}
				else 
					if (TypeMask.IsGlobal (lr)) 
				{
					return expr.LazyDoubleSamplingStatsRefType ();
				}
				else 
					if (TypeMask.IsLazy (lr)) 
				{
					return expr.LazyIntTimingStatsRefType ();
				}
				else 
					if (TypeMask.IsStatic (lr)) 
				{
					return expr.LazyDoubleTimingStatsRefType ();
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			else 
				if (debugU.IsOption26 ()) 
			{
				return expr.IntSamplingStatsType ();
			}
			else 
				if (debugU.IsOption27 ()) 
			{
				return expr.DoubleSamplingStatsType ();
			}
			else 
				if (debugU.IsOption28 ()) 
			{
				return expr.IntTimingStatsType ();
			}
			else 
				if (debugU.IsOption29 ()) 
			{
				return expr.DoubleTimingStatsType ();
			}
			else 
				if (debugU.IsOption32 ()) 
			{
				// Option32 declares a string field, read back through GetTupleExpression via
				// expr.MapExpression.
				return new CodeTypeReference (
					typeof (string));
			}
			else 
				if (debugU.IsOption12 ()) 
			{
				return new CodeTypeReference (
					typeof (Microsoft.FSharp.Core.Unit));
			}
			else 
				if (debugU.IsOption30 ()) 
			{
				// Option30 requires Options() to be a ModuleInstance. The type name is the
				// qualifier's ToPositive().ToNegative() text joined directly, with no separator,
				// to the process name for req. The declared type therefore depends on the
				// generation options as well as on the unit.
				if (!((ModuleInstance) debugU.Options ()).GetQualifier ().Owner ().IsFunction) 
				{
					// Example: an owner named Pump and a process name Step give the type name
					// PumpStep.
					return new CodeTypeReference (
						((ModuleInstance) debugU.Options ()).GetQualifier ().Owner ().Name +
						SimulationIteratorGenerator.GetProcessName (req));
				}
				else 
				{
					return new CodeTypeReference (
						((ModuleInstance) debugU.Options ()).GetQualifier ().Owner ().Name +
						SimulationIteratorGenerator.GetProcessName (req));
				}
			}
			else 
				if (debugU.IsOption31 ()) 
			{
				return new CodeTypeReference (
					typeof (Microsoft.FSharp.Core.Unit));
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Throws for an indexed unit, so an indexed variable cannot be read through the
		/// argument-free accessor.
		/// </summary>
		private TypeMask GetDirectMask ()
		{
			TypeMask debugLocalType = this.dataUnit.GetStyle ().Options ();
			
			if (this.dataUnit.GetContext ().GetLayer () == null) 
			{
				return debugLocalType;
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// Throws for an unindexed unit, so index arguments are only honoured where an indexer
		/// exists.
		/// </summary>
		private TypeMask GetIndexedMask ()
		{
			TypeMask debugLocalType = this.dataUnit.GetStyle ().Options ();
			
			if (this.dataUnit.GetContext ().GetLayer () != null) 
			{
				return debugLocalType;
			}
			else 
			{
				throw new InvalidOperationException ();
			}
		}
		
		/// <summary>
		/// A unit is active only when its context mode is Mode2.Value1. Only active units get a
		/// backing field, and DeferredAccessor uses this test to choose between reading the field
		/// and forwarding to the source.
		/// </summary>
		private bool IsActiveMode ()
		{
			// Only Mode2.Value1 counts as active. Any other mode value counts as inactive.
			return this.dataUnit.GetContext ().GetMode () == Mode2.Value1;
		}
		
		protected partial class DeferredAccessor : 
			IRoundOperator, 
			ICodeGenerator, 
			IIndexOperator, 
			IKeyAccessor, 
			ItemBindingBase, 
			IComparisonOperator, 
			IIndexBinder, 
			IEventAccessor, 
			ISubtractOperator, 
			IModuloOperator, 
			CodeStreamBase, 
			ExpressionBase, 
			IAddOperator, 
			IMaxOperator, 
			ITypeOfOperator, 
			ICeilOperator, 
			IDivideOperator, 
			ValueWrapper, 
			ISqrtOperator, 
			IMultiplyOperator, 
			ITupleOperator, 
			IRangeNode, 
			IAbsOperator, 
			INegateOperator, 
			IFloorOperator, 
			INotOperator, 
			IDecimalOperator, 
			IMinOperator, 
			IPowerOperator, 
			ILogOperator, 
			CodeExpressionRef,
			global::App.CodeGeneration.IFlowGenerator
		{
			/// <summary>
			/// Index expressions for an indexed read, or null for the plain accessor. A non-null
			/// array is ignored while the unit has no layer.
			/// </summary>
			private System.CodeDom.CodeExpression[] arguments;
			/// <summary>
			/// The emitter whose unit, field name and targets this accessor uses. Every render
			/// reaches the unit through it.
			/// </summary>
			private global::ComputeNodes.IExpressionEmitter outer;
			/// <summary>
			/// DeferredAccessor implements every accessor interface that the casts in the
			/// assignment code may request. Each member tests a flag of the unit's mask and then
			/// either reads the backing field through GetVariable or forwards to the generator from
			/// CreateTarget. A flag that does not match throws InvalidOperationException.
			/// </summary>
			public DeferredAccessor (IExpressionEmitter outer, SimulationCodeTypes expr) :
				this (outer, expr, null)
			{}
			
			/// <summary>
			/// args stays null for the argument-free accessor, and HasArguments treats null as
			/// unindexed.
			/// </summary>
			public DeferredAccessor (IExpressionEmitter outer, SimulationCodeTypes expr, CodeExpression [] args) : base ()
			{
			this.outer = outer;
			this.arguments = args;
			}
			
			/// <summary>
			/// Arguments count only when the unit's context also has an indexer. Arguments passed
			/// for a unit without an indexer are ignored, and the plain field or target is used. A
			/// null argument array for a unit that has an indexer sends GetMask to GetDirectMask,
			/// which throws.
			/// </summary>
			private bool HasArguments ()	
			{
				// Example: non-null args with no layer gives false. GetMask then takes
				// GetDirectMask and succeeds, and GetVariable returns the plain field.
				return this.arguments != null &&
					this.outer.dataUnit.GetContext ().GetLayer () != null;
			}
			
			
			/// <summary>
			/// Uses the emitter's test on every call, so an accessor created while the unit was
			/// inactive reads the field once the mode becomes Mode2.Value1.
			/// </summary>
			private bool IsActive ()
			{
				return this.outer.IsActiveMode ();
			}
			
			/// <summary>
			/// GetDirectMask and GetIndexedMask both return the style's Options(). They differ only
			/// in which indexer state they demand, so this call also checks that the accessor was
			/// built with arguments exactly when the unit is indexed.
			/// </summary>
			private TypeMask GetMask ()
			{
				if (!this.HasArguments ()) 
				{
					return this.outer.GetDirectMask ();
				}
				else 
				{
					return this.outer.GetIndexedMask ();
				}
			}
			
			
			/// <summary>
			/// Goes through the outer emitter's virtual targets, so an override of CreateTarget or
			/// CreateIndexedTarget also changes where this accessor forwards.
			/// </summary>
			private ICodeGenerator GetSource (SimulationCodeTypes expr)
			{
				if (!this.HasArguments ()) 
				{
					return this.outer.CreateTarget (expr);
				}
				else 
				{
					return this.outer.CreateIndexedTarget (expr, this.arguments);
				}
			}
			
			/// <summary>
			/// Reads the backing field, or with arguments the element at those indexes.
			/// </summary>
			private CodeExpression GetVariable (SimulationCodeTypes expr)
			{
				if (!this.HasArguments ()) 
				{
					return this.outer.GetFieldReference (expr);
				}
				else 
				{
					return this.outer.GetFieldReference (expr, this.arguments);
				}
			}
			
			/// <summary>
			/// The flows of a conveyor are read from the conveyor the unit holds.
			/// </summary>
			ICodeGenerator global::App.CodeGeneration.IFlowGenerator.CreateOutflow (SimulationCodeTypes expr)
			{
				// No mask or mode test is made. Each flow member forwards to the source cast to
				// IFlowGenerator, so a source without that interface throws InvalidCastException.
				return ((global::App.CodeGeneration.IFlowGenerator) this.GetSource (expr)).CreateOutflow (expr);
			}

			ICodeGenerator global::App.CodeGeneration.IFlowGenerator.CreateOverflow (SimulationCodeTypes expr)
			{
				return ((global::App.CodeGeneration.IFlowGenerator) this.GetSource (expr)).CreateOverflow (expr);
			}

			ICodeGenerator global::App.CodeGeneration.IFlowGenerator.CreateLeakFlow (SimulationCodeTypes expr)
			{
				return ((global::App.CodeGeneration.IFlowGenerator) this.GetSource (expr)).CreateLeakFlow (expr);
			}

			ICodeGenerator global::App.CodeGeneration.IFlowGenerator.CreateMaxInflow (SimulationCodeTypes expr)
			{
				return ((global::App.CodeGeneration.IFlowGenerator) this.GetSource (expr)).CreateMaxInflow (expr);
			}

			/// <summary>
			/// Returns the field reference with no flag or mode test.
			/// </summary>
			CodeExpression IPowerOperator.Render (SimulationCodeTypes expr)
			{
				return this.GetVariable (expr);
			}
			
			/// <summary>
			/// Render5, RenderNegated and RenderAlt read the value as Double, Int32 and Boolean.
			/// For an active unit the mask flag picks the one accessor that reads the backing field
			/// directly: Pinned gives RenderAlt, Sized gives RenderNegated, Optional gives Render5.
			/// The other two convert from that one in a single hop. All three test Pinned, then
			/// Sized, then Optional, so a mask carrying several of these flags is handled by the
			/// first one. Keep that order the same in all three. If it differs, a mask with two of
			/// the flags can make two accessors call each other without end.
			/// </summary>
			public virtual CodeExpression Render5 (SimulationCodeTypes expr)
			{
				// GetMask runs first, so a mismatch between arguments and layer throws before mode
				// or flags are looked at.
				TypeMask debugLocalType = this.GetMask ();
				
				if (this.IsActive ()) 
				{
					if (debugLocalType.HasPinned ()) 
					{
						return ConvertHelper.ToDouble (
							this.RenderAlt (
								expr));
					}
					else 
						if (debugLocalType.HasSized ()) 
					{
						return ConvertHelper.ToDouble (
							this.RenderNegated (
								expr));
					}
					else 
						if (debugLocalType.HasOptional ()) 
					{
						// Only in this branch does Render5 touch the field. MapExpression wraps it
						// the same way as in RenderNegated and RenderAlt.
						return expr.MapExpression (
							this.GetVariable (
								expr));
					}
					else 
					{
						throw new InvalidOperationException ();
					}
				}
				else 
					if (debugLocalType.HasOptional ()) 
				{
					// With no backing field the read goes to the source generator, and that
					// generator must implement IRoundOperator or the cast throws
					// InvalidCastException. Only an Optional mask is accepted on this path. An
					// inactive unit whose mask is Pinned or Sized throws
					// InvalidOperationException, even though the same unit can be read when
					// active.
					return ((IRoundOperator) this.GetSource (
						expr)).Render5 (
							expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Int32 reader. It reads the field directly only for a Sized mask, and otherwise
			/// converts from RenderAlt or Render5.
			/// </summary>
			public virtual CodeExpression RenderNegated (SimulationCodeTypes expr)
			{
				TypeMask debugLocalType = this.GetMask ();
				
				if (this.IsActive ()) 
				{
					if (debugLocalType.HasPinned ()) 
					{
						return ConvertHelper.ToInt32 (
							this.RenderAlt (
								expr));
					}
					else 
						if (debugLocalType.HasSized ()) 
					{
						// With Sized alone the Int32 field is read directly. If Pinned is also
						// set, the Pinned test above wins and the value comes through RenderAlt
						// instead.
						return expr.MapExpression (
							this.GetVariable (
								expr));
					}
					else 
						if (debugLocalType.HasOptional ()) 
					{
						return ConvertHelper.ToInt32 (
							this.Render5 (
								expr));
					}
					else 
					{
						throw new InvalidOperationException ();
					}
				}
				else 
					if (debugLocalType.HasOptional ()) 
				{
					// Inactive reads forward to the source's own RenderNegated, so the conversion
					// to Int32 is left to that generator.
					return ((IRoundOperator) this.GetSource (
						expr)).RenderNegated (
							expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Boolean reader. It reads the field directly only for a Pinned mask, and otherwise
			/// converts from RenderNegated or Render5.
			/// </summary>
			public virtual CodeExpression RenderAlt (SimulationCodeTypes expr)
			{
				TypeMask debugLocalType = this.GetMask ();
				
				if (this.IsActive ()) 
				{
					if (debugLocalType.HasPinned ()) 
					{
						// Pinned is tested first in all three readers, so RenderAlt ends here for
						// any Pinned mask without calling another reader.
						return expr.MapExpression (
							this.GetVariable (
								expr));
					}
					else 
						if (debugLocalType.HasSized ()) 
					{
						return ConvertHelper.ToBoolean (
							this.RenderNegated (
								expr));
					}
					else 
						if (debugLocalType.HasOptional ()) 
					{
						return ConvertHelper.ToBoolean (
							this.Render5 (
								expr));
					}
					else 
					{
						throw new InvalidOperationException ();
					}
				}
				else 
					if (debugLocalType.HasOptional ()) 
				{
					return ((IRoundOperator) this.GetSource (
						expr)).RenderAlt (
							expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// The members that test Rooted, Sealed, Shared, Bounded or Frozen always forward to
			/// the source generator and never read the backing field, whatever the mode. The
			/// Conveyer members below behave the same way.
			/// </summary>
			public virtual CodeExpression GetCountExpression (SimulationCodeTypes expr)
			{
				// The source must implement ItemBindingBase, or the cast throws
				// InvalidCastException before GetCountExpression runs on it.
				if (this.GetMask ().HasRooted ()) 
				{
					return (
						(ItemBindingBase) this.GetSource (
							expr)).GetCountExpression (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			public virtual CodeExpression GetOptionalExpression (SimulationCodeTypes expr, bool badBorder)
			{
				if (this.GetMask ().HasRooted ()) 
				{
					return (
						(ItemBindingBase) this.GetSource (
							expr)).GetOptionalExpression (
								expr, badBorder);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Sealed gates all four IComparisonOperator members. Each passes its badBorder
			/// argument, where it has one, to the source unchanged.
			/// </summary>
			CodeExpression IComparisonOperator.Render (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasSealed ()) 
				{
					return (
						(IComparisonOperator) this.GetSource (
							expr)).Render (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			public virtual CodeExpression RenderFlagged (SimulationCodeTypes expr, bool badBorder)
			{
				if (this.GetMask ().HasSealed ()) 
				{
					return (
						(IComparisonOperator) this.GetSource (
							expr)).RenderFlagged (
								expr, badBorder);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			public virtual CodeExpression RenderInverted (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasSealed ()) 
				{
					return (
						(IComparisonOperator) this.GetSource (
							expr)).RenderInverted (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			public virtual CodeExpression RenderFlaggedInverted (SimulationCodeTypes expr, bool badBorder)
			{
				if (this.GetMask ().HasSealed ()) 
				{
					return (
						(IComparisonOperator) this.GetSource (
							expr)).RenderFlaggedInverted (
								expr, badBorder);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Shared gates both IKeyAccessor members, and both forward in every mode.
			/// </summary>
			public virtual CodeExpression GetKeyExpression (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasShared ()) 
				{
					return (
						(IKeyAccessor) this.GetSource (
							expr)).GetKeyExpression (
								expr);
				}
				else
				{
					throw new InvalidOperationException ();
				}
			}
			
			public virtual CodeExpression GetKeyValue (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasShared ()) 
				{
					return (
						(IKeyAccessor) this.GetSource (
							expr)).GetKeyValue (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// types goes to the source as given. This accessor does not render its elements
			/// itself.
			/// </summary>
			public virtual CodeExpression RenderArgs (SimulationCodeTypes expr, IRoundOperator [] types)
			{
				if (this.GetMask ().HasBounded ()) 
				{
					return (
						(IIndexOperator) this.GetSource (
							expr)).RenderArgs (
								expr, types);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Frozen gates both this member and BindArguments, which cast the same source to two
			/// different interfaces.
			/// </summary>
			CodeExpression IMinOperator.Render (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasFrozen ()) 
				{
					return (
						(IMinOperator) this.GetSource (
							expr)).Render (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// The caller's args are forwarded as given. This accessor's own arguments only decide
			/// which target GetSource builds.
			/// </summary>
			public virtual ICodeGenerator BindArguments (SimulationCodeTypes expr, CodeExpression [] args)
			{
				if (this.GetMask ().HasFrozen ()) 
				{
					return (
						(IIndexBinder) this.GetSource (
							expr)).BindArguments (
								expr, args);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Here the mask's runtime type decides, not a flag: only a Conveyer mask passes.
			/// </summary>
			public virtual ICodeGenerator GetDelegateInvoke (SimulationCodeTypes expr)
			{
				// The mask's class is tested, so a mask of another class throws whatever flags it
				// carries.
				if (this.GetMask () is Conveyer) 
				{
					return (
						(IEventAccessor) this.GetSource (
							expr)).GetDelegateInvoke (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			public virtual ICodeGenerator GetEventAccessor (SimulationCodeTypes expr)
			{
				if (this.GetMask () is Conveyer) 
				{
					return (
						(IEventAccessor) this.GetSource (
							expr)).GetEventAccessor (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			public virtual ICodeGenerator GetAddEvent (SimulationCodeTypes expr)
			{
				if (this.GetMask () is Conveyer) 
				{
					return (
						(IEventAccessor) this.GetSource (
							expr)).GetAddEvent (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			public virtual ICodeGenerator GetRemoveEvent (SimulationCodeTypes expr)
			{
				if (this.GetMask () is Conveyer) 
				{
					return (
						(IEventAccessor) this.GetSource (
							expr)).GetRemoveEvent (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Serves both Option13 and Option14 fields, so either Tagged or Aligned passes. Active
			/// units read the field. Inactive units forward to the source, which must implement
			/// ISubtractOperator.
			/// </summary>
			CodeExpression ISubtractOperator.Render (SimulationCodeTypes expr)
			{
				TypeMask debugLocalType = this.GetMask ();
				
				if (this.IsActive ()) 
				{
					// Either flag is enough, matching RenderValue's acceptance of both Option13
					// and Option14.
					if (debugLocalType.HasTagged () ||
						debugLocalType.HasAligned ()) 
					{
						return this.GetVariable (
							expr);
					}
					else 
					{
						throw new InvalidOperationException ();
					}
				}
				else 
					if (debugLocalType.HasTagged () ||
						debugLocalType.HasAligned ()) 
				{
					return (
						(ISubtractOperator) this.GetSource (
							expr)).Render (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// This reader and the other readers that return GetVariable directly test only their
			/// mask flag, not IsActive.
			/// </summary>
			CodeExpression IModuloOperator.Render (SimulationCodeTypes expr)
			{
				// Returns the bare field reference with no MapExpression, matching the plain
				// CodeAssignStatement that EmitStatements uses for Option15.
				if (this.GetMask ().HasIndexed ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Typed, matching the plain Option16 assignment.
			/// </summary>
			public virtual CodeExpression GetInitExpression (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasTyped ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Ranged, matching the plain Option17 assignment.
			/// </summary>
			public virtual CodeExpression GetPlainExpression (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasRanged ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Keyed, matching the plain Option18 assignment.
			/// </summary>
			CodeExpression IAddOperator.Render (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasKeyed ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Signed, matching the plain Option19 assignment.
			/// </summary>
			public virtual CodeExpression Render2 (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasSigned ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Packed, matching the plain Option12 assignment.
			/// </summary>
			public virtual CodeExpression GetTypeOfExpression (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasPacked ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Boxed, matching the plain Option20 assignment.
			/// </summary>
			CodeExpression ICeilOperator.Render (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasBoxed ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Looped, matching the plain Option21 assignment.
			/// </summary>
			CodeExpression IDivideOperator.Render (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasLooped ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Render reads the field, while RenderAlt always forwards to the source under the same
			/// Looped flag. IFloorOperator follows the same split.
			/// </summary>
			CodeExpression IDivideOperator.RenderAlt (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasLooped ()) 
				{
					return (
						(IDivideOperator) this.GetSource (
							expr)).RenderAlt (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Named, matching the plain Option22 assignment.
			/// </summary>
			public virtual CodeExpression GetBoxedExpression (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasNamed ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// GetBoxedExpression reads the field, while GetBoxedIndex forwards to the source under
			/// the same Named flag.
			/// </summary>
			public virtual CodeExpression GetBoxedIndex (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasNamed ()) 
				{
					return (
						(ValueWrapper) this.GetSource (
							expr)).GetBoxedIndex (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Dynamic, matching the plain Option23 assignment.
			/// </summary>
			CodeExpression INegateOperator.Render (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasDynamic ()) 
				{
					return this.GetVariable (
						expr);
				}
				else
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Cached, matching the plain Option24 assignment.
			/// </summary>
			CodeExpression ILogOperator.Render (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasCached ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Generic, matching the plain Option25 assignment.
			/// </summary>
			public virtual CodeExpression GetUncheckedExpression (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasGeneric ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Raw field under Async, matching the plain Option33 assignment.
			/// </summary>
			CodeExpression IFloorOperator.Render (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasAsync ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Uses the same Async flag as Render, but the result comes from the source's RenderAlt
			/// in every mode.
			/// </summary>
			CodeExpression IFloorOperator.RenderAlt (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasAsync ()) 
				{
					return (
						(IFloorOperator) this.GetSource (
							expr)).RenderAlt (
								expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Render3, Render4, GetPointerExpression, IAbsOperator.Render and GetTupleExpression
			/// wrap the field in expr.MapExpression, as Render5 and its siblings do. Their fields
			/// are exactly the ones written through expr.CreateAssignment and
			/// expr.CreateAssignmentValue, so the read and write forms stay paired.
			/// </summary>
			public virtual CodeExpression Render3 (SimulationCodeTypes expr)
			{
				// Weak mask: the Option26 field, written through CreateAssignment or
				// CreateAssignmentValue.
				if (this.GetMask ().HasWeak ()) 
				{
					return expr.MapExpression (
						this.GetVariable (
							expr));
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Global mask: the Option27 field, read through MapExpression like the other stats
			/// fields.
			/// </summary>
			public virtual CodeExpression Render4 (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasGlobal ()) 
				{
					return expr.MapExpression (
						this.GetVariable (
							expr));
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Lazy mask: the Option28 field, read through MapExpression.
			/// </summary>
			public virtual CodeExpression GetPointerExpression (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasLazy ()) 
				{
					return expr.MapExpression (
						this.GetVariable (
							expr));
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Static mask: the Option29 field, read through MapExpression.
			/// </summary>
			CodeExpression IAbsOperator.Render (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasStatic ()) 
				{
					return expr.MapExpression (
						this.GetVariable (
							expr));
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Pooled mask: the Option32 string field, read through MapExpression.
			/// </summary>
			public virtual CodeExpression GetTupleExpression (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasPooled ()) 
				{
					return expr.MapExpression (
						this.GetVariable (
							expr));
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Inline mask: the raw Option30 field, whose type GetFieldType builds from the module
			/// owner's name.
			/// </summary>
			CodeExpression INotOperator.Render (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasInline ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
			
			/// <summary>
			/// Readonly mask: the raw Option31 field, typed as the F# Unit type.
			/// </summary>
			public virtual CodeExpression GetDecimalExpression (SimulationCodeTypes expr)
			{
				if (this.GetMask ().HasReadonly ()) 
				{
					return this.GetVariable (
						expr);
				}
				else 
				{
					throw new InvalidOperationException ();
				}
			}
		}
	}
}
