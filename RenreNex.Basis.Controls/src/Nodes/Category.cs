/*
 * Maps each StorageState value to one of thirteen static Category objects, each built with
 * Template.Default as its owner and a StyleCategory value as its parent. FromKind does the lookup,
 * and GetOwner and GetParent return the two references the constructor stored, which nothing in
 * the class changes afterwards.
 */
namespace Nodes
{
	using App.Adapters;
	using App.Core;
	using Core;
	using Wrappers;

	using System;
	using System.Runtime.CompilerServices;
	using IRecordSource = App.Adapters.IRecordSource;

	/// <summary>
	/// Pairs a template with a style category; one shared instance exists per storage state.
	/// </summary>
	public class Category : IOwnership
	{
		private IRecordSource owner;

		private IRecordView parent;

		/// <summary>
		/// Neither argument is checked for null, so a null owner or parent is stored as given and
		/// later returned by the getters.
		/// </summary>
		public Category(IRecordSource owner, IRecordView parent)
		{
			this.owner = owner;
			this.parent = parent;
		}

		[SpecialName]
		public IRecordSource GetOwner()
		{
			return this.owner;
		}

		[SpecialName]
		public IRecordView GetParent()
		{
			return this.parent;
		}

		/// <summary>
		/// Returns shared static instances, so callers must not treat the result as owned. An
		/// unlisted kind throws.
		/// </summary>
		public static Category FromKind(StorageState kind)
		{
			// Each case returns the same static field on every call, so
			// FromKind(StorageState.Body) twice yields the same object, and reference equality
			// between results matches equality of kinds.
			switch (kind)
			{
			case StorageState.Title:
				return Category.title;
			case StorageState.Subtitle:
				return Category.subtitle;
			case StorageState.Body:
				return Category.body;
			case StorageState.Footnote:
				return Category.footnote;
			case StorageState.Caption:
				return Category.caption;
			case StorageState.Heading:
				return Category.heading;
			case StorageState.Label:
				return Category.label;
			case StorageState.Tooltip:
				return Category.tooltip;
			case StorageState.Banner:
				return Category.banner;
			case StorageState.Notice:
				return Category.notice;
			case StorageState.Summary:
				return Category.summary;
			case StorageState.Legend:
				return Category.legend;
			case StorageState.Footer:
				return Category.footer;
			// Reached by any StorageState value outside the thirteen cases, including an integer
			// cast to StorageState that names no member; string concatenation puts the value's
			// ToString text into the message.
			default:
				throw new ArgumentException("Unknown category: " + kind);
			}
		}

		/// <summary>
		/// These fields depend on Template.Default and the StyleCategory statics, which are
		/// initialised when their own types are first used.
		/// </summary>
		private static Category title = new Category(Template.Default, StyleCategory.TextTitle);

		private static Category subtitle = new Category(Template.Default, StyleCategory.TextSubtitle);

		private static Category body = new Category(Template.Default, StyleCategory.TextBody);

		private static Category footnote = new Category(Template.Default, StyleCategory.TextFootnote);

		private static Category caption = new Category(Template.Default, StyleCategory.TextCaption);

		private static Category heading = new Category(Template.Default, StyleCategory.TextHeading);

		private static Category label = new Category(Template.Default, StyleCategory.TextLabel);

		private static Category tooltip = new Category(Template.Default, StyleCategory.TextTooltip);

		private static Category banner = new Category(Template.Default, StyleCategory.TextBanner);

		private static Category notice = new Category(Template.Default, StyleCategory.TextNotice);

		private static Category summary = new Category(Template.Default, StyleCategory.TextSummary);

		private static Category legend = new Category(Template.Default, StyleCategory.TextLegend);

		/// <summary>
		/// These initialisers run in textual order before the first use of Category's statics, so
		/// every field is set before FromKind can read it.
		/// </summary>
		private static Category footer = new Category(Template.Default, StyleCategory.TextFooter);
	}
}
