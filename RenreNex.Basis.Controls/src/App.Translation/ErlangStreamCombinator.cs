namespace App.Translation
{
    using System;
    using System.CodeDom;
    using App.CodeGeneration;
    using App.Evaluation;
    using App.Expressions;
    using App.Generators;
    using CacheMetricExpressions;
    using CodeDomAdapters;
    using global::Core;
    using global::ModelGraph;
    using CodeGenerator = global::CodeDomAdapters.CodeGenerator;

    /// <summary>
    /// Represents an Erlang stream expression.
    /// </summary>
    public class ErlangStreamCombinator : ComputeNodeBase
    {
        private readonly DataUnit unit;

        private readonly Expression first;

        private readonly Expression second;

        /// <summary>
        /// Constructs the expression bound to the data unit.
        /// </summary>
        /// <param name="unit">The data unit.</param>
        /// <param name="first">The distribution parameter.</param>
        /// <param name="second">The distribution parameter.</param>
        protected ErlangStreamCombinator(DataUnit unit, Expression first, Expression second)
        {
            this.unit = unit;
            this.first = first;
            this.second = second;
        }

        /// <summary>
        /// Constructs the expression.
        /// </summary>
        /// <param name="first">The distribution parameter.</param>
        /// <param name="second">The distribution parameter.</param>
        public ErlangStreamCombinator(Expression first, Expression second)
        {
            // A null unit is what ChooseStream takes as "not bound", so it always returns the real
            // ErlangStream.
            this.unit = null;
            this.first = first;
            this.second = second;
        }

        /// <summary>
        /// Dispatches the data unit.
        /// </summary>
        /// <param name="unit">The data unit.</param>
        public override CodeGenerator Append(DataUnit unit)
        {
            // The node's own parameters are not used here. Only the given unit is appended to an
            // empty stream.
            return new EmptyStream().Append(unit);
        }

        /// <summary>
        /// Transforms the parameters for the data unit.
        /// </summary>
        /// <param name="unit">The data unit.</param>
        public override CodeGenerator Prepend(DataUnit unit)
        {
            // This returns a new node bound to the unit, with both parameters passed through
            // Gradient. The current node keeps its null or previous unit.
            return new ErlangStreamCombinator(unit, this.first.Gradient(unit), this.second.Gradient(unit));
        }
        
        private TypeMask GetCombinedMask(TypeMask a, TypeMask b)
        {
            if (TypeMask.IsOptional(a) && TypeMask.IsOptional(b))
            {
                return TypeMask.TypedFull;
            }
            else
            {
                // Mismatched arguments produce an error mask rather than an exception, so vector
                // combination can carry on and report the error later.
                return CounterDefaults.Error;
            }
        }
        
        /// <summary>
        /// This is the strict counterpart of GetCombinedMask. It accepts the same input but throws
        /// an InvalidTermException that names the offending argument instead of returning an error
        /// mask.
        /// </summary>
        private TypeMask GetCheckedMask(TypeMask a, TypeMask b)
        {
            if (TypeMask.IsOptional(a) && TypeMask.IsOptional(b))
            {
                return TypeMask.TypedFull;
            }
            else if (TypeMask.IsOptional(a))
            {
                // The first argument is tested before the second. When both fail, the first is
                // reported and the second is not checked.
                throw new InvalidTermException(this.second, "Expected the second argument to be a scalar expression");
            }
            else
            {
                throw new InvalidTermException(this.first, "Expected the first argument to be a scalar expression");
            }
        }

        /// <summary>
        /// Return the marker of the expression type.
        /// </summary>
        public override Marker ToDescriptor()
        {
            // Simplify is applied before reading the options, whereas CombineScalars uses
            // Normalize.
            return new Marker(this.GetCombinedMask(this.first.Simplify().Options(), this.second.Simplify().Options()));
        }

        /// <summary>
        /// Return the marker of the expression type.
        /// </summary>
        public override Marker ToReference()
        {
            return new Marker(this.GetCheckedMask(this.first.Normalize().Options(), this.second.Normalize().Options()));
        }

        /// <summary>
        /// Return the target code.
        /// </summary>
        /// <param name="parentApply">The parent function application.</param>
        public override string Translate(string parentApply)
        {
            // The braces are doubled so string.Format leaves them literal in the script. The first
            // parameter is bound in the outer function, so it is evaluated before the second. Its
            // value reaches ErlangStream as m1, ahead of m2.
            return string.Format(
                "simulation.Bind({0}, function(m1) {{\n  return simulation.Bind({1}, function(m2) {{\n    return simulation.Return (TranslationOptionModule.ErlangStream(m1, m2));\n  }})\n}})",
                this.first.Describe(parentApply),
                this.second.Describe(parentApply));
        }

        /// <summary>
        /// Return the code generator.
        /// </summary>
        /// <param name="context">The compilation context.</param>
        public override ICodeGenerator CreateExpression(SimulationCodeTypes context)
        {
            return new StreamCodeBuilder(this, context);
        }

        /// <summary>
        /// Return the code generator.
        /// </summary>
        /// <param name="context">The compilation context.</param>
        /// <param name="parameters">The compilation parameters.</param>
        public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes context, CodeExpression[] parameters)
        {
            return new StreamCodeBuilder(this, context, parameters);
        }

        /// <summary>
        /// Generates the type members.
        /// </summary>
        /// <param name="code">The code type members.</param>
        /// <param name="context">The compilation context.</param>
        /// <param name="commands">The compilation options.</param>
        public override void EmitMember(CodeTypeMemberCollection code, SimulationCodeTypes context, CodeGenOptions commands)
        {
        }

        /// <summary>
        /// Generates the statements.
        /// </summary>
        /// <param name="definitions">The code definitions.</param>
        /// <param name="context">The compilation context.</param>
        /// <param name="commands">The compilation options.</param>
        public override void EmitStatements(CodeStatementCollection definitions, SimulationCodeTypes context, CodeGenOptions commands)
        {
        }

        /// <summary>
        /// Generates the statements.
        /// </summary>
        /// <param name="definitions">The code definitions.</param>
        /// <param name="context">The compilation context.</param>
        /// <param name="commands">The compilation options.</param>
        /// <param name="parentApply">The parent function application.</param>
        public override void EmitStatementsAt(CodeStatementCollection definitions, SimulationCodeTypes context, CodeGenOptions commands, int parentApply)
        {
        }

        /// <summary>
        /// Generates the initialization statements.
        /// </summary>
        /// <param name="definitions">The code definitions.</param>
        /// <param name="context">The compilation context.</param>
        /// <param name="commands">The compilation options.</param>
        public override void EmitInitialization(CodeStatementCollection definitions, SimulationCodeTypes context, CodeGenOptions commands)
        {
        }

        /// <summary>
        /// Generates the cleanup statements.
        /// </summary>
        /// <param name="definitions">The code definitions.</param>
        /// <param name="context">The compilation context.</param>
        /// <param name="commands">The compilation options.</param>
        public override void EmitFinalization(CodeStatementCollection definitions, SimulationCodeTypes context, CodeGenOptions commands)
        {
        }

        /// <summary>
        /// Return the stream expression.
        /// </summary>
        public override Expression GetStatements()
        {
            // A null unit means the node came from the public constructor and is not bound to any
            // data unit, so it still yields the real stream. Only a node bound to an init unit
            // yields an empty stream.
            if (this.unit == null || !this.unit.IsInitUnit())
            {
                return new ErlangStream(this.first, this.second);
            }
            else
            {
                return new EmptyStreamExpression();
            }
        }

        /// <summary>
        /// Return the string representation.
        /// </summary>
        public override string ToString()
        {
            // The null-conditional operators keep ToString from throwing when a parameter is null.
            // A null part prints as nothing between the separators, for example "Stream.erlang(,
            // x)".
            return string.Concat("Stream.erlang(", this.first?.ToString(), ", ", this.second?.ToString(), ")");
        }

        /// <summary>
        /// It represents the code generator for a sample from the stream.
        /// </summary>
        protected class StreamCodeBuilder : CodeStreamBase, ICodeGenerator
        {
            private global::CacheMetricExpressions.IRoundOperator a;
            private global::CacheMetricExpressions.IRoundOperator A;
            /// <summary>
            /// Creates a new code generator.
            /// </summary>
            /// <param name="stream">The stream expression.</param>
            /// <param name="context">The compilation context.</param>
            public StreamCodeBuilder(ErlangStreamCombinator stream, SimulationCodeTypes context)
            {
                // A receives the first parameter and a the second. CreateErlangMapCall takes them
                // in that order, so swapping them swaps the distribution arguments. The cast
                // throws InvalidCastException if the created expression is not an IRoundOperator.
                this.A = (IRoundOperator)stream.first.CreateExpression(context);
                this.a = (IRoundOperator)stream.second.CreateExpression(context);
            }
            
            /// <summary>
            /// Creates a new code generator.
            /// </summary>
            /// <param name="stream">The stream expression.</param>
            /// <param name="context">The compilation context.</param>
            /// <param name="parameters">The compilation parameters.</param>
            public StreamCodeBuilder(ErlangStreamCombinator stream, SimulationCodeTypes context, CodeExpression[] parameters)
            {
                // Both parameters get the same parameters array, so they are indexed alike.
                this.A = (IRoundOperator)stream.first.CreateIndexedExpression(context, parameters);
                this.a = (IRoundOperator)stream.second.CreateIndexedExpression(context, parameters);
            }
            
            /// <summary>
            /// Return the code of the sample from the stream.
            /// </summary>
            /// <param name="context">The compilation context.</param>
            public virtual CodeExpression GetInitExpression(SimulationCodeTypes context)
            {
                return ErlangMapCodeBuilder.CreateErlangMapCall(context, this.A, this.a);
            }
        }
    }
}
