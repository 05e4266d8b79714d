/*
 * Emits CodeDom for each unit's value as a field on `this` named "var" plus the unit id, typed
 * bool, int or double by its domain mask, tested in the order pinned, sized, optional. A mask with
 * none of these flags throws InvalidOperationException. The Generate*Expression methods read one
 * indexed element of that field and convert it between the three types with Convert calls.
 * AddVariableField declares the field, and AddVariableStatements defines it and fills every
 * element from an ExpressionArray. The other Add methods only assign elements or interpolation
 * output. When the unit's context has a layer, the element assignments are wrapped in the block
 * that layer declares.
 */
using System;
using System.CodeDom;
using System.Diagnostics;
using Core;
using ModelGraph;
using CodeDomAdapters;
using Model;
using ModelExpressions;

namespace CacheMetricExpressions
{
    /// <summary>
    /// Generates the C Sharp code for the computational units.
    /// </summary>
    public class ExpressionGenerator : CodeGenBase
    {
        /// <summary>
        /// Translate the reference of any unit to the C Sharp expression.
        /// </summary>
        public static CodeExpression VariableReference(DataUnit unit)
        {
            // Returns the whole field with no index applied, so it names the same member that
            // AddVariableField declares.
            return translateUnitReferenceCSharp(unit);
        }

        /// <summary>
        /// Translate the specified unit with the index to the expression of the double type.
        /// </summary>
        public static CodeExpression GenerateExpression(SimulationCodeTypes lang, CodeExpression[] args, DataUnit unit)
        {
            TypeMask dom = ((ArrayValueType)unit.GetStyle().GetDescriptor()).GetDomain();
            if (dom.HasPinned())
            {
                return ConvertHelper.ToDouble(GenerateBoolExpression(lang, args, unit));
            }
            else if (dom.HasSized())
            {
                return ConvertHelper.ToDouble(GenerateIntExpression(lang, args, unit));
            }
            else if (dom.HasOptional())
            {
                return lang.MapExpression(translateUnitWithIndexCSharp(lang, args, unit));
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Translate the specified unit with the index to the expression of the integer type.
        /// </summary>
        public static CodeExpression GenerateIntExpression(SimulationCodeTypes lang, CodeExpression[] args, DataUnit unit)
        {
            TypeMask dom = ((ArrayValueType)unit.GetStyle().GetDescriptor()).GetDomain();
            if (dom.HasPinned())
            {
                return ConvertHelper.ToInt32(GenerateBoolExpression(lang, args, unit));
            }
            else if (dom.HasSized())
            {
                return lang.MapExpression(translateUnitWithIndexCSharp(lang, args, unit));
            }
            else if (dom.HasOptional())
            {
                // The recursion ends here: GenerateExpression reads an optional field directly, so
                // only one Convert.ToInt32 wrapper is added.
                return ConvertHelper.ToInt32(GenerateExpression(lang, args, unit));
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Translate the specified unit with the index to the expression of the boolean type.
        /// </summary>
        public static CodeExpression GenerateBoolExpression(SimulationCodeTypes lang, CodeExpression[] args, DataUnit unit)
        {
            TypeMask dom = ((ArrayValueType)unit.GetStyle().GetDescriptor()).GetDomain();
            if (dom.HasPinned())
            {
                return lang.MapExpression(translateUnitWithIndexCSharp(lang, args, unit));
            }
            else if (dom.HasSized())
            {
                // Converts through GenerateIntExpression, which reads a sized field directly, so
                // the result is Convert.ToBoolean of the stored int.
                return ConvertHelper.ToBoolean(GenerateIntExpression(lang, args, unit));
            }
            else if (dom.HasOptional())
            {
                return ConvertHelper.ToBoolean(GenerateExpression(lang, args, unit));
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        // translate the reference of the unit where the index is specified to C Sharp language
        private static CodeExpression translateUnitWithIndexCSharp(SimulationCodeTypes lang, CodeExpression[] args, DataUnit unit)
        {
            ArrayValueType unitRef = (ArrayValueType)unit.GetStyle().GetDescriptor();
            IExpressionNode index = unitRef.GetIndex();
            // Every element read goes through the index, so a unit without one cannot be read
            // element-wise.
            Trace.Assert(index != null, "index != null");
            // The name must match translateUnitReferenceCSharp and AddVariableField, or the
            // emitted code would refer to a field that was never declared.
            CodeExpression x = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + unit.GetId().ToString());
            // The index renders the element access on the field from args, which holds one
            // expression per index level.
            return index.RenderWithArgs(lang, args, x);
        }

        // declare the field type member for the unit before the model will be computed
        public static void AddVariableField(CodeTypeMemberCollection members, SimulationCodeTypes lang, CodeGenOptions entity, DataUnit unit)
        {
            ArrayValueType unitRef = (ArrayValueType)unit.GetStyle().GetDescriptor();
            IExpressionNode index = unitRef.GetIndex();            
            CodeTypeReference typeRef = translateUnitTypeCSharp(lang, unit);
            // With no index the field keeps the plain scalar type from translateUnitTypeCSharp.
            // Otherwise the index extends that element type to match its shape.
            if (index != null)
            {
                // extend the type reference for the index
                typeRef = index.ResolveType(typeRef);
            }
            CodeMemberField typeMemberField = new CodeMemberField(typeRef, "var" + unit.GetId().ToString());
            members.Add(typeMemberField);
        }

        // define the field for the unit and assign its elements
        public static void AddVariableStatements(CodeStatementCollection members, SimulationCodeTypes lang, CodeGenOptions entity, DataUnit unit, ExpressionArray tmap)
        {
            // Definition must come first. Passing true then makes each element assignment use
            // CreateAssignment rather than CreateAssignmentValue.
            translateUnitDefineCSharp(members, lang, entity, unit);
            translateUnitAssignCSharp(members, lang, entity, unit, tmap, true);
        }

        // assign the elements of the field for the unit at the specified loop level
        public static void AddVariableStatementsFrom(CodeStatementCollection members, SimulationCodeTypes lang, CodeGenOptions entity, int loopLevel, DataUnit unit, ExpressionArray tmap)
        {
            // At loop level 0 every unit is assigned. Inside a loop, only units whose style is not
            // computed are assigned.
            if (loopLevel == 0 || !unit.GetStyle().IsComputed())
            {
                translateUnitAssignCSharp(members, lang, entity, unit, tmap, false);
            }
        }

        // assign the field for unit for the domain
        public static void AddInitialStatements(CodeStatementCollection members, SimulationCodeTypes lang, CodeGenOptions entity, DataUnit unit, ExpressionArray tmap)
        {
            AddVariableStatementsFrom(members, lang, entity, 0, unit, tmap);
        }

        // assign the field for unit the interpolated domain
        public static void AddInitializerStatements(CodeStatementCollection members, SimulationCodeTypes lang, CodeGenOptions entity, DataUnit unit, ExpressionArray tmap)
        {
            // Nothing is emitted when the unit's context has no layer. Otherwise the layer's own
            // assignment statements target the whole field.
            IExpressionNode interp = unit.GetContext().GetLayer();
            if (interp != null)
            {
                members.AddRange(interp.Assign(lang, translateUnitReferenceCSharp(unit)));
            }
        }

        // define the field for the unit for the domain
        private static void translateUnitDefineCSharp(CodeStatementCollection members, SimulationCodeTypes lang, CodeGenOptions entity, DataUnit unit)
        {
            ArrayValueType unitRef = (ArrayValueType)unit.GetStyle().GetDescriptor();
            IExpressionNode index = unitRef.GetIndex();
            // The index is used without a null check, so defining a field requires an indexed
            // unit.
            members.AddRange(index.RenderTyped(lang, translateUnitReferenceCSharp(unit), translateUnitTypeCSharp(lang, unit)));
        }

        // assign the field for unit, within the interpolation block if there is one
        private static void translateUnitAssignCSharp(CodeStatementCollection members, SimulationCodeTypes lang, CodeGenOptions entity, DataUnit unit, ExpressionArray tmap, bool define)
        {
            IExpressionNode interp = unit.GetContext().GetLayer();
            if (interp != null)
            {
                // The layer's declarations form the enclosing block. Element assignments are
                // written into it, and the finished block is appended as a whole.
                StatementBlock block = interp.DeclareAll(lang);
                translateUnitAssignElementsCSharp(block.StatementCollection(), lang, entity, unit, tmap, define);
                members.AddRange(block.ToStatements());
            }
            else
            {
                translateUnitAssignElementsCSharp(members, lang, entity, unit, tmap, define);
            }
        }

        // assign every element of the field for unit
        private static void translateUnitAssignElementsCSharp(CodeStatementCollection members, SimulationCodeTypes lang, CodeGenOptions entity, DataUnit unit, ExpressionArray tmap, bool define)
        {
            ArrayValueType unitRef = (ArrayValueType)unit.GetStyle().GetDescriptor();
            TypeMask dom = unitRef.GetDomain();
            IExpressionNode interp = unit.GetContext().GetLayer();
            IExpressionNode index = unitRef.GetIndex();
            // args has one slot per index level. The leading slots take the layer's parameters and
            // the trailing slots take the element counters. For example, with depth 3, one layer
            // parameter and a two-dimensional tmap, args[0] is the parameter and args[1] and
            // args[2] are the counters.
            CodeExpression[] sourceParams = interp != null ? interp.Parameters() : null;
            CodeExpression[] args = new CodeExpression[index.Depth()];
            if (sourceParams != null)
            {
                Array.Copy(sourceParams, args, sourceParams.Length);
            }
            // The counters start at all zeros. The do-while runs its body before testing, so at
            // least one element is assigned even when tmap reports no dimensions.
            int[] dims = tmap.GetDimensions();
            int[] counters = new int[dims.Length];
            bool done;
            do
            {
                for (int i = 0; i < counters.Length; i++)
                {
                    // Only the trailing counters.Length slots are overwritten on each pass, so the
                    // layer parameters copied in earlier stay in place.
                    args[args.Length - counters.Length + i] = new CodePrimitiveExpression(counters[i]);
                }
                // The tmap element at the current counters builds the value. With a layer present,
                // it is built against the layer's parameters.
                ICodeGenerator translation = sourceParams != null
                    ? tmap.GetElement(counters).CreateIndexedExpression(lang, sourceParams)
                    : tmap.GetElement(counters).CreateExpression(lang);
                CodeExpression target = translateUnitWithIndexCSharp(lang, args, unit);
                // The value is rendered by the variant that matches the field's domain.
                CodeExpression value = translateUnitTranslationCSharp(lang, translation, dom);
                if (define)
                {
                    members.Add(lang.CreateAssignment(target, value));
                }
                else
                {
                    members.Add(lang.CreateAssignmentValue(target, value));
                }
                // Advances the counters like an odometer with the first counter turning fastest.
                // For dims {2,3} the order is {0,0},{1,0},{0,1},{1,1},{0,2},{1,2}. After the last
                // one both counters wrap to 0, position reaches 2 and the loop stops after six
                // assignments.
                int position = 0;
                while (position < counters.Length && ++counters[position] >= dims[position])
                {
                    counters[position++] = 0;
                }
                done = position >= counters.Length;
            }
            while (!done);
        }

        // get the expression for the field for unit
        private static CodeExpression translateUnitReferenceCSharp(DataUnit unit)
        {
            return new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "var" + unit.GetId().ToString());
        }

        // get the type for the field for unit
        private static CodeTypeReference translateUnitTypeCSharp(SimulationCodeTypes lang, DataUnit unit)
        {
            // Uses the same flag order as the Generate*Expression methods, so the declared type
            // agrees with the type those methods read back.
            TypeMask dom = ((ArrayValueType)unit.GetStyle().GetDescriptor()).GetDomain();
            if (dom.HasPinned())
            {
                return lang.MapTypeArgument(new CodeTypeReference(typeof(bool)));
            }
            else if (dom.HasSized())
            {
                return lang.MapTypeArgument(new CodeTypeReference(typeof(int)));
            }
            else if (dom.HasOptional())
            {
                return lang.MapTypeArgument(new CodeTypeReference(typeof(double)));
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        // get the conversion of the translation to specific type
        private static CodeExpression translateUnitTranslationCSharp(SimulationCodeTypes lang, ICodeGenerator translation, TypeMask dom)
        {
            // The translation must implement IRoundOperator or the cast throws. Each domain flag
            // selects a different render method on it, in the same pinned, sized, optional order.
            if (dom.HasPinned())
            {
                return ((IRoundOperator)translation).RenderAlt(lang);
            }
            else if (dom.HasSized())
            {
                return ((IRoundOperator)translation).RenderNegated(lang);
            }
            else if (dom.HasOptional())
            {
                return ((IRoundOperator)translation).Render5(lang);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
    }
}
