/*
 * Defines the abstract contract for objects that write members and statements into a
 * System.CodeDom graph for a given SimulationCodeTypes and CodeGenOptions. Subclasses supply every
 * emit step and conversion. The base class gives neutral defaults for the optional hooks. Static
 * helpers turn an Expression or a DataUnit into a concrete generator and pass null through as
 * null, so calls can be chained without checks. Two DEBUG-only helpers attach comment lines to
 * generated members.
 */
using System.CodeDom;
using System.Diagnostics;
using Core;
using ModelGraph;

namespace CodeDomAdapters
{
    public abstract class CodeGenerator : IExpressionWriter, CountOptions<DataUnit>
    {
        protected CodeGenerator()
        {
        }

        public abstract CodeGenerator Append(DataUnit unit);

        public abstract CodeGenerator Prepend(DataUnit unit);

        public abstract DynamicValue CreateHandle();

        public abstract Marker ToDescriptor();

        public abstract Marker ToReference();

        public abstract string Translate(string text);

        public abstract ICodeGenerator CreateExpression(SimulationCodeTypes types);

        public abstract ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] indices);

        // Return the expression

        public abstract Expression GetStatements();

        public abstract void EmitMember(
            CodeTypeMemberCollection members,
            SimulationCodeTypes varEnumerable,
            CodeGenOptions m);

        public abstract void EmitStatements(
            CodeStatementCollection ss,
            SimulationCodeTypes varEnumerable,
            CodeGenOptions m);

        public abstract void EmitStatementsAt(
            CodeStatementCollection ss,
            SimulationCodeTypes varEnumerable,
            CodeGenOptions m,
            int index);

        public abstract void EmitInitialization(
            CodeStatementCollection ss,
            SimulationCodeTypes varEnumerable,
            CodeGenOptions m);

        public abstract void EmitFinalization(
            CodeStatementCollection ss,
            SimulationCodeTypes varEnumerable,
            CodeGenOptions m);

        /// <summary>
        /// Defaults to true, so a subclass is emitted unless it overrides this.
        /// </summary>
        public virtual bool ShouldEmit()
        {
            return true;
        }

        /// <summary>
        /// Optional hook that takes the same arguments as the other emit steps; the base adds
        /// nothing to ss.
        /// </summary>
        public virtual void EmitPrologue(
            CodeStatementCollection ss,
            SimulationCodeTypes varEnumerable,
            CodeGenOptions m)
        {
            // Do nothing by default
        }

        /// <summary>
        /// A null generator yields null instead of throwing; otherwise the result is the
        /// generator's GetStatements value.
        /// </summary>
        public static Expression Unwrap(CodeGenerator info)
        {
            if (info == null)
            {
                return null;
            }
            else
            {
                return info.GetStatements();
            }
        }

        /// <summary>
        /// Lets an Expression be passed wherever a CodeGenerator is expected; null converts to null
        /// rather than to a wrapper holding null.
        /// </summary>
        public static implicit operator CodeGenerator(Expression expression)
        {
            if (expression == null)
            {
                return null;
            }
            else
            {
                return new ComputeNodes.IExpressionEmitter(expression);
            }
        }

        /// <summary>
        /// The same unit is passed as both constructor arguments of RootComputation. WrapChild
        /// below differs by building a ReferenceComputation from the single unit.
        /// </summary>
        public static CodeGenerator WrapRoot(DataUnit unit)
        {
            if (unit == null)
            {
                return null;
            }
            else
            {
                return new App.Blocks.RootComputation(unit, unit);
            }
        }

        public static CodeGenerator WrapChild(DataUnit unit)
        {
            if (unit == null)
            {
                return null;
            }
            else
            {
                return new App.Blocks.ReferenceComputation(unit);
            }
        }

        /// <summary>
        /// This method and the next two are neutral defaults: no weight, no depth and no pending
        /// changes unless a subclass overrides them.
        /// </summary>
        public virtual double? GetWeightOrNull()
        {
            return null;
        }

        public virtual int? GetDepthOrNull()
        {
            return null;
        }

        public virtual bool HasPendingChanges()
        {
            return false;
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method and the next, including their
        /// arguments, are dropped when the calling code is compiled without DEBUG, so generated
        /// members carry these comments only in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        protected static void AddComment(CodeTypeMember member, string text)
        {
            member.Comments.Add(new CodeCommentStatement(text));
        }

        [Conditional("DEBUG")]
        protected static void AddFieldComment(CodeMemberField field, string text)
        {
            field.Comments.Add(new CodeCommentStatement(text));
        }
    }
}
