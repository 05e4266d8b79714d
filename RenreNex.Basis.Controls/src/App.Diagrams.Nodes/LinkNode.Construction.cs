/*
 * Constructor part of LinkNode; the key goes unchanged to the base constructor.
 */
namespace App.Diagrams.Nodes {

	public partial class LinkNode {

		public LinkNode(string key)
			: base(key) {
		}
	}
}
