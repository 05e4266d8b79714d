/*
 * Defines two element definitions, each a single instance built in a static constructor together
 * with a fixed array of the containers it depends on. Callers read FullName, DisplayName and
 * Dependencies, and Dependencies hands back that same array on every read.
 */
using App.Selection;
using Modifications;
using Shared;

namespace App.Tabs
{
	/// <summary>
	/// Describes the SFM auxiliary element.
	/// </summary>
	public class AuxiliaryDefinition : ElementDefinition
	{
		/// <summary>
		/// Set once by the static constructor; the private constructor keeps other code from making
		/// more instances.
		/// </summary>
		private static readonly AuxiliaryDefinition instance;
		private static readonly IContainer[] dependencies;

		private AuxiliaryDefinition()
		{
		}

		public override string FullName
		{
			get
			{
				return "RenreNex.SFM.Auxiliary";
			}
		}

		public override string DisplayName
		{
			get
			{
				return "SFM Auxiliary";
			}
		}

		public override IContainer[] Dependencies
		{
			get
			{
				return dependencies;
			}
		}

		/// <summary>
		/// The dependency array reads the Instance members of three other types, so their instances
		/// must exist when this runs.
		/// </summary>
		static AuxiliaryDefinition()
		{
			instance = new AuxiliaryDefinition();
			dependencies = new IContainer[] { LabelDefinition.Instance, ValueDefinition.Instance, Modifications.ArrowStyle.Instance };
		}
	}

	/// <summary>
	/// Describes the SFM boundary element.
	/// </summary>
	public class BoundaryDefinition : ElementDefinition
	{
		private static readonly BoundaryDefinition instance;
		private static readonly IContainer[] dependencies;

		private BoundaryDefinition()
		{
		}

		/// <summary>
		/// Return the single instance of this class.
		/// </summary>
		public static BoundaryDefinition Instance
		{
			get
			{
				return instance;
			}
		}

		public override string FullName
		{
			get
			{
				return "RenreNex.SFM.Boundary";
			}
		}

		public override string DisplayName
		{
			get
			{
				return "SFM Boundary";
			}
		}

		public override IContainer[] Dependencies
		{
			get
			{
				return dependencies;
			}
		}

		static BoundaryDefinition()
		{
			instance = new BoundaryDefinition();
			// Two dependencies, in this order: the shape definition at index 0 and the link
			// definition at index 1.
			dependencies = new IContainer[] { BoundaryShapeDefinition.Instance, BoundaryLinkDefinition.Instance };
		}
	}
}
