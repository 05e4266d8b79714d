/*
 * A node builds one child model per child definition of its ModelDefinition, in the same order.
 * Reset, XML writing and XML reading all pass through to these children. Reading offers each
 * element to the children in turn and falls back to the base only when none accepts it.
 */
namespace App.Model {

public abstract partial class CompositeModel: RefNodes.RefNode {

		public ChildModel[] GetChildren() {
			return children;
		}

		protected CompositeModel(string name):
			base(name) {
			ModelDefinition definition = GetDefinition() as ModelDefinition;
			ChildDefinition[] definitions = (definition==null)?null:definition.GetDefinitions();
			// Without a ModelDefinition or its definitions, children stays null and every override
			// skips the children.
			if (definitions!=null) {
				children = new ChildModel[definitions.Length];
				for (int index=0; index<definitions.Length; index++) {
					children[index] = definitions[index].Create();
				}
			}
		}

		public override void Reset() {
			base.Reset();
			if (children!=null) {
				foreach (ChildModel child in children) {
					child.Reset();
				}
			}
		}

		public override void WriteContent(System.Xml.XmlWriter writer) {
			base.WriteContent(writer);
			if (children!=null) {
				foreach (ChildModel child in children) {
					child.Write(writer);
				}
			}
		}

		public override bool ReadElement(System.Xml.XmlReader reader) {
			if (children!=null) {
				foreach (ChildModel child in children) {
					if (child.Read(reader)) {
						return true;
					}
				}
			}
			return base.ReadElement(reader);
		}

}

}
