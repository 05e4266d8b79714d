/*
 * Defines two small pair structs and an event-args type, plus static helpers that build display
 * text for a node. A node's comment is wrapped in a block comment, with any comment delimiters
 * inside it broken apart. Labels are built from the node's graph text and kind name, falling back
 * to the kind name alone when the graph is null or empty. A null or empty kind name is shown as
 * "?", and a kind name starting with "[<" is moved onto indented lines.
 */
using System;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;

using App.Core;
using App.Adapters;
using App.Events;
using Nodes;

namespace App.TreeNodes {
	public struct SlotPair {
		
		private ModelElement left;
		private TreeNode right;

		public ModelElement Left() {
			return this.left;
		}

		public TreeNode Right() {
			return this.right;
		}

		public SlotPair(ModelElement left, TreeNode right) {
			this.left = left;
			this.right = right;
		}
	}

	public struct CollectionPair {
		
		private ICollection first;
		private ICollection second;

		public ICollection First() {
			return this.first;
		}

		public ICollection Second() {
			return this.second;
		}

		public CollectionPair(ICollection first, ICollection second) {
			this.first = first;
			this.second = second;
		}
	}
	
	public class ItemEventArgs2: EventArgs {

		private INodeObservable item;

		public INodeObservable Item() {
			return this.item;
		}

		public ItemEventArgs2(INodeObservable item) {
			this.item = item;
		}
	}

	public class CommentFormatter {

		public static string FormatComment(INodeObservable node) {
			return FormatCommentText(node.GetComment());
		}

		public static string FormatCommentText(string text) {

			if (text == null) {
				return null;
			}

			if (text.Length == 0) {
				return null;
			}

			if (text.Length > 64) {
				return "/*\r\n" + EscapeCommentText(text) + "\r\n*/";
			}

			return "/* " + EscapeCommentText(text) + " */";
		}

		/// <summary>
		/// Returns null when the node has no graph, rather than an empty string.
		/// </summary>
		public static string GetDescription(INodeObservable node) {

			if (node.GetGraph() != null) {
				return node.GetGraph().ToString();
			}

			return null;
		}

		/// <summary>
		/// Falls back to the bare type name when there is no graph or it is empty; otherwise the
		/// label is "text (type)".
		/// </summary>
		public static string GetTypeLabel(INodeObservable node) {

			if (node.GetGraph() == null) {
				return FormatTypeName(node.GetKindName());
			}

			if (node.GetGraph().IsEmpty()) {
				return FormatTypeName(node.GetKindName());
			}

			return node.GetGraph().ToString() + " (" + FormatTypeName(node.GetKindName()) + ")";
		}

		/// <summary>
		/// Same rule as GetTypeLabel, but the prefix comes from ToGraphString() instead of ToString().
		/// </summary>
		public static string GetLabelWithType(INodeObservable node) {

			if (node.GetGraph() == null) {
				return FormatTypeName(node.GetKindName());
			}

			if (node.GetGraph().IsEmpty()) {
				return FormatTypeName(node.GetKindName());
			}

			return node.GetGraph().ToGraphString() + " (" + FormatTypeName(node.GetKindName()) + ")";
		}

		private static string EscapeCommentText(string text) {

			return Regex.Replace(Regex.Replace(text, @"\*/", "* /"), @"/\*", "/ *");
		}

		private static string FormatTypeName(string text) {

			if (text == null || text == "") {
				return "?";
			}

			return IndentAttributeLines(text);
		}

		/// <summary>
		/// Splits on "\r\n" before "\n" so Windows line endings split only once. For
		/// "[&lt;A&gt;]\nB" the result is "\n  [&lt;A&gt;]\n  B". The leading newline moves the
		/// block below any label text, and each line is indented two spaces.
		/// </summary>
		private static string IndentAttributeLines(string text) {

			if (text.StartsWith("[<")) {
				string[] lines = text.Split(new string[] {"\r\n", "\n"}, StringSplitOptions.None);
				StringBuilder builder = new StringBuilder();
				builder.Append("\n");
				for (int index = 0; index < lines.Length; index++) {
					if (index > 0) {
						builder.Append('\n');
					}
					builder.Append("  ");
					builder.Append(lines[index]);
				}
				return builder.ToString();
			}

			return text;
		}
	}
}
