/*
 * Overrides the SimulationCodeTypes mappings so that CodeDom output works through
 * Simulation.Qualeto.Basic.Ref values. Type arguments are wrapped in Ref, base types in Eventive,
 * and declaring types are qualified with "Basic". The fixed type getters return the matching
 * Ref<T>. The statement and expression builders emit calls on RefModule: Create for an initial
 * assignment, Write for a later assignment and Read for a read. The result of each call is applied
 * to an argument named run or point, so the generated method must declare parameters with those
 * names.
 */
using System.CodeDom;
using ModelGraph;

namespace CodeDomAdapters
{
	/// <summary>
	/// Maps every model value type to a Simulation.Qualeto.Basic.Ref of that type, so generated code
	/// holds mutable references and reads or writes them through RefModule.
	/// </summary>
	public class RefTypeGenerator : SimulationCodeTypes
	{
		[System.Runtime.CompilerServices.SpecialName]
		public override bool IsNullable ()
		{
			return false;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override bool IsArray ()
		{
			return true;
		}

		/// <summary>
		/// Returns the reference unchanged; only type arguments, base types and declaring types are
		/// rewritten.
		/// </summary>
		public override CodeTypeReference MapTypeReference (CodeTypeReference ttref)
		{
			return ttref;
		}

		public override CodeTypeReference MapTypeArgument (CodeTypeReference ttref)
		{
			// For example, a double type argument becomes Simulation.Qualeto.Basic.Ref<double>.
			return new CodeTypeReference ("Simulation.Qualeto.Basic.Ref", ttref);
		}

		public override CodeTypeReference MapBaseType (CodeTypeReference ttref)
		{
			return new CodeTypeReference ("Simulation.Qualeto.Eventive", ttref);
		}

		public override CodeTypeReference MapDeclaringType (CodeTypeReference ttref)
		{
			return QualifyTypeName (ttref, "Basic");
		}

		/// <summary>
		/// This is an array of refs, not a ref to an array, so each element is its own
		/// Ref&lt;double&gt;.
		/// </summary>
		public override CodeTypeReference DoubleArrayType ()
		{
			return new CodeTypeReference (typeof (global::Simulation.Qualeto.Basic.Ref<double>[]));
		}

		public override CodeTypeReference BooleanType ()
		{
			return new CodeTypeReference (typeof (global::Simulation.Qualeto.Basic.Ref<bool>));
		}

		public override CodeTypeReference Int32Type ()
		{
			return new CodeTypeReference (typeof (global::Simulation.Qualeto.Basic.Ref<int>));
		}

		public override CodeTypeReference DoubleType ()
		{
			return new CodeTypeReference (typeof (global::Simulation.Qualeto.Basic.Ref<double>));
		}

		public override CodeTypeReference IntSamplingStatsType ()
		{
			return new CodeTypeReference (typeof (global::Simulation.Qualeto.Basic.Ref<global::Simulation.Qualeto.SamplingStats<int>>));
		}

		public override CodeTypeReference DoubleSamplingStatsType ()
		{
			return new CodeTypeReference (typeof (global::Simulation.Qualeto.Basic.Ref<global::Simulation.Qualeto.SamplingStats<double>>));
		}

		public override CodeTypeReference IntTimingStatsType ()
		{
			return new CodeTypeReference (typeof (global::Simulation.Qualeto.Basic.Ref<global::Simulation.Qualeto.TimingStats<int>>));
		}

		public override CodeTypeReference DoubleTimingStatsType ()
		{
			return new CodeTypeReference (typeof (global::Simulation.Qualeto.Basic.Ref<global::Simulation.Qualeto.TimingStats<double>>));
		}

		public override CodeTypeReference StringType ()
		{
			return new CodeTypeReference (typeof (global::Simulation.Qualeto.Basic.Ref<string>));
		}

        /// <summary>
        /// Emits `target = RefModule.Create(value).Invoke.Invoke(run)`, which stores a newly
        /// created Ref in the target.
        /// </summary>
        public override CodeStatement CreateAssignment (
            CodeExpression target, CodeExpression value)
        {
            CodeMethodInvokeExpression createCall =
                new CodeMethodInvokeExpression (
                    new CodeTypeReferenceExpression (
                        typeof (global::Simulation.Qualeto.Basic.RefModule)),
                    "Create", value);
            CodeExpression runArg =
                new CodeArgumentReferenceExpression ("run");
            CodeExpression created =
                new CodeMethodInvokeExpression (
                    new CodePropertyReferenceExpression (
                        createCall, "Invoke"),
                    "Invoke",
                    runArg);
            return new CodeAssignStatement (target, created);
        }

        /// <summary>
        /// Emits the statement `RefModule.Write(value, target).Invoke.Invoke(point)`, with value
        /// first; the target is not reassigned.
        /// </summary>
        public override CodeStatement CreateAssignmentValue (
            CodeExpression target, CodeExpression value)
        {
            CodeMethodInvokeExpression writeCall =
                new CodeMethodInvokeExpression (
                    new CodeTypeReferenceExpression (
                        typeof (global::Simulation.Qualeto.Basic.RefModule)),
                    "Write", value, target);
            CodeExpression pointArg =
                new CodeArgumentReferenceExpression ("point");
            return new CodeExpressionStatement (
                new CodeMethodInvokeExpression (
                    new CodePropertyReferenceExpression (
                        writeCall, "Invoke"),
                    "Invoke",
                    pointArg));
        }

        /// <summary>
        /// Emits `RefModule.Read(target).Invoke.Invoke(point)`, so the expression yields the value
        /// held at point.
        /// </summary>
        public override CodeExpression MapExpression (
            CodeExpression target)
        {
            CodeMethodInvokeExpression readCall =
                new CodeMethodInvokeExpression (
                    new CodeTypeReferenceExpression (
                        typeof (global::Simulation.Qualeto.Basic.RefModule)),
                    "Read", target);
            CodeExpression pointArg =
                new CodeArgumentReferenceExpression ("point");
            return new CodeMethodInvokeExpression (
                new CodePropertyReferenceExpression (
                    readCall, "Invoke"),
                "Invoke",
                pointArg);
        }

        /// <summary>
        /// Returns the Read call as is, without applying it to point.
        /// </summary>
        public override CodeExpression MapExpressionValue (
            CodeExpression target)
        {
            CodeMethodInvokeExpression readCall =
                new CodeMethodInvokeExpression (
                    new CodeTypeReferenceExpression (
                        typeof (global::Simulation.Qualeto.Basic.RefModule)),
                    "Read", target);
            return readCall;
        }
    }
}
