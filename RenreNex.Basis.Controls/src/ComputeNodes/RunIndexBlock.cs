using System.CodeDom;
using Core;
using ModelGraph;
using CodeDomAdapters;
using CacheMetricExpressions;
using CacheHoldingMetrics;
using App.CodeGeneration;
using Model;
using Expressions;
using CodeGenerator = CodeDomAdapters.CodeGenerator;

namespace ComputeNodes
{
	/// <summary>The run index of the simulation experiment.</summary>
	public class RunIndexBlock : ComputeNodeBase
	{
		/// <summary>The data unit associated with the entity.</summary>
		protected DataUnit _name;
		
		/// <summary>Initializes a new instance.</summary>
		public RunIndexBlock ()
		{
			// A null name marks an unbound run index. CreateBoundBlock and CreateForContext build
			// bound copies through the private constructor.
			_name = null;
		}
		
		private RunIndexBlock (DataUnit name)
		{
			_name = name;
		}
		
		/// <summary>Create the generator bound to the specified data unit.</summary>
		public override CodeGenerator Append (DataUnit unit)
		{
			return new RunIndexBlock (unit);
		}
		
		/// <summary>Create a copy for the specified data unit.</summary>
		public override CodeGenerator Prepend (DataUnit unit)
		{
			return new RunIndexBlock (unit);
		}
		
		/// <summary>Get the type of the entity.</summary>
		public override Marker ToDescriptor ()
		{
			// Always typed SizedNested with nothing to validate, so input and output types always
			// agree.
			return new Marker (TypeMask.SizedNested);
		}
		
		/// <summary>Check and get the type of the entity.</summary>
		public override Marker ToReference ()
		{
			return new Marker (TypeMask.SizedNested);
		}
		
		/// <summary>Return the script expression.</summary>
		public override string Translate (string tag)
		{
			// The tag is unused because the run index depends on no other entity, so no Bind is
			// needed.
			return "simulation.Return(TranslationOptionModule.RunIndex())";
		}
		
		/// <summary>Create the code generator for the expression.</summary>
		public override ICodeGenerator CreateExpression (SimulationCodeTypes types)
		{
			// Both factories ignore types and args, since the run index takes no operands.
			return new RunIndexBlock.RunIndexAccessor (_name);
		}
		
		/// <summary>Create the code generator for the expression with the specified arguments.</summary>
		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes types, CodeExpression[] args)
		{
			return new RunIndexBlock.RunIndexAccessor (_name);
		}
		
		/// <summary>Generate the member declarations.</summary>
		public override void EmitMember (CodeTypeMemberCollection decls, SimulationCodeTypes types, CodeGenOptions options)
		{
		}
		
		/// <summary>Generate the statements.</summary>
		public override void EmitStatements (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options)
		{
		}
		
		/// <summary>Generate the statements at the specified index.</summary>
		public override void EmitStatementsAt (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options, int size)
		{
		}
		
		/// <summary>Generate the initialization statements.</summary>
		public override void EmitInitialization (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options)
		{
		}
		
		/// <summary>Generate the final statements.</summary>
		public override void EmitFinalization (CodeStatementCollection main, SimulationCodeTypes types, CodeGenOptions options)
		{
		}
		
		/// <summary>Return the string representation.</summary>
		public override string ToString ()
		{
			return "runIndex";
		}
		
		/// <summary>Create the definition.</summary>
		public override Expression GetStatements ()
		{
			return new RunIndex ();
		}
		
		/// <summary>Represents a writer of the model's code for C# language.</summary>
		protected class RunIndexAccessor : IRoundOperator, ICodeGenerator
		{
			private readonly DataUnit _unit;

			/// <summary>Create a new writer.</summary>
			public RunIndexAccessor (DataUnit unit)
			{
				this._unit = unit;
			}
			
			/// <summary>Generate the expression.</summary>
			public virtual CodeExpression Render5 (SimulationCodeTypes types)
			{
				// The run index is converted to double here, returned unconverted by RenderNegated
				// and converted to boolean by RenderAlt.
				return ConvertHelper.ToDouble (RunIndexGenerator.GenerateRunIndex (this._unit));
			}
			
			/// <summary>Generate the expression.</summary>
			public virtual CodeExpression RenderNegated (SimulationCodeTypes types)
			{
				return RunIndexGenerator.GenerateRunIndex (this._unit);
			}
			
			/// <summary>Generate the expression.</summary>
			public virtual CodeExpression RenderAlt (SimulationCodeTypes types)
			{
				return ConvertHelper.ToBoolean (RunIndexGenerator.GenerateRunIndex (this._unit));
			}
		}
	}
}
