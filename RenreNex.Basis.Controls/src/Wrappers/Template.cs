/*
 * Template instances pass a count and capacity to the base class and carry a keyed lookup; the
 * shared Default instance, also the sole entry in All, uses a TemplateMap that turns each
 * BufferMode into a slot index.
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
	using IRecordSource = App.Adapters.IRecordSource;

	public class Template : IndexPair, IRecordSource, ICounter
	{
		/// <summary>
		/// Group id 0 with 8 slots, one for each BufferMode mapped below.
		/// </summary>
		public static readonly Template Default = new Template(0, 8, new TemplateMap());

		/// <summary>
		/// Static fields initialize in textual order, so All is built after Default and holds the
		/// created instance rather than null.
		/// </summary>
		public static readonly Template[] All = new Template[]
		{
			Template.Default
		};

		private IKeyedLookup templateMap;

		protected Template(int count, int capacity, IKeyedLookup templateMap) : base(count, capacity)
		{
			this.templateMap = templateMap;
		}

		[SpecialName]
		public IKeyedLookup GetTemplateMap()
		{
			return this.templateMap;
		}

		[DefaultMember("Item")]
		protected class TemplateMap : IKeyedLookup
		{
			/// <summary>
			/// Returns indexes 0 to 7, which must stay below the capacity of 8.
			/// </summary>
			public int GetIndex(BufferMode mode)
			{
				switch (mode)
				{
				case BufferMode.None:
					return 0;
				case BufferMode.Line:
					return 1;
				case BufferMode.Block:
					return 2;
				case BufferMode.Full:
					return 3;
				case BufferMode.Auto:
					return 4;
				case BufferMode.Manual:
					return 5;
				case BufferMode.Shared:
					return 6;
				case BufferMode.Exclusive:
					return 7;
				default:
					// Any other mode value, such as an undefined value cast to BufferMode, throws
					// here instead of returning an index outside the eight slots.
					throw new ArgumentException("Invalid template type: " + mode);
				}
			}
		}
	}
}
