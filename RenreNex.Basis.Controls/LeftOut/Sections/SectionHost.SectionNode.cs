/*
 * Keeps a section node's title in step with its formatted path plus a ".(section)" suffix, and
 * replaces the stored title only when it differs.
 */
namespace Sections;

public abstract partial class SectionHost : SectionOwner {
	protected abstract class SectionNode : TreeNodeBase {
		[System.Runtime.CompilerServices.SpecialName]
		public override string Title() {
			return aay;
		}

		private string BuildTitle() {
			return string.Concat(PathFormatter.B(base.m().D()), ".(section)");
		}

		internal void Refresh() {
			this.SetTitle(BuildTitle());
		}

		private void SetTitle(string title) {
			// An unchanged title skips both k() and L().
			if (aay != title) {
				k();
				aay = title;
				L();
			}
		}
	}
}
