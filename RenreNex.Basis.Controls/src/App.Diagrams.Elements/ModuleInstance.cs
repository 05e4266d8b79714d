/*
 * An instance node that reads three children by position and casts each: a shape layer at 0, a
 * port layer at 1 and a description layer at 2.
 */
using App.Diagrams.Links;
using Modifications;

namespace App.Diagrams.Elements
{
	public class ModuleInstance : InstanceNodeBase
	{
		public ModuleInstance (string name) : base (name)
		{
		}

		public override ShapeLayer GetOwner ()
		{
			return (ShapeLayer)Children [0];
		}

		public override PortLayer GetTarget ()
		{
			return (PortLayer)Children [1];
		}

		private DescriptionLayer Description {
			get {
				return (DescriptionLayer)Children [2];
			}
		}
	}
}
