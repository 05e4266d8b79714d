/*
 * Generates CodeDom fields, statements and read expressions for one conveyer element of a
 * simulation class. Every field name is "var" plus the conveyer's Id plus a suffix, so
 * declarations and references agree: for Id 7 these are var7 (value), var7C (conveyer object), and
 * var7M, var7O, var7V and var7L for the flow fields. Whether GetLayer returns a layer decides each
 * path. With a layer, field types go through ResolveType, reads through RenderWith or
 * RenderWithArgs, and statements are wrapped in a StatementBlock. Without one, plain this-fields
 * are used. The nested rule classes read the var{Id}C object or call Init and Iterate on it, so
 * the conveyer initialisation must come first in the generated code. Nullable target types add
 * run0 or point0 arguments.
 */
using System.Diagnostics;
using System.CodeDom;
using ModelGraph;
using Model;
using CacheMetricExpressions;
using RenreNex.Lang.Simulations.Stocks;
namespace App.Generators
{
    /// Returns the functions and values for accessing the conveyer elements.
    public class ConveyerGenerator : CodeGenBase
    {
        /// Return a code expression for accessing the conveyer value
        /// when it is undefined (indexed) outside.
        public static CodeExpression GetValueExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            // This method is for a conveyer without a layer. A layered conveyer is read through
            // GetIndexedValueExpression, which takes explicit indices. The same check, with the
            // opposite condition, guards every Get...Expression and GetIndexed...Expression pair
            // in this file.
            Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
            // GetValueReference yields this.var{Id}, because the layer is null here. MapExpression
            // then adapts that field read to the target types. The result is only an expression,
            // so the caller decides where it is placed.
            return types.MapExpression(GetValueReference(types, builder));
        }

        /// Return a code expression for accessing the conveyer value
        /// when it is defined (indexed) outside.
        public static CodeExpression GetIndexedValueExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
        {
            // A layer is required because GetIndexedValueReference calls RenderWithArgs on it with
            // no null check. Without a layer that call would raise a NullReferenceException
            // instead of building an expression.
            Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
            // The caller's index expressions go to the layer unchanged, so their number and order
            // must match what the layer's RenderWithArgs expects.
            return types.MapExpression(GetIndexedValueReference(types, indices, builder));
        }

        /// Return a code expression for accessing the conveyer value as an integer
        /// when it is undefined (indexed) outside.
        public static CodeExpression GetScaledValueExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
            // The integer form wraps the same mapped field read in ConvertHelper.ToInt32, so it
            // always reads the same var{Id} field as GetValueExpression.
            return ConvertHelper.ToInt32(types.MapExpression(GetValueReference(types, builder)));
        }

        /// Return a code expression for accessing the conveyer value as an integer
        /// when it is defined (indexed) outside.
        public static CodeExpression GetScaledIndexedValueExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
        {
            Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
            // The layered integer form is the indexed read wrapped in ConvertHelper.ToInt32. It
            // takes the same indices array as GetIndexedValueExpression.
            return ConvertHelper.ToInt32(types.MapExpression(GetIndexedValueReference(types, indices, builder)));
        }

        /// Return a code expression for accessing the conveyer value as a boolean
        /// when it is undefined (indexed) outside.
        public static CodeExpression GetRawValueExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
            // The boolean form wraps the mapped read of var{Id} in ConvertHelper.ToBoolean and
            // writes no extra field.
            return ConvertHelper.ToBoolean(types.MapExpression(GetValueReference(types, builder)));
        }

        /// Return a code expression for accessing the conveyer value as a boolean
        /// when it is defined (indexed) outside.
        public static CodeExpression GetRawIndexedValueExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
        {
            Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
            // The layered boolean form wraps the indexed read in ConvertHelper.ToBoolean. Its
            // layer precondition matches the other indexed getters.
            return ConvertHelper.ToBoolean(types.MapExpression(GetIndexedValueReference(types, indices, builder)));
        }

        /// <summary>
        /// Declares the two fields that every conveyer needs: the value field var{Id} and the
        /// conveyer object field var{Id}C. Flow fields (M, O, V, L) are added only by the nested
        /// rule classes. AddConveyerStatements, AddLinkedStatements and the rule classes all refer
        /// to these names, so they must be declared in the same generated type.
        /// </summary>
        public static void AddConveyerMembers(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
        {
            // The value field is declared first, then the conveyer field. For Id 3 that gives var3
            // and var3C, in that order.
            members.Add(CreateValueField(types, builder));
            members.Add(CreateConveyerField(builder));
        }

        /// <summary>
        /// Emits the start-up statements for the conveyer. AddInitialStatements is the only part
        /// that differs between the two branches. When a layer exists, its statements are built
        /// inside a block that the layer prepares for both fields, and then copied into the
        /// caller's collection.
        /// </summary>
        public static void AddConveyerStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            if (index != null)
            {
                // The two arrays are paired by position: the value field goes with the mapped
                // double type and the conveyer field with the Conveyer type. This matches the
                // types that CreateValueField and CreateConveyerField use before ResolveType.
                CodeExpression[] fields = new CodeExpression[]{ GetValueFieldExpression(builder), GetConveyerFieldExpression(builder) };
                CodeTypeReference[] fieldTypes = new CodeTypeReference[]{ types.MapTypeArgument(ValueTypeReference()), ConveyerTypeReference() };
                // DeclareArgs receives the raw this-field expressions, not layer-rendered ones,
                // because it is given the storage as a whole rather than one element of it.
                StatementBlock block = index.DeclareArgs(types, fields, fieldTypes);
                // The statements are added to the block's own collection first, and Statements()
                // is read afterwards. Reading the block earlier would copy it before the initial
                // assignments were in it.
                AddInitialStatements(block.StatementCollection(), types, options, builder);
                statements.AddRange(block.Statements());
            }
            else
            {
                // Without a layer the initial assignments go straight into the caller's
                // collection, with no enclosing block.
                AddInitialStatements(statements, types, options, builder);
            }
        }

        /// <summary>
        /// Only step 0 produces statements: the conveyer's Sum is assigned to the value field. Any
        /// other step number adds nothing, so a caller passing 1 gets an unchanged collection.
        /// </summary>
        public static void AddConveyerStepStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
        {
            if (step == 0)
            {
                IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                if (index != null)
                {
                    // DeclareAll takes no field list here. The block is only used to give the Sum
                    // assignment the layer's scope, inside which GetValueReference and
                    // GetConveyerReference render their RenderWith forms.
                    StatementBlock block = index.DeclareAll(types);
                    AddSumStepStatements(block.StatementCollection(), types, options, step, builder);
                    statements.AddRange(block.Statements());
                }
                else
                {
                    AddSumStepStatements(statements, types, options, step, builder);
                }
            }
        }

        /// <summary>
        /// Throws NotSupportedException every time it is called, whatever the arguments. A caller
        /// that routes a phase here fails during generation, not in the generated code.
        /// </summary>
        public static void AddUnsupportedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Only a layered conveyer gets linked statements: the layer's Assign builds them from the
        /// raw value field. An unlayered conveyer adds nothing to the collection.
        /// </summary>
        public static void AddLinkedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            if (index != null)
            {
                statements.AddRange(index.Assign(types, GetValueFieldExpression(builder)));
            }
        }

        /// <summary>
        /// Builds the first assignments of the value and conveyer fields. There are three cases. A
        /// linked non-root builder copies both fields from its root. A builder with ValueInit
        /// creates a LinkedConveyer and sets the value from the init expression. Any other builder
        /// creates a LinkedConveyer and sets the value to 0.0.
        /// </summary>
        private static void AddInitialStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression self = new CodeThisReferenceExpression();
            // These field names must match CreateValueField and CreateConveyerField exactly. For
            // Id 5 they are this.var5 and this.var5C.
            CodeExpression valueRef = new CodeFieldReferenceExpression(self, "var" + builder.Conveyer().GetId());
            CodeExpression conveyerRef = new CodeFieldReferenceExpression(self, "var" + builder.Conveyer().GetId() + "C");
            // parameters stays null for an unlayered conveyer. It is read only in branches guarded
            // by index != null, so the null never reaches RenderWithArgs or
            // CreateIndexedExpression.
            CodeExpression[] parameters = null;
            if (index != null)
            {
                // The same parameter array indexes the value field, the conveyer field, the root's
                // fields and the init expression, so all of them address the same layer element.
                parameters = index.Parameters();
                valueRef = index.RenderWithArgs(types, parameters, valueRef);
                conveyerRef = index.RenderWithArgs(types, parameters, conveyerRef);
            }
            // A builder with a root that is not the root itself copies the root's fields instead
            // of constructing its own conveyer. The root's own initialisation must come earlier in
            // the generated code, or these assignments copy fields that have not been set yet.
            if (builder.HasRoot() && !builder.IsRoot())
            {
                // GetOrCreateRoot supplies the root's Id, so for a root with Id 2 the sources are
                // this.var2 and this.var2C. They are rendered with this builder's layer
                // parameters.
                CodeExpression linkValueRef = new CodeFieldReferenceExpression(self, "var" + builder.GetOrCreateRoot().Conveyer().GetId());
                CodeExpression linkConveyerRef = new CodeFieldReferenceExpression(self, "var" + builder.GetOrCreateRoot().Conveyer().GetId() + "C");
                if (index != null)
                {
                    linkValueRef = index.RenderWithArgs(types, parameters, linkValueRef);
                    linkConveyerRef = index.RenderWithArgs(types, parameters, linkConveyerRef);
                }
                // The value is copied through CreateAssignment after mapping the root's value
                // read. The conveyer field, just below, is copied with a plain CodeAssignStatement
                // and no mapping.
                statements.Add(types.CreateAssignment(valueRef, types.MapExpression(linkValueRef)));
                statements.Add(new CodeAssignStatement(conveyerRef, linkConveyerRef));
            }
            else if (builder.ValueInit() != null)
            {
                // The init expression is cast to IRoundOperator and rendered with Render5. An
                // expression that does not implement IRoundOperator raises InvalidCastException
                // during generation. A layered conveyer uses CreateIndexedExpression with the
                // layer parameters so that each element gets its own initial value.
                var initialValue =
                    index == null ?
                    ((IRoundOperator) builder.ValueInit().GetValue().CreateExpression(types)).Render5(types) :
                    ((IRoundOperator) builder.ValueInit().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
                // The generated code creates the conveyer object before it assigns the value
                // field.
                statements.Add(new CodeAssignStatement(conveyerRef, CreateConveyerExpression(types, builder)));
                statements.Add(types.CreateAssignment(valueRef, initialValue));
            }
            else
            {
                statements.Add(new CodeAssignStatement(conveyerRef, CreateConveyerExpression(types, builder)));
                // With no ValueInit the value starts at the double literal 0.0, even though a new
                // conveyer object is still created.
                statements.Add(types.CreateAssignment(valueRef, new CodePrimitiveExpression(0.0d)));
            }
        }

        /// <summary>
        /// The per-step value is the conveyer's Sum, written with CreateAssignmentValue rather than
        /// the CreateAssignment used for the first assignment. GetValueReference renders through
        /// the layer when one exists.
        /// </summary>
        private static void AddSumStepStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
        {
            statements.Add(types.CreateAssignmentValue(GetValueReference(types, builder), CreateSumExpression(types, builder)));
        }

        /// <summary>
        /// The value field's type is double, mapped by MapTypeArgument. A layer's ResolveType then
        /// turns it into its storage type, so a layered var{Id} holds one value per element.
        /// </summary>
        private static CodeTypeMember CreateValueField(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeTypeReference fieldType = types.MapTypeArgument(new CodeTypeReference(typeof(double)));
            if (index != null)
            {
                fieldType = index.ResolveType(fieldType);
            }
            // Calling ToString explicitly yields the same name as the implicit conversion used
            // elsewhere, because string concatenation calls ToString on the Id.
            return new CodeMemberField(fieldType, "var" + builder.Conveyer().GetId().ToString());
        }

        /// <summary>
        /// The conveyer field is typed as Conveyer and is not passed through MapTypeArgument,
        /// unlike the double fields. A layer still reshapes it through ResolveType.
        /// </summary>
        private static CodeTypeMember CreateConveyerField(ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeTypeReference fieldType = new CodeTypeReference(typeof(RenreNex.Lang.Simulations.Stocks.Conveyer));
            if (index != null)
            {
                fieldType = index.ResolveType(fieldType);
            }
            return new CodeMemberField(fieldType, "var" + builder.Conveyer().GetId().ToString() + "C");
        }

        /// <summary>
        /// Declares the max-inflow field var{Id}M as a mapped double. It uses the same layer
        /// reshaping as the value field, and its "M" suffix must match GetMaxInflowFieldExpression
        /// and GetMaxInflowReference.
        /// </summary>
        private static CodeTypeMember CreateMaxInflowField(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeTypeReference fieldType = types.MapTypeArgument(new CodeTypeReference(typeof(double)));
            if (index != null)
            {
                fieldType = index.ResolveType(fieldType);
            }
            return new CodeMemberField(fieldType, "var" + builder.Conveyer().GetId().ToString() + "M");
        }

        /// <summary>
        /// Declares the outflow field var{Id}O. The "O" suffix is shared with
        /// GetOutflowFieldExpression and the two outflow reference builders.
        /// </summary>
        private static CodeTypeMember CreateOutflowField(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeTypeReference fieldType = types.MapTypeArgument(new CodeTypeReference(typeof(double)));
            if (index != null)
            {
                fieldType = index.ResolveType(fieldType);
            }
            return new CodeMemberField(fieldType, "var" + builder.Conveyer().GetId().ToString() + "O");
        }

        /// <summary>
        /// Declares the overflow field var{Id}V. The "V" suffix must stay in step with
        /// GetOverflowFieldExpression and the overflow references.
        /// </summary>
        private static CodeTypeMember CreateOverflowField(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeTypeReference fieldType = types.MapTypeArgument(new CodeTypeReference(typeof(double)));
            if (index != null)
            {
                fieldType = index.ResolveType(fieldType);
            }
            return new CodeMemberField(fieldType, "var" + builder.Conveyer().GetId().ToString() + "V");
        }

        /// <summary>
        /// Declares the leakage field var{Id}L. The "L" suffix is also used by
        /// GetLeakageFieldExpression and the leakage references.
        /// </summary>
        private static CodeTypeMember CreateLeakageField(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeTypeReference fieldType = types.MapTypeArgument(new CodeTypeReference(typeof(double)));
            if (index != null)
            {
                fieldType = index.ResolveType(fieldType);
            }
            return new CodeMemberField(fieldType, "var" + builder.Conveyer().GetId() + "L");
        }

        /// <summary>
        /// Returns the raw this.var{Id} field without layer rendering. Declaration calls such as
        /// DeclareArgs take this form, while element reads use GetValueReference.
        /// </summary>
        private static CodeExpression GetValueFieldExpression(ConveyorBuilder builder)
        {
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId().ToString());
        }

        /// <summary>
        /// Raw this.var{Id}C reference. It is handed to DeclareArgs together with
        /// ConveyerTypeReference.
        /// </summary>
        private static CodeExpression GetConveyerFieldExpression(ConveyorBuilder builder)
        {
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId().ToString() + "C");
        }

        /// <summary>
        /// Raw this.var{Id}M reference, which InflowConveyerRule passes to the layer's Declare.
        /// </summary>
        private static CodeExpression GetMaxInflowFieldExpression(ConveyorBuilder builder)
        {
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId().ToString() + "M");
        }

        /// <summary>
        /// Raw this.var{Id}O reference, which OutflowConveyerRule passes to Declare.
        /// </summary>
        private static CodeExpression GetOutflowFieldExpression(ConveyorBuilder builder)
        {
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId().ToString() + "O");
        }

        /// <summary>
        /// Raw this.var{Id}V reference, which OverflowConveyerRule passes to Declare.
        /// </summary>
        private static CodeExpression GetOverflowFieldExpression(ConveyorBuilder builder)
        {
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId().ToString() + "V");
        }

        /// <summary>
        /// Raw this.var{Id}L reference, which LeakageConveyerRule passes to Declare.
        /// </summary>
        private static CodeExpression GetLeakageFieldExpression(ConveyorBuilder builder)
        {
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId().ToString() + "L");
        }

        /// <summary>
        /// An unmapped double type. Callers pass it through MapTypeArgument before using it as a
        /// declared type.
        /// </summary>
        private static CodeTypeReference ValueTypeReference()
        {
            return new CodeTypeReference(typeof(double));
        }

        /// <summary>
        /// The Conveyer type handed to DeclareArgs. It matches the field type from
        /// CreateConveyerField, which is not mapped either.
        /// </summary>
        private static CodeTypeReference ConveyerTypeReference()
        {
            return new CodeTypeReference(typeof(RenreNex.Lang.Simulations.Stocks.Conveyer));
        }

        /// <summary>
        /// The flow type references below are all unmapped double. Each rule class maps its own
        /// before calling Declare.
        /// </summary>
        private static CodeTypeReference MaxInflowTypeReference()
        {
            return new CodeTypeReference(typeof(double));
        }

        private static CodeTypeReference OutflowTypeReference()
        {
            return new CodeTypeReference(typeof(double));
        }

        private static CodeTypeReference OverflowTypeReference()
        {
            return new CodeTypeReference(typeof(double));
        }

        private static CodeTypeReference LeakageTypeReference()
        {
            return new CodeTypeReference(typeof(double));
        }

        /// Return an expression to create a new conveyer.
        private static CodeExpression CreateConveyerExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            // Builds the constructor call for a new LinkedConveyer in four variants. Capacity
            // present or absent decides whether a capacity argument comes first, and a nullable
            // type set adds run0 last. For an unlayered conveyer with capacity 10 and nullable
            // types, the code is new LinkedConveyer(<rendered 10>, run0).
            if (builder.Capacity() != null)
            {
                // The layer is fetched again here, and for a layered conveyer its Parameters() is
                // called anew. The capacity is then rendered per element, like the initial value.
                IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                CodeExpression content =
                    index == null ?
                     ((IRoundOperator)builder.Capacity().GetValue().CreateExpression(types)).Render5(types) :
                     ((IRoundOperator)builder.Capacity().GetValue().CreateIndexedExpression(types, index.Parameters())).Render5(types);
                // Only nullable type sets pass the run0 argument, so the generated method must
                // declare a parameter of that name in that mode.
                if (types.IsNullable())
                {
                    return new CodeObjectCreateExpression(typeof(LinkedConveyer), content, RunArgument());
                }
                else
                {
                    return new CodeObjectCreateExpression(typeof(LinkedConveyer), content);
                }
            }
            else
            {
                // Without a capacity the constructor gets either run0 alone or no arguments.
                if (types.IsNullable())
                {
                    return new CodeObjectCreateExpression(typeof(LinkedConveyer), RunArgument());
                }
                else
                {
                    return new CodeObjectCreateExpression(typeof(LinkedConveyer));
                }
            }
        }

        /// <summary>
        /// Reads the value field for the current element. With a layer, RenderWith is given no
        /// explicit indices, so the expression belongs inside a block where the layer's scope
        /// applies, such as the ones DeclareAll creates.
        /// </summary>
        private static CodeExpression GetValueReference(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId());
            return index != null ? index.RenderWith(types, field) : field;
        }

        /// <summary>
        /// Renders the value field with the caller's indices. Unlike GetValueReference it does not
        /// check for a missing layer, so it is only valid for layered conveyers.
        /// </summary>
        private static CodeExpression GetIndexedValueReference(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId());
            return index.RenderWithArgs(types, indices, field);
        }

        /// <summary>
        /// Reads the conveyer object var{Id}C in the same way GetValueReference reads the value.
        /// Every conveyer method call built below, including Sum, Init, Iterate and the flow calls,
        /// is made on this expression.
        /// </summary>
        private static CodeExpression GetConveyerReference(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId() + "C");
            return index != null ? index.RenderWith(types, field) : field;
        }

        /// <summary>
        /// The generated Sum call takes point0 in nullable mode and no arguments otherwise. Its
        /// result becomes the per-step value in AddSumStepStatements.
        /// </summary>
        private static CodeExpression CreateSumExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            CodeExpression conveyer = GetConveyerReference(types, builder);
            if (types.IsNullable())
            {
                return new CodeMethodInvokeExpression(conveyer, "Sum", PointArgument());
            }
            else
            {
                return new CodeMethodInvokeExpression(conveyer, "Sum");
            }
        }

        /// <summary>
        /// Builds the conveyer's Init call. Argument order is: initial value, inflow, transit time,
        /// decay rate (0 without one), time, time step, half step, and point when nullable. The receiving
        /// method expects this order.
        /// </summary>
        private static CodeExpression CreateInitExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            // For a layered conveyer every rendered argument below uses the same parameter array,
            // so all values refer to one element. Inflow, TransitTime, Scale and Offset are
            // dereferenced without null checks, so the builder must supply all four. ValueInit and
            // DecayRate may be null.
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression[] parameters = index != null ? index.Parameters() : null;
            // A missing ValueInit gives the literal 0.0 as the first Init argument, matching the
            // 0.0 start value in the outer AddInitialStatements.
            var initialValue =
                builder.ValueInit() != null ?
                (index == null ?
                     ((IRoundOperator)builder.ValueInit().GetValue().CreateExpression(types)).Render5(types) :
                     ((IRoundOperator)builder.ValueInit().GetValue().CreateIndexedExpression(types, parameters)).Render5(types)) :
                 new CodePrimitiveExpression(0.0d);
            var inflow =
                index == null ? 
                ((IRoundOperator) builder.Inflow().GetValue().CreateExpression(types)).Render5(types) :
                ((IRoundOperator) builder.Inflow().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
            var transitTime =
                index == null ? 
                ((IRoundOperator) builder.TransitTime().GetValue().CreateExpression(types)).Render5(types) :
                ((IRoundOperator) builder.TransitTime().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
            // The variable named capacity holds the DecayRate expression, or 0.0 when there is no
            // DecayRate. It is passed fourth, after transitTime.
            var capacity =
                builder.DecayRate() == null ? new CodePrimitiveExpression(0.0d) :
                index == null ? 
                ((IRoundOperator) builder.DecayRate().GetValue().CreateExpression(types)).Render5(types) :
                ((IRoundOperator) builder.DecayRate().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
            // leakageFraction comes from the builder's Scale and timeStep from its Offset. Both
            // are rendered through IRoundOperator.Render5 like the other arguments.
            var leakageFraction =
                index == null ? 
                ((IRoundOperator) builder.Scale().GetValue().CreateExpression(types)).Render5(types) :
                ((IRoundOperator) builder.Scale().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
            var timeStep =
                index == null ? 
                ((IRoundOperator) builder.Offset().GetValue().CreateExpression(types)).Render5(types) :
                ((IRoundOperator) builder.Offset().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
            // The half step is emitted as a multiplication to be evaluated in the generated code,
            // not computed here. If Offset renders as 0.25, the argument is (0.25 * 0.5), which
            // gives 0.125 at run time.
            CodeExpression half = new CodePrimitiveExpression(0.5d);
            CodeExpression halfStep = new CodeBinaryOperatorExpression(timeStep, CodeBinaryOperatorType.Multiply, half);
            var conveyer = GetConveyerReference(types, builder);
            // In nullable mode point0 is appended as the eighth argument. Otherwise Init receives
            // seven arguments, in the order of the variables above.
            if (types.IsNullable())
            {
                return new CodeMethodInvokeExpression(conveyer, "Init", initialValue, inflow, transitTime, capacity, leakageFraction, timeStep, halfStep, PointArgument());
            }
            else
            {
                return new CodeMethodInvokeExpression(conveyer, "Init", initialValue, inflow, transitTime, capacity, leakageFraction, timeStep, halfStep);
            }
        }

        /// <summary>
        /// Builds the per-step Iterate call with the same arguments as Init except the initial
        /// value, so Iterate takes six arguments, or seven with point0. Only Inflow is asserted
        /// non-null. TransitTime, Scale and Offset are dereferenced directly and must also be
        /// present.
        /// </summary>
        private static CodeExpression CreateIterateExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            Trace.Assert(builder.Inflow() != null, "descr.Inflow != null");
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression[] parameters = index != null ? index.Parameters() : null;
            var inflow =
                index == null ? 
                ((IRoundOperator) builder.Inflow().GetValue().CreateExpression(types)).Render5(types) :
                ((IRoundOperator) builder.Inflow().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
            var transitTime =
                index == null ? 
                ((IRoundOperator) builder.TransitTime().GetValue().CreateExpression(types)).Render5(types) :
                ((IRoundOperator) builder.TransitTime().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
            // As in Init, a missing DecayRate becomes 0.0 in the capacity position, so the
            // argument count stays the same whether or not a DecayRate is set.
            var capacity =
                builder.DecayRate() == null ? new CodePrimitiveExpression(0.0d) :
                index == null ? 
                ((IRoundOperator) builder.DecayRate().GetValue().CreateExpression(types)).Render5(types) :
                ((IRoundOperator) builder.DecayRate().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
            var leakageFraction =
                index == null ? 
                ((IRoundOperator) builder.Scale().GetValue().CreateExpression(types)).Render5(types) :
                ((IRoundOperator) builder.Scale().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
            var timeStep =
                index == null ? 
                ((IRoundOperator) builder.Offset().GetValue().CreateExpression(types)).Render5(types) :
                ((IRoundOperator) builder.Offset().GetValue().CreateIndexedExpression(types, parameters)).Render5(types);
            // Same run-time half step as Init: for an Offset of 1.0 the expression (1.0 * 0.5)
            // gives 0.5.
            CodeExpression half = new CodePrimitiveExpression(0.5d);
            CodeExpression halfStep = new CodeBinaryOperatorExpression(timeStep, CodeBinaryOperatorType.Multiply, half);
            var conveyer = GetConveyerReference(types, builder);
            if (types.IsNullable())
            {
                return new CodeMethodInvokeExpression(conveyer, "Iterate", inflow, transitTime, capacity, leakageFraction, timeStep, halfStep, PointArgument());
            }
            else
            {
                return new CodeMethodInvokeExpression(conveyer, "Iterate", inflow, transitTime, capacity, leakageFraction, timeStep, halfStep);
            }
        }

        /// <summary>
        /// Calls MaxInflow on the conveyer object, with point0 when the type set is nullable.
        /// InflowConveyerRule stores the result in var{Id}M.
        /// </summary>
        private static CodeExpression CreateMaxInflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            var conveyer = GetConveyerReference(types, builder);
            if (types.IsNullable())
            {
                return new CodeMethodInvokeExpression(conveyer, "MaxInflow", PointArgument());
            }
            else
            {
                return new CodeMethodInvokeExpression(conveyer, "MaxInflow");
            }
        }

        /// <summary>
        /// Calls Outflow on the conveyer object. OutflowConveyerRule assigns it to var{Id}O at
        /// start-up and at step 0.
        /// </summary>
        private static CodeExpression CreateOutflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            var conveyer = GetConveyerReference(types, builder);
            if (types.IsNullable())
            {
                return new CodeMethodInvokeExpression(conveyer, "Outflow", PointArgument());
            }
            else
            {
                return new CodeMethodInvokeExpression(conveyer, "Outflow");
            }
        }

        /// <summary>
        /// Calls Overflow on the conveyer object. OverflowConveyerRule assigns it to var{Id}V.
        /// </summary>
        private static CodeExpression CreateOverflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            var conveyer = GetConveyerReference(types, builder);
            if (types.IsNullable())
            {
                return new CodeMethodInvokeExpression(conveyer, "Overflow", PointArgument());
            }
            else
            {
                return new CodeMethodInvokeExpression(conveyer, "Overflow");
            }
        }

        /// <summary>
        /// Calls LeakageFlow on the conveyer object. LeakageConveyerRule assigns it to var{Id}L.
        /// </summary>
        private static CodeExpression CreateLeakageFlowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            var conveyer = GetConveyerReference(types, builder);
            if (types.IsNullable())
            {
                return new CodeMethodInvokeExpression(conveyer, "LeakageFlow", PointArgument());
            }
            else
            {
                return new CodeMethodInvokeExpression(conveyer, "LeakageFlow");
            }
        }

        /// <summary>
        /// Reads the max-inflow field for the current layer element. It is used as the assignment
        /// target and, when passed a root builder, as the source to copy.
        /// </summary>
        private static CodeExpression GetMaxInflowReference(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId() + "M");
            return index != null ? index.RenderWith(types, field) : field;
        }

        /// <summary>
        /// Indexed max-inflow read with no layer null check, used only by the layered getters of
        /// InflowConveyerRule.
        /// </summary>
        private static CodeExpression GetIndexedMaxInflowReference(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId() + "M");
            return index.RenderWithArgs(types, indices, field);
        }

        /// <summary>
        /// Current-element outflow read, following the same RenderWith pattern as
        /// GetValueReference.
        /// </summary>
        private static CodeExpression GetOutflowReference(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId() + "O");
            return index != null ? index.RenderWith(types, field) : field;
        }

        /// <summary>
        /// Indexed outflow read; it expects a layer to be present.
        /// </summary>
        private static CodeExpression GetIndexedOutflowReference(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId() + "O");
            return index.RenderWithArgs(types, indices, field);
        }

        /// <summary>
        /// Current-element overflow read of var{Id}V.
        /// </summary>
        private static CodeExpression GetOverflowReference(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId() + "V");
            return index != null ? index.RenderWith(types, field) : field;
        }

        /// <summary>
        /// Indexed overflow read; it expects a layer to be present.
        /// </summary>
        private static CodeExpression GetIndexedOverflowReference(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId() + "V");
            return index.RenderWithArgs(types, indices, field);
        }

        /// <summary>
        /// Current-element leakage read of var{Id}L.
        /// </summary>
        private static CodeExpression GetLeakageReference(SimulationCodeTypes types, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId() + "L");
            return index != null ? index.RenderWith(types, field) : field;
        }

        /// <summary>
        /// Indexed leakage read; it expects a layer to be present.
        /// </summary>
        private static CodeExpression GetIndexedLeakageReference(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
        {
            IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + builder.Conveyer().GetId() + "L");
            return index.RenderWithArgs(types, indices, field);
        }

        /// <summary>
        /// Refers to a parameter named run0 of whichever generated method receives the expression.
        /// That method must declare run0 in nullable mode, or the generated code will not compile.
        /// </summary>
        private static CodeExpression RunArgument()
        {
            return new CodeArgumentReferenceExpression("run0");
        }

        /// <summary>
        /// Refers to a generated method parameter named point0. Every nullable-mode conveyer call
        /// built in this class passes it as its last argument.
        /// </summary>
        private static CodeExpression PointArgument()
        {
            return new CodeArgumentReferenceExpression("point0");
        }

        /// Provides the static services for the conveyer space.
        public class IdleConveyerRule : CodeGenBase
        {
            /// <summary>
            /// Declares no fields for this rule. The conveyer's value and object fields come from
            /// AddConveyerMembers.
            /// </summary>
            public static void AddNoMembers(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            /// <summary>
            /// Wraps this class's own AddInitialStatements in a DeclareAll block when a layer
            /// exists. Name lookup resolves the call to the nested private method, which adds
            /// nothing, not to ConveyerGenerator.AddInitialStatements. Only what the block itself
            /// carries reaches the collection.
            /// </summary>
            public static void AddStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                if (index != null)
                {
                    StatementBlock block = index.DeclareAll(types);
                    AddInitialStatements(block.StatementCollection(), types, options, builder);
                    statements.AddRange(block.Statements());
                }
                else
                {
                    AddInitialStatements(statements, types, options, builder);
                }
            }

            /// <summary>
            /// Step 0 follows the same pattern with the nested AddIterationStatements, which also
            /// adds nothing. Other steps leave the collection untouched.
            /// </summary>
            public static void AddStepStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                if (step == 0)
                {
                    IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                    if (index != null)
                    {
                        StatementBlock block = index.DeclareAll(types);
                        AddIterationStatements(block.StatementCollection(), types, options, step, builder);
                        statements.AddRange(block.Statements());
                    }
                    else
                    {
                        AddIterationStatements(statements, types, options, step, builder);
                    }
                }
            }

            /// <summary>
            /// Throws NotSupportedException on every call, so routing a phase here stops
            /// generation.
            /// </summary>
            public static void ThrowUnsupportedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Adds no linked statements, for layered and unlayered conveyers alike.
            /// </summary>
            public static void AddNoLinkedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            private static void AddInitialStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            private static void AddIterationStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
            }
        }

        /// Provides the static services for the conveyer space.
        public class PassiveConveyerRule : CodeGenBase
        {
            /// <summary>
            /// Adds no members; PassiveConveyerRule relies on the fields declared by
            /// AddConveyerMembers.
            /// </summary>
            public static void AddNoMembers(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            /// <summary>
            /// Like IdleConveyerRule, this resolves to the nested empty AddInitialStatements. Only
            /// the layer's DeclareAll block, if there is one, contributes statements.
            /// </summary>
            public static void AddStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                if (index != null)
                {
                    StatementBlock block = index.DeclareAll(types);
                    AddInitialStatements(block.StatementCollection(), types, options, builder);
                    statements.AddRange(block.Statements());
                }
                else
                {
                    AddInitialStatements(statements, types, options, builder);
                }
            }

            /// <summary>
            /// At step 0 the call goes to the nested empty AddIterationStatements, wrapped in a
            /// DeclareAll block for layered conveyers. No other step adds anything.
            /// </summary>
            public static void AddStepStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                if (step == 0)
                {
                    IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                    if (index != null)
                    {
                        StatementBlock block = index.DeclareAll(types);
                        AddIterationStatements(block.StatementCollection(), types, options, step, builder);
                        statements.AddRange(block.Statements());
                    }
                    else
                    {
                        AddIterationStatements(statements, types, options, step, builder);
                    }
                }
            }

            /// <summary>
            /// Throws NotSupportedException regardless of input.
            /// </summary>
            public static void ThrowUnsupportedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Adds nothing for the linked phase.
            /// </summary>
            public static void AddNoLinkedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            private static void AddInitialStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            private static void AddIterationStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
            }
        }

        /// Provides the static services for the conveyer space.
        public class IterativeConveyerRule : CodeGenBase
        {
            /// <summary>
            /// Adds no members; Init and Iterate operate on the var{Id}C field that
            /// AddConveyerMembers declares.
            /// </summary>
            public static void AddNoMembers(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            /// <summary>
            /// Emits the conveyer's Init call once at start-up, inside a DeclareAll block for
            /// layered conveyers. The var{Id}C field must already hold a conveyer at that point, so
            /// ConveyerGenerator.AddConveyerStatements output has to come first.
            /// </summary>
            public static void AddStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                if (index != null)
                {
                    StatementBlock block = index.DeclareAll(types);
                    AddInitialStatements(block.StatementCollection(), types, options, builder);
                    statements.AddRange(block.Statements());
                }
                else
                {
                    AddInitialStatements(statements, types, options, builder);
                }
            }

            /// <summary>
            /// At step 0 this emits the Iterate call, per element inside a DeclareAll block when
            /// there is a layer. Other steps add nothing.
            /// </summary>
            public static void AddStepStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                if (step == 0)
                {
                    IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                    if (index != null)
                    {
                        StatementBlock block = index.DeclareAll(types);
                        AddIterationStatements(block.StatementCollection(), types, options, step, builder);
                        statements.AddRange(block.Statements());
                    }
                    else
                    {
                        AddIterationStatements(statements, types, options, step, builder);
                    }
                }
            }

            /// <summary>
            /// Throws NotSupportedException on every call.
            /// </summary>
            public static void ThrowUnsupportedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Adds no linked statements.
            /// </summary>
            public static void AddNoLinkedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            private static void AddInitialStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                // The Init call is wrapped in a CodeExpressionStatement because its return value
                // is not stored. Qualifying the call with ConveyerGenerator selects the outer
                // builder, not a nested member.
                statements.Add(new CodeExpressionStatement(ConveyerGenerator.CreateInitExpression(types, builder)));
            }

            private static void AddIterationStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                // Iterate is emitted as a bare statement. Its arguments are re-rendered on each
                // call from the builder's current Inflow, TransitTime, DecayRate, Scale and
                // Offset.
                statements.Add(new CodeExpressionStatement(ConveyerGenerator.CreateIterateExpression(types, builder)));
            }
        }

        /// Provides the static services for the conveyer space.
        public class InflowConveyerRule : CodeGenBase
        {
            /// Return a code expression for accessing the maximum inflow
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetInflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Reads var{Id}M for an unlayered conveyer, using the same precondition as the
                // outer value getters.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return types.MapExpression(ConveyerGenerator.GetMaxInflowReference(types, builder));
            }

            /// Return a code expression for accessing the maximum inflow
            /// when it is defined (indexed) outside.
            public static CodeExpression GetInflowValueExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Indexed var{Id}M read. The layer is required because
                // GetIndexedMaxInflowReference calls RenderWithArgs on it unchecked.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return types.MapExpression(ConveyerGenerator.GetIndexedMaxInflowReference(types, indices, builder));
            }

            /// Return a code expression for accessing the maximum inflow as an integer
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetScaledInflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Integer form of the max-inflow read through ConvertHelper.ToInt32.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return ConvertHelper.ToInt32(types.MapExpression(ConveyerGenerator.GetMaxInflowReference(types, builder)));
            }

            /// Return a code expression for accessing the maximum inflow as an integer
            /// when it is defined (indexed) outside.
            public static CodeExpression GetScaledIndexedInflowExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Integer form of the indexed max-inflow read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return ConvertHelper.ToInt32(types.MapExpression(ConveyerGenerator.GetIndexedMaxInflowReference(types, indices, builder)));
            }

            /// Return a code expression for accessing the maximum inflow as a boolean
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetRawInflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Boolean form of the max-inflow read through ConvertHelper.ToBoolean.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return ConvertHelper.ToBoolean(types.MapExpression(ConveyerGenerator.GetMaxInflowReference(types, builder)));
            }

            /// Return a code expression for accessing the maximum inflow as a boolean
            /// when it is defined (indexed) outside.
            public static CodeExpression GetRawIndexedInflowExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Boolean form of the indexed max-inflow read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return ConvertHelper.ToBoolean(types.MapExpression(ConveyerGenerator.GetIndexedMaxInflowReference(types, indices, builder)));
            }

            /// <summary>
            /// Adds the var{Id}M field. The getters above read it, so it must be declared in the
            /// same generated type.
            /// </summary>
            public static void AddInflowMembers(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                members.Add(ConveyerGenerator.CreateMaxInflowField(types, builder));
            }

            /// <summary>
            /// With a layer, Declare receives the single raw var{Id}M field and its mapped double
            /// type, a one-field version of the DeclareArgs call in AddConveyerStatements. The
            /// first assignment is then built inside that block.
            /// </summary>
            public static void AddInflowStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                if (index != null)
                {
                    StatementBlock block = index.Declare(types, ConveyerGenerator.GetMaxInflowFieldExpression(builder), types.MapTypeArgument(ConveyerGenerator.MaxInflowTypeReference()));
                    AddInitialStatements(block.StatementCollection(), types, options, builder);
                    statements.AddRange(block.Statements());
                }
                else
                {
                    AddInitialStatements(statements, types, options, builder);
                }
            }

            /// <summary>
            /// At step 0 this refreshes var{Id}M from the conveyer, per element when there is a
            /// layer. Other steps add nothing.
            /// </summary>
            public static void AddInflowStepStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                if (step == 0)
                {
                    IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                    if (index != null)
                    {
                        StatementBlock block = index.DeclareAll(types);
                        AddIterationStatements(block.StatementCollection(), types, options, step, builder);
                        statements.AddRange(block.Statements());
                    }
                    else
                    {
                        AddIterationStatements(statements, types, options, step, builder);
                    }
                }
            }

            /// <summary>
            /// Throws NotSupportedException every time.
            /// </summary>
            public static void ThrowUnsupportedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Adds no linked statements.
            /// </summary>
            public static void AddNoLinkedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            /// <summary>
            /// A linked non-root builder copies the root's mapped var{Id}M, for example var2M into
            /// var9M. The root's layer renders the source, and the copy must run after the root's
            /// own assignment. Otherwise the field gets the conveyer's MaxInflow result.
            /// </summary>
            private static void AddInitialStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                CodeExpression target, value;
                if (builder.HasRoot() && !builder.IsRoot())
                {
                    target = ConveyerGenerator.GetMaxInflowReference(types, builder);
                    value = types.MapExpression(ConveyerGenerator.GetMaxInflowReference(types, builder.GetOrCreateRoot()));
                }
                else
                {
                    target = ConveyerGenerator.GetMaxInflowReference(types, builder);
                    value = ConveyerGenerator.CreateMaxInflowExpression(types, builder);
                }
                // The first assignment uses CreateAssignment, the same helper that writes the
                // value field at start-up.
                statements.Add(types.CreateAssignment(target, value));
            }

            /// <summary>
            /// The step update has no root check: a linked element also takes MaxInflow from its
            /// own var{Id}C, which at start-up was copied from the root. The write uses
            /// CreateAssignmentValue, matching AddSumStepStatements.
            /// </summary>
            private static void AddIterationStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                CodeExpression target = ConveyerGenerator.GetMaxInflowReference(types, builder);
                CodeExpression value = ConveyerGenerator.CreateMaxInflowExpression(types, builder);
                statements.Add(types.CreateAssignmentValue(target, value));
            }
        }

        /// Provides the static services for the conveyer space.
        public class OutflowConveyerRule : CodeGenBase
        {
            /// Return a code expression for accessing the outflow
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetOutflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Reads var{Id}O for an unlayered conveyer.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return types.MapExpression(ConveyerGenerator.GetOutflowReference(types, builder));
            }

            /// Return a code expression for accessing the outflow
            /// when it is defined (indexed) outside.
            public static CodeExpression GetIndexedOutflowExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Indexed var{Id}O read; the layer must exist because RenderWithArgs is called on
                // it directly.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return types.MapExpression(ConveyerGenerator.GetIndexedOutflowReference(types, indices, builder));
            }

            /// Return a code expression for accessing the outflow as an integer
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetScaledOutflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Integer form of the outflow read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return ConvertHelper.ToInt32(types.MapExpression(ConveyerGenerator.GetOutflowReference(types, builder)));
            }

            /// Return a code expression for accessing the outflow as an integer
            /// when it is defined (indexed) outside.
            public static CodeExpression GetScaledIndexedOutflowExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Integer form of the indexed outflow read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return ConvertHelper.ToInt32(types.MapExpression(ConveyerGenerator.GetIndexedOutflowReference(types, indices, builder)));
            }

            /// Return a code expression for accessing the outflow as a boolean
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetRawOutflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Boolean form of the outflow read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return ConvertHelper.ToBoolean(types.MapExpression(ConveyerGenerator.GetOutflowReference(types, builder)));
            }

            /// Return a code expression for accessing the outflow as a boolean
            /// when it is defined (indexed) outside.
            public static CodeExpression GetRawIndexedOutflowExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Boolean form of the indexed outflow read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return ConvertHelper.ToBoolean(types.MapExpression(ConveyerGenerator.GetIndexedOutflowReference(types, indices, builder)));
            }

            /// <summary>
            /// Adds the var{Id}O field read by the getters above.
            /// </summary>
            public static void AddOutflowMembers(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                members.Add(ConveyerGenerator.CreateOutflowField(types, builder));
            }

            /// <summary>
            /// With a layer, Declare is given var{Id}O and the mapped double type, and the first
            /// outflow assignment is built inside that block.
            /// </summary>
            public static void AddOutflowStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                if (index != null)
                {
                    StatementBlock block = index.Declare(types, ConveyerGenerator.GetOutflowFieldExpression(builder), types.MapTypeArgument(ConveyerGenerator.OutflowTypeReference()));
                    AddInitialStatements(block.StatementCollection(), types, options, builder);
                    statements.AddRange(block.Statements());
                }
                else
                {
                    AddInitialStatements(statements, types, options, builder);
                }
            }

            /// <summary>
            /// Outflow is refreshed only at step 0, inside a DeclareAll block for layered
            /// conveyers.
            /// </summary>
            public static void AddOutflowStepStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                if (step == 0)
                {
                    IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                    if (index != null)
                    {
                        StatementBlock block = index.DeclareAll(types);
                        AddIterationStatements(block.StatementCollection(), types, options, step, builder);
                        statements.AddRange(block.Statements());
                    }
                    else
                    {
                        AddIterationStatements(statements, types, options, step, builder);
                    }
                }
            }

            /// <summary>
            /// Throws NotSupportedException on every call.
            /// </summary>
            public static void ThrowUnsupportedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Adds nothing for the linked phase.
            /// </summary>
            public static void AddNoLinkedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            /// <summary>
            /// Linked non-root builders copy the root's mapped outflow field. All other builders
            /// call Outflow on their own conveyer. The assignment target is the same in both cases.
            /// </summary>
            private static void AddInitialStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                CodeExpression target, value;
                if (builder.HasRoot() && !builder.IsRoot())
                {
                    target = ConveyerGenerator.GetOutflowReference(types, builder);
                    value = types.MapExpression(ConveyerGenerator.GetOutflowReference(types, builder.GetOrCreateRoot()));
                }
                else
                {
                    target = ConveyerGenerator.GetOutflowReference(types, builder);
                    value = ConveyerGenerator.CreateOutflowExpression(types, builder);
                }
                statements.Add(types.CreateAssignment(target, value));
            }

            /// <summary>
            /// Each step-0 update calls Outflow on this element's conveyer and writes the result
            /// with CreateAssignmentValue, including for linked builders.
            /// </summary>
            private static void AddIterationStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                CodeExpression target = ConveyerGenerator.GetOutflowReference(types, builder);
                CodeExpression value = ConveyerGenerator.CreateOutflowExpression(types, builder);
                statements.Add(types.CreateAssignmentValue(target, value));
            }
        }

        /// Provides the static services for the conveyer space.
        public class OverflowConveyerRule : CodeGenBase
        {
            /// Return a code expression for accessing the overflow
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetOverflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Reads var{Id}V for an unlayered conveyer.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return types.MapExpression(ConveyerGenerator.GetOverflowReference(types, builder));
            }

            /// Return a code expression for accessing the overflow
            /// when it is defined (indexed) outside.
            public static CodeExpression GetIndexedOverflowExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Indexed var{Id}V read; it needs a layer to exist.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return types.MapExpression(ConveyerGenerator.GetIndexedOverflowReference(types, indices, builder));
            }

            /// Return a code expression for accessing the overflow as an integer
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetScaledOverflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Integer form of the overflow read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return ConvertHelper.ToInt32(types.MapExpression(ConveyerGenerator.GetOverflowReference(types, builder)));
            }

            /// Return a code expression for accessing the overflow as an integer
            /// when it is defined (indexed) outside.
            public static CodeExpression GetScaledIndexedOverflowExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Integer form of the indexed overflow read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return ConvertHelper.ToInt32(types.MapExpression(ConveyerGenerator.GetIndexedOverflowReference(types, indices, builder)));
            }

            /// Return a code expression for accessing the overflow as a boolean
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetRawOverflowExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Boolean form of the overflow read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return ConvertHelper.ToBoolean(types.MapExpression(ConveyerGenerator.GetOverflowReference(types, builder)));
            }

            /// Return a code expression for accessing the overflow as a boolean
            /// when it is defined (indexed) outside.
            public static CodeExpression GetRawIndexedOverflowExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Boolean form of the indexed overflow read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return ConvertHelper.ToBoolean(types.MapExpression(ConveyerGenerator.GetIndexedOverflowReference(types, indices, builder)));
            }

            /// <summary>
            /// Adds the var{Id}V field; "V" is the overflow suffix used throughout.
            /// </summary>
            public static void AddOverflowMembers(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                members.Add(ConveyerGenerator.CreateOverflowField(types, builder));
            }

            /// <summary>
            /// A layered conveyer gets a Declare block for var{Id}V before its first overflow
            /// assignment.
            /// </summary>
            public static void AddOverflowStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                if (index != null)
                {
                    StatementBlock block = index.Declare(types, ConveyerGenerator.GetOverflowFieldExpression(builder), types.MapTypeArgument(ConveyerGenerator.OverflowTypeReference()));
                    AddInitialStatements(block.StatementCollection(), types, options, builder);
                    statements.AddRange(block.Statements());
                }
                else
                {
                    AddInitialStatements(statements, types, options, builder);
                }
            }

            /// <summary>
            /// Only step 0 refreshes the overflow value.
            /// </summary>
            public static void AddOverflowStepStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                if (step == 0)
                {
                    IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                    if (index != null)
                    {
                        StatementBlock block = index.DeclareAll(types);
                        AddIterationStatements(block.StatementCollection(), types, options, step, builder);
                        statements.AddRange(block.Statements());
                    }
                    else
                    {
                        AddIterationStatements(statements, types, options, step, builder);
                    }
                }
            }

            /// <summary>
            /// Throws NotSupportedException regardless of input.
            /// </summary>
            public static void ThrowUnsupportedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Adds no linked statements.
            /// </summary>
            public static void AddNoLinkedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            /// <summary>
            /// A linked non-root builder starts from the root's overflow value. Any other builder
            /// calls Overflow on its own conveyer.
            /// </summary>
            private static void AddInitialStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                CodeExpression target, value;
                if (builder.HasRoot() && !builder.IsRoot())
                {
                    target = ConveyerGenerator.GetOverflowReference(types, builder);
                    value = types.MapExpression(ConveyerGenerator.GetOverflowReference(types, builder.GetOrCreateRoot()));
                }
                else
                {
                    target = ConveyerGenerator.GetOverflowReference(types, builder);
                    value = ConveyerGenerator.CreateOverflowExpression(types, builder);
                }
                statements.Add(types.CreateAssignment(target, value));
            }

            /// <summary>
            /// The step update always calls Overflow on this element's own conveyer.
            /// </summary>
            private static void AddIterationStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                CodeExpression target = ConveyerGenerator.GetOverflowReference(types, builder);
                CodeExpression value = ConveyerGenerator.CreateOverflowExpression(types, builder);
                statements.Add(types.CreateAssignmentValue(target, value));
            }
        }

        /// Provides the static services for the conveyer space.
        public class LeakageConveyerRule : CodeGenBase
        {
            /// Return a code expression for accessing the leakage flow
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetLeakageExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Reads var{Id}L for an unlayered conveyer.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return types.MapExpression(ConveyerGenerator.GetLeakageReference(types, builder));
            }

            /// Return a code expression for accessing the leakage flow
            /// when it is defined (indexed) outside.
            public static CodeExpression GetIndexedLeakageExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Indexed var{Id}L read; the layer is dereferenced without a check.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return types.MapExpression(ConveyerGenerator.GetIndexedLeakageReference(types, indices, builder));
            }

            /// Return a code expression for accessing the leakage flow as an integer
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetScaledLeakageExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Integer form of the leakage read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return ConvertHelper.ToInt32(types.MapExpression(ConveyerGenerator.GetLeakageReference(types, builder)));
            }

            /// Return a code expression for accessing the leakage flow as an integer
            /// when it is defined (indexed) outside.
            public static CodeExpression GetScaledIndexedLeakageExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Integer form of the indexed leakage read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return ConvertHelper.ToInt32(types.MapExpression(ConveyerGenerator.GetIndexedLeakageReference(types, indices, builder)));
            }

            /// Return a code expression for accessing the leakage flow as a boolean
            /// when it is undefined (indexed) outside.
            public static CodeExpression GetRawLeakageExpression(SimulationCodeTypes types, ConveyorBuilder builder)
            {
                // Boolean form of the leakage read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() == null, "descr.Conveyer.Space.Index == null");
                return ConvertHelper.ToBoolean(types.MapExpression(ConveyerGenerator.GetLeakageReference(types, builder)));
            }

            /// Return a code expression for accessing the leakage flow as a boolean
            /// when it is defined (indexed) outside.
            public static CodeExpression GetRawIndexedLeakageExpression(SimulationCodeTypes types, CodeExpression[] indices, ConveyorBuilder builder)
            {
                // Boolean form of the indexed leakage read.
                Trace.Assert(builder.Conveyer().GetContext().GetLayer() != null, "descr.Conveyer.Space.Index != null");
                return ConvertHelper.ToBoolean(types.MapExpression(ConveyerGenerator.GetIndexedLeakageReference(types, indices, builder)));
            }

            /// <summary>
            /// Adds the var{Id}L field; "L" is the suffix that every leakage reference builds.
            /// </summary>
            public static void AddLeakageMembers(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                members.Add(ConveyerGenerator.CreateLeakageField(types, builder));
            }

            /// <summary>
            /// A layered conveyer gets a Declare block for var{Id}L before its first leakage
            /// assignment.
            /// </summary>
            public static void AddLeakageStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                if (index != null)
                {
                    StatementBlock block = index.Declare(types, ConveyerGenerator.GetLeakageFieldExpression(builder), types.MapTypeArgument(ConveyerGenerator.LeakageTypeReference()));
                    AddInitialStatements(block.StatementCollection(), types, options, builder);
                    statements.AddRange(block.Statements());
                }
                else
                {
                    AddInitialStatements(statements, types, options, builder);
                }
            }

            /// <summary>
            /// Leakage is refreshed only at step 0, per element when there is a layer.
            /// </summary>
            public static void AddLeakageStepStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                if (step == 0)
                {
                    IExpressionNode index = builder.Conveyer().GetContext().GetLayer();
                    if (index != null)
                    {
                        StatementBlock block = index.DeclareAll(types);
                        AddIterationStatements(block.StatementCollection(), types, options, step, builder);
                        statements.AddRange(block.Statements());
                    }
                    else
                    {
                        AddIterationStatements(statements, types, options, step, builder);
                    }
                }
            }

            /// <summary>
            /// Throws NotSupportedException on every call.
            /// </summary>
            public static void ThrowUnsupportedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Adds nothing for the linked phase.
            /// </summary>
            public static void AddNoLinkedStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
            }

            /// <summary>
            /// A linked non-root builder copies the root's mapped leakage field. Any other builder
            /// calls LeakageFlow on its own conveyer. Either way the result is written with
            /// CreateAssignment.
            /// </summary>
            private static void AddInitialStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, ConveyorBuilder builder)
            {
                CodeExpression target, value;
                if (builder.HasRoot() && !builder.IsRoot())
                {
                    target = ConveyerGenerator.GetLeakageReference(types, builder);
                    value = types.MapExpression(ConveyerGenerator.GetLeakageReference(types, builder.GetOrCreateRoot()));
                }
                else
                {
                    target = ConveyerGenerator.GetLeakageReference(types, builder);
                    value = ConveyerGenerator.CreateLeakageFlowExpression(types, builder);
                }
                statements.Add(types.CreateAssignment(target, value));
            }

            /// <summary>
            /// Each step-0 update calls LeakageFlow on this element's conveyer, with point0 in
            /// nullable mode, and writes the result with CreateAssignmentValue.
            /// </summary>
            private static void AddIterationStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int step, ConveyorBuilder builder)
            {
                CodeExpression target = ConveyerGenerator.GetLeakageReference(types, builder);
                CodeExpression value = ConveyerGenerator.CreateLeakageFlowExpression(types, builder);
                statements.Add(types.CreateAssignmentValue(target, value));
            }
        }
    }
}
