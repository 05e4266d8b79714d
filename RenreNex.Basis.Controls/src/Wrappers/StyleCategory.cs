/*
 * Defines a fixed set of thirteen style categories. Each is an IndexPair whose count is a distinct
 * id from 1 to 13 and whose capacity is the number of style slots it holds. Each is paired with a
 * lookup that maps a ChannelState to a slot index. The nested maps accept different subsets of
 * states and throw ArgumentException for the rest, so the map decides which style properties a
 * category supports. Every index a map returns lies below the capacity of the category using it.
 */
namespace Wrappers
{
	using App.Adapters;
	using App.Core;
	using Core;
	using Nodes;

	using System;
	using System.Reflection;
	using System.Runtime.CompilerServices;

	public class StyleCategory : IndexPair, IRecordView, ICounter
	{
		/// <summary>
		/// Capacity must equal the map's style count: TextTitle has 9 slots, and TextStyleMap
		/// returns 0 to 8.
		/// </summary>
		public static readonly StyleCategory TextTitle = new StyleCategory(1, 9, new TextStyleMap());

		public static readonly StyleCategory TextSubtitle = new StyleCategory(2, 7, new BasicStyleMap());

		public static readonly StyleCategory TextBody = new StyleCategory(3, 9, new PolarityStyleMap());

		public static readonly StyleCategory TextFootnote = new StyleCategory(4, 8, new LoopStyleMap());

		public static readonly StyleCategory TextCaption = new StyleCategory(5, 3, new ArrowStyleMap());

		/// <summary>
		/// TextHeading through TextFooter all use the GeneralStyleMap layout, but each has its own
		/// instance.
		/// </summary>
		public static readonly StyleCategory TextHeading = new StyleCategory(6, 17, new GeneralStyleMap());

		public static readonly StyleCategory TextLabel = new StyleCategory(7, 17, new GeneralStyleMap());

		public static readonly StyleCategory TextTooltip = new StyleCategory(8, 17, new GeneralStyleMap());

		public static readonly StyleCategory TextBanner = new StyleCategory(9, 17, new GeneralStyleMap());

		public static readonly StyleCategory TextNotice = new StyleCategory(10, 17, new GeneralStyleMap());

		public static readonly StyleCategory TextSummary = new StyleCategory(11, 17, new GeneralStyleMap());

		public static readonly StyleCategory TextLegend = new StyleCategory(12, 17, new GeneralStyleMap());

		public static readonly StyleCategory TextFooter = new StyleCategory(13, 17, new GeneralStyleMap());

		/// <summary>
		/// Static fields initialize in textual order, so this array must stay below the fields it
		/// lists, or it would hold nulls.
		/// </summary>
		public static readonly StyleCategory[] All = new StyleCategory[]
		{
			StyleCategory.TextTitle,
			StyleCategory.TextSubtitle,
			StyleCategory.TextBody,
			StyleCategory.TextFootnote,
			StyleCategory.TextCaption,
			StyleCategory.TextHeading,
			StyleCategory.TextLabel,
			StyleCategory.TextTooltip,
			StyleCategory.TextBanner,
			StyleCategory.TextNotice,
			StyleCategory.TextSummary,
			StyleCategory.TextLegend,
			StyleCategory.TextFooter
		};

		private IRecordLookup styleMap;

		/// <summary>
		/// Protected, so new categories come only from this class or derived classes.
		/// </summary>
		protected StyleCategory(int count, int capacity, IRecordLookup styleMap) : base(count, capacity)
		{
			this.styleMap = styleMap;
		}

		[SpecialName]
		public IRecordLookup GetStyleMap()
		{
			return this.styleMap;
		}

		[DefaultMember("Item")]
		protected class TextStyleMap : IRecordLookup
		{
			/// <summary>
			/// Equals the number of cases in GetIndex below and the capacity of TextTitle.
			/// </summary>
			public static readonly int TextStyleCount = 9;

			public int GetIndex(ChannelState state)
			{
				// Throws ArgumentException for any other state, including values not named in the
				// switch.
				switch (state)
				{
				case ChannelState.FontName:
					return 0;
				case ChannelState.FontSize:
					return 1;
				case ChannelState.FontBold:
					return 2;
				case ChannelState.FontItalic:
					return 3;
				case ChannelState.FontUnderline:
					return 4;
				case ChannelState.FontColor:
					return 5;
				case ChannelState.FillColor:
					return 6;
				case ChannelState.HorizontalAlignment:
					return 7;
				case ChannelState.VerticalAlignment:
					return 8;
				default:
					throw new ArgumentException("Invalid style type for CLD text: " + state);
				}
			}
		}

		[DefaultMember("Item")]
		protected class BasicStyleMap : IRecordLookup
		{
			public static readonly int BasicStyleCount = 7;

			/// <summary>
			/// Same as TextStyleMap without the alignments, so HorizontalAlignment throws here.
			/// </summary>
			public int GetIndex(ChannelState state)
			{
				switch (state)
				{
				case ChannelState.FontName:
					return 0;
				case ChannelState.FontSize:
					return 1;
				case ChannelState.FontBold:
					return 2;
				case ChannelState.FontItalic:
					return 3;
				case ChannelState.FontUnderline:
					return 4;
				case ChannelState.FontColor:
					return 5;
				case ChannelState.FillColor:
					return 6;
				default:
					throw new ArgumentException("Invalid style type: " + state);
				}
			}
		}

		[DefaultMember("Item")]
		protected class PolarityStyleMap : IRecordLookup
		{
			public static readonly int PolarityStyleCount = 9;

			/// <summary>
			/// Same states and order as TextStyleMap, so TextTitle and TextBody lay out their slots
			/// alike.
			/// </summary>
			public int GetIndex(ChannelState state)
			{
				switch (state)
				{
				case ChannelState.FontName:
					return 0;
				case ChannelState.FontSize:
					return 1;
				case ChannelState.FontBold:
					return 2;
				case ChannelState.FontItalic:
					return 3;
				case ChannelState.FontUnderline:
					return 4;
				case ChannelState.FontColor:
					return 5;
				case ChannelState.FillColor:
					return 6;
				case ChannelState.HorizontalAlignment:
					return 7;
				case ChannelState.VerticalAlignment:
					return 8;
				default:
					throw new ArgumentException("Invalid style type for CLD polarity: " + state);
				}
			}
		}

		[DefaultMember("Item")]
		protected class LoopStyleMap : IRecordLookup
		{
			public static readonly int LoopStyleCount = 8;

			/// <summary>
			/// LoopDirection sits at 6, so FillColor is slot 7 here but 6 in BasicStyleMap and 10
			/// in GeneralStyleMap; a slot index has meaning only together with its map.
			/// </summary>
			public int GetIndex(ChannelState state)
			{
				switch (state)
				{
				case ChannelState.FontName:
					return 0;
				case ChannelState.FontSize:
					return 1;
				case ChannelState.FontBold:
					return 2;
				case ChannelState.FontItalic:
					return 3;
				case ChannelState.FontUnderline:
					return 4;
				case ChannelState.FontColor:
					return 5;
				case ChannelState.LoopDirection:
					return 6;
				case ChannelState.FillColor:
					return 7;
				default:
					throw new ArgumentException("Invalid style type for CLD loop: " + state);
				}
			}
		}

		[DefaultMember("Item")]
		protected class GeneralStyleMap : IRecordLookup
		{
			public static readonly int GeneralStyleCount = 17;

			/// <summary>
			/// Accepts every state the other maps accept, in its own order: FontColor at 5, the
			/// arrow states at 6 to 8, and LoopDirection at 9.
			/// </summary>
			public int GetIndex(ChannelState state)
			{
				switch (state)
				{
				case ChannelState.FontName:
					return 0;
				case ChannelState.FontSize:
					return 1;
				case ChannelState.FontBold:
					return 2;
				case ChannelState.FontItalic:
					return 3;
				case ChannelState.FontUnderline:
					return 4;
				case ChannelState.FontColor:
					return 5;
				case ChannelState.ArrowHead:
					return 6;
				case ChannelState.ArrowSize:
					return 7;
				case ChannelState.ArrowFill:
					return 8;
				case ChannelState.LoopDirection:
					return 9;
				case ChannelState.FillColor:
					return 10;
				case ChannelState.HorizontalAlignment:
					return 11;
				case ChannelState.VerticalAlignment:
					return 12;
				case ChannelState.LineColor:
					return 13;
				case ChannelState.LineWidth:
					return 14;
				case ChannelState.LineStyle:
					return 15;
				case ChannelState.Shadow:
					return 16;
				default:
					throw new ArgumentException("Invalid style type: " + state);
				}
			}
		}

		[DefaultMember("Item")]
		protected class ArrowStyleMap : IRecordLookup
		{
			public static readonly int ArrowStyleCount = 3;

			/// <summary>
			/// Accepts only the three arrow states, so TextCaption rejects font states such as
			/// FontName.
			/// </summary>
			public int GetIndex(ChannelState state)
			{
				switch (state)
				{
				case ChannelState.ArrowHead:
					return 0;
				case ChannelState.ArrowSize:
					return 1;
				case ChannelState.ArrowFill:
					return 2;
				default:
					throw new ArgumentException("Invalid style type for CLD arrow: " + state);
				}
			}
		}
	}
}
