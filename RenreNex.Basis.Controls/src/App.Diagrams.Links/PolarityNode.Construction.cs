/*
 * Builds a polarity node, passing its key to the base constructor.
 */
namespace App.Diagrams.Links {

	public partial class PolarityNode {

		public PolarityNode(string key)
			: base(key) {
		}
	}
}
