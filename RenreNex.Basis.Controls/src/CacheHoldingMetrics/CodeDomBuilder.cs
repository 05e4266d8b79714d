/*
 * Builds CodeDom expressions that read, convert and render model data units, each held in a field
 * named "var" plus the unit id on the generated object. A unit's style mask, made positive, picks
 * its storage kind, tested in a fixed order (pinned, then sized, then optional), which
 * GetVariableTypeReference maps to Boolean, Int32 and Double. The three reference families return
 * a unit as a double, an int or a bool. Each reads the field when the requested type matches the
 * kind, and otherwise calls the family of the native kind and wraps the result in a ConvertHelper
 * conversion.
 */
namespace CacheHoldingMetrics
{
    using System;
    using System.Diagnostics;
    using System.CodeDom;
    using Model;
    using CacheMetricExpressions;
    using Core;
    using ModelGraph;
    
    public class CodeDomBuilder : CodeGenBase
    {
        public static CodeExpression GenerateReference(SimulationCodeTypes types, DataUnit unit)
        {
            // ToPositive is applied before the flag tests in each unit-based method, so for a
            // given unit every method sees the same mask and makes the same kind choice.
            TypeMask mask = unit.GetStyle().ToPositive();
            bool isBoolean = mask.HasPinned();
            // Pinned is tested first, so a mask carrying more than one kind flag is treated as
            // Boolean. The same order is repeated in every dispatch below and in
            // GetVariableTypeReference.
            if (isBoolean)
            {
                return ConvertHelper.ToDouble(GenerateTypedReference(types, unit));
            }
            else
            {
                bool isInteger = mask.HasSized();
                if (isInteger)
                {
                    return ConvertHelper.ToDouble(GenerateDirectReference(types, unit));
                }
                else
                {
                    bool isDouble = mask.HasOptional();
                    if (isDouble)
                    {
                        // Only the branch matching the storage kind reads the field, and it always
                        // goes through types.MapExpression.
                        return types.MapExpression(CreateVariableField(types, unit));
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
        
        /// <summary>
        /// Indexed twin of the overload above, with the same kind dispatch. Here the field is
        /// reached through the unit's layer with the given indices, so the unit must have a layer.
        /// </summary>
        public static CodeExpression GenerateReference(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
        {
            TypeMask mask = unit.GetStyle().ToPositive();
            bool isBoolean = mask.HasPinned();
            if (isBoolean)
            {
                return ConvertHelper.ToDouble(GenerateTypedReference(types, indices, unit));
            }
            else
            {
                bool isInteger = mask.HasSized();
                if (isInteger)
                {
                    return ConvertHelper.ToDouble(GenerateDirectReference(types, indices, unit));
                }
                else
                {
                    bool isDouble = mask.HasOptional();
                    if (isDouble)
                    {
                        return types.MapExpression(CreateIndexedVariableField(types, indices, unit));
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the unit as an Int32 expression. A Double unit is converted from the double
        /// reference, which for that kind reads the field directly, so the calls between the three
        /// families end after one hop.
        /// </summary>
        public static CodeExpression GenerateDirectReference(SimulationCodeTypes types, DataUnit unit)
        {
            TypeMask mask = unit.GetStyle().ToPositive();
            bool isBoolean = mask.HasPinned();
            if (isBoolean)
            {
                return ConvertHelper.ToInt32(GenerateTypedReference(types, unit));
            }
            else
            {
                bool isInteger = mask.HasSized();
                if (isInteger)
                {
                    return types.MapExpression(CreateVariableField(types, unit));
                }
                else
                {
                    bool isDouble = mask.HasOptional();
                    if (isDouble)
                    {
                        // Example: a Double unit with id 3 yields ConvertHelper.ToInt32 around the
                        // mapped this.var3.
                        return ConvertHelper.ToInt32(GenerateReference(types, unit));
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
        
        /// <summary>
        /// Indexed form of the Int32 reference; the indices are handed unchanged to whichever
        /// family is called.
        /// </summary>
        public static CodeExpression GenerateDirectReference(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
        {
            TypeMask mask = unit.GetStyle().ToPositive();
            bool isBoolean = mask.HasPinned();
            if (isBoolean)
            {
                return ConvertHelper.ToInt32(GenerateTypedReference(types, indices, unit));
            }
            else
            {
                bool isInteger = mask.HasSized();
                if (isInteger)
                {
                    return types.MapExpression(CreateIndexedVariableField(types, indices, unit));
                }
                else
                {
                    bool isDouble = mask.HasOptional();
                    if (isDouble)
                    {
                        return ConvertHelper.ToInt32(GenerateReference(types, indices, unit));
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the unit as a Boolean expression. It reads the field for pinned units and
        /// otherwise converts the int or double reference with ConvertHelper.ToBoolean.
        /// </summary>
        public static CodeExpression GenerateTypedReference(SimulationCodeTypes types, DataUnit unit)
        {
            TypeMask mask = unit.GetStyle().ToPositive();
            bool isBoolean = mask.HasPinned();
            if (isBoolean)
            {
                return types.MapExpression(CreateVariableField(types, unit));
            }
            else
            {
                bool isInteger = mask.HasSized();
                if (isInteger)
                {
                    return ConvertHelper.ToBoolean(GenerateDirectReference(types, unit));
                }
                else
                {
                    bool isDouble = mask.HasOptional();
                    if (isDouble)
                    {
                        return ConvertHelper.ToBoolean(GenerateReference(types, unit));
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
        
        /// <summary>
        /// Indexed form of the Boolean reference, with the same dispatch and the indices passed
        /// through.
        /// </summary>
        public static CodeExpression GenerateTypedReference(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
        {
            TypeMask mask = unit.GetStyle().ToPositive();
            bool isBoolean = mask.HasPinned();
            if (isBoolean)
            {
                return types.MapExpression(CreateIndexedVariableField(types, indices, unit));
            }
            else
            {
                bool isInteger = mask.HasSized();
                if (isInteger)
                {
                    return ConvertHelper.ToBoolean(GenerateDirectReference(types, indices, unit));
                }
                else
                {
                    bool isDouble = mask.HasOptional();
                    if (isDouble)
                    {
                        return ConvertHelper.ToBoolean(GenerateReference(types, indices, unit));
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
        
        /// <summary>
        /// Scalar field access. The assertion checks that the unit has no layer, the opposite of
        /// the check in CreateIndexedVariableField. The naming rule, "var" plus the id, is repeated
        /// in CreateIndexedVariableField, GetVariableName and CreateVariableFieldExpression, so all
        /// four must change together.
        /// </summary>
        protected static CodeExpression CreateVariableField(SimulationCodeTypes types, DataUnit unit)
        {
            Trace.Assert(unit.GetContext().GetLayer() == null, "index == null");
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + unit.GetId().ToString());
        }
        
        /// <summary>
        /// The layer node receives the bare field reference and the caller's index expressions and
        /// returns the final access expression. The shape of the indexing is therefore decided by
        /// the layer, not here.
        /// </summary>
        protected static CodeExpression CreateIndexedVariableField(SimulationCodeTypes types, CodeExpression[] indices, DataUnit unit)
        {
            IExpressionNode index = unit.GetContext().GetLayer();
            Trace.Assert(index != null, "index != null");
            CodeExpression field = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + unit.GetId().ToString());
            return index.RenderWithArgs(types, indices, field);
        }
        
        /// <summary>
        /// Gives the same member name that the field-reference builders in this class refer to.
        /// </summary>
        protected static String GetVariableName(DataUnit unit)
        {
            return "var" + unit.GetId().ToString();
        }
        
        /// <summary>
        /// Unlike CreateVariableField, this neither checks the layer nor goes through
        /// MapExpression, so it gives the raw field reference.
        /// </summary>
        protected static CodeExpression CreateVariableFieldExpression(DataUnit unit)
        {
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + unit.GetId().ToString());
        }
        
        /// <summary>
        /// Declared type for a unit's field. It is chosen with the same flag order as the reference
        /// methods, so the field type agrees with the branch that reads the field directly.
        /// </summary>
        protected static CodeTypeReference GetVariableTypeReference(DataUnit unit)
        {
            TypeMask mask = unit.GetStyle().ToPositive();
            bool isBoolean = mask.HasPinned();
            if (isBoolean)
            {
                return new CodeTypeReference(typeof(Boolean));
            }
            else
            {
                bool isInteger = mask.HasSized();
                if (isInteger)
                {
                    return new CodeTypeReference(typeof(Int32));
                }
                else
                {
                    bool isDouble = mask.HasOptional();
                    if (isDouble)
                    {
                        return new CodeTypeReference(typeof(Double));
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
        
        /// <summary>
        /// Renders an expression generator in the form that matches a kind mask: Boolean through
        /// RenderAlt, Int32 through RenderNegated, Double through Render5. The generator must
        /// implement IRoundOperator or the cast throws InvalidCastException, and a mask with no
        /// kind flag throws InvalidOperationException. Unlike the unit-based methods, the mask is
        /// used as given and is not made positive here.
        /// </summary>
        protected static CodeExpression GenerateValueByKind(SimulationCodeTypes types, ICodeGenerator expression, TypeMask mask)
        {
            bool isBoolean = mask.HasPinned();
            if (isBoolean)
            {
                return ((IRoundOperator)expression).RenderAlt(types);
            }
            else
            {
                bool isInteger = mask.HasSized();
                if (isInteger)
                {
                    return ((IRoundOperator)expression).RenderNegated(types);
                }
                else
                {
                    bool isDouble = mask.HasOptional();
                    if (isDouble)
                    {
                        return ((IRoundOperator)expression).Render5(types);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }
        
        /// <summary>
        /// Fixed-kind shortcuts for the renderings chosen in GenerateValueByKind: Render5 for the
        /// double form, RenderNegated for the count form and RenderAlt for the flag form.
        /// </summary>
        protected static CodeExpression GenerateValue(SimulationCodeTypes types, ICodeGenerator expression)
        {
            return ((IRoundOperator)expression).Render5(types);
        }
        
        protected static CodeExpression GenerateCountValue(SimulationCodeTypes types, ICodeGenerator expression)
        {
            return ((IRoundOperator)expression).RenderNegated(types);
        }
        
        protected static CodeExpression GenerateFlagValue(SimulationCodeTypes types, ICodeGenerator expression)
        {
            return ((IRoundOperator)expression).RenderAlt(types);
        }
        
        /// <summary>
        /// The writer variants first let the writer build the generator, through CreateExpression
        /// without indices or CreateIndexedExpression with them. They then pass it to the matching
        /// rendering helper.
        /// </summary>
        protected static CodeExpression GenerateIndexedValueByKind(SimulationCodeTypes types, IExpressionWriter writer, TypeMask mask)
        {
            return GenerateValueByKind(types, writer.CreateExpression(types), mask);
        }
        
        protected static CodeExpression GenerateIndexedValueByKind(SimulationCodeTypes types, CodeExpression[] indices, IExpressionWriter writer, TypeMask mask)
        {
            return GenerateValueByKind(types, writer.CreateIndexedExpression(types, indices), mask);
        }
        
        protected static CodeExpression GenerateIndexedValue(SimulationCodeTypes types, IExpressionWriter writer)
        {
            return GenerateValue(types, writer.CreateExpression(types));
        }
        
        protected static CodeExpression GenerateIndexedValue(SimulationCodeTypes types, CodeExpression[] indices, IExpressionWriter writer)
        {
            return GenerateValue(types, writer.CreateIndexedExpression(types, indices));
        }
        
        protected static CodeExpression GenerateIndexedCountValue(SimulationCodeTypes types, IExpressionWriter writer)
        {
            return GenerateCountValue(types, writer.CreateExpression(types));
        }
        
        protected static CodeExpression GenerateIndexedCountValue(SimulationCodeTypes types, CodeExpression[] indices, IExpressionWriter writer)
        {
            return GenerateCountValue(types, writer.CreateIndexedExpression(types, indices));
        }
        
        protected static CodeExpression GenerateIndexedFlagValue(SimulationCodeTypes types, IExpressionWriter writer)
        {
            return GenerateFlagValue(types, writer.CreateExpression(types));
        }
        
        protected static CodeExpression GenerateIndexedFlagValue(SimulationCodeTypes types, CodeExpression[] indices, IExpressionWriter writer)
        {
            return GenerateFlagValue(types, writer.CreateIndexedExpression(types, indices));
        }
    }
}
