/*
 * Constructor part of NameNode; the key goes unchanged to the base constructor.
 */
namespace App.Diagrams.Nodes {

	public partial class NameNode {

		public NameNode(string key)
			: base(key) {
		}
	}
}
