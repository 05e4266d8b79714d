/*
 * Defines the token classes for keywords, identifiers and end of input, several plain option and
 * holder classes, and an expression that pairs a name with a token kind. A keyword token turns its
 * word into a SlotId through a fixed switch and passes both to its Token base. NamedBinding fills
 * whichever of name or kind its caller leaves out by looking it up in KeywordTable, so the two
 * normally stay consistent. The option classes carry no logic and only hold values set by other
 * code.
 */
using Model;
using App.Expressions;
using Blocks;
using Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Expressions
{
    public class KeywordToken : Token
    {
        /// <summary>
        /// Lets derived types supply the SlotId directly and skip the word lookup below.
        /// </summary>
        protected KeywordToken(string word, SlotId args) : base(word, args)
        {
        }

        /// <summary>
        /// Derives the SlotId from the word itself, for example "then" gives Option9Alt and
        /// "conveyor" gives Option19Alt.
        /// </summary>
        public KeywordToken(string word) : base(word, ConvertWordToWordType(word))
        {
        }

        public override string ToString()
        {
            return "(Word: " + Args + ")";
        }

        /// <summary>
        /// The string switch compares exactly, so case and spelling must match: "If" or
        /// "Block.Assign" fall through to the default. Dotted entries such as "Block.await" match
        /// only when they arrive as one whole word.
        /// </summary>
        private static SlotId ConvertWordToWordType(string word)
        {
            switch (word)
            {
                case "module": return SlotId.Option18Alt;
                case "fun": return SlotId.Option33Alt;
                case "extern": return SlotId.Option32;
                case "reservoir": return SlotId.Option19;
                case "conveyor": return SlotId.Option19Alt;
                case "queue": return SlotId.Option20;
                case "oven": return SlotId.Option20Alt;
                case "inflow": return SlotId.Option21;
                case "outflow": return SlotId.Option21Alt;
                case "overflow": return SlotId.Option22;
                case "leakflow": return SlotId.Option22Alt;
                case "unknownFlow": return SlotId.Option23;
                case "of": return SlotId.Option23Alt;
                case "from": return SlotId.Option24;
                case "or": return SlotId.Option7Alt;
                case "and": return SlotId.Option8;
                case "not": return SlotId.Option8Alt;
                case "if": return SlotId.Option9;
                case "then": return SlotId.Option9Alt;
                case "else": return SlotId.Option10;
                case "experiment": return SlotId.Option25Alt;
                case "series": return SlotId.Option26;
                case "seriesX": return SlotId.Option26Alt;
                case "seriesY": return SlotId.Option27;
                case "do!": return SlotId.Option28;
                case "Block.assign": return SlotId.Option28Alt;
                case "Block.select": return SlotId.Option29;
                case "Block.preempt": return SlotId.Option29Alt;
                case "Block.await": return SlotId.Option30;
                case "Block.unlink": return SlotId.Option30Alt;
                case "Block.unlinkN": return SlotId.Option31;
                case "Block.timeout": return SlotId.Option31Alt;
                // Any word not listed, ordinary names included, maps to Option2.
                default: return SlotId.Option2;
            }
        }
    }
}
namespace App.Expressions
{
    public class IdentifierToken : SymbolBase
    {
        /// <summary>
        /// Public and writable, so GetText returns whatever was last assigned here, not only the
        /// constructor argument.
        /// </summary>
        public string Text;

        public string GetText()
        {
            return Text;
        }

        public IdentifierToken(SourceSpan brand, string args)
            : base(brand, SymbolBase.IdentifierKind)
        {
            Text = args;
        }
    }
}
namespace Core
{
    public class RangeOptions
    {
        /// <summary>
        /// Nullable bounds let an unset limit be told apart from an explicit zero.
        /// </summary>
        public int? MinCount;

        public int? MaxCount;

        /// <summary>
        /// Starts as an empty array so readers can enumerate it without a null check, unless it is
        /// reassigned to null.
        /// </summary>
        public string[] Names = new string[] { };

        public RangeOptions()
        {
        }
    }

    public class CountOptions
    {
        public int? MinCount;

        public int? MaxCount;

        public string[] Names = new string[] { };

        public CountOptions()
        {
        }
    }

    public class ItemList
    {
        public List<Expr> Items = new List<Expr>();

        public ItemList()
        {
        }
    }

    /// <summary>
    /// Every Expr field starts null and IsOptional starts false until a caller fills them.
    /// </summary>
    public class BindPair
    {
        public Expr First;

        public bool IsOptional;

        public Expr Second;

        public string Label;

        public Expr Last;

        public BindPair()
        {
        }
    }
}
namespace App.Expressions
{
    public class EndToken : SymbolBase
    {
        public EndToken(SourceSpan brand)
            : base(brand, SymbolBase.EndKind)
        {
        }
    }
}
namespace Core
{
    public class SizeOptions
    {
        public int? MinSize;

        public int? MaxSize;

        public string[] Tags = new string[] { };

        public SizeOptions()
        {
        }
    }

    public class LengthOptions
    {
        public int? MinLength;

        public int? MaxLength;

        public string[] Tags = new string[] { };

        public LengthOptions()
        {
        }
    }

    /// <summary>
    /// Holds one nullable Capacity instead of a min and max pair like the sibling option classes.
    /// </summary>
    public class DepthOptions
    {
        public int? Capacity;

        public string[] Tags = new string[] { };

        public DepthOptions()
        {
        }
    }

    public class TagList
    {
        public string[] Tags = new string[] { };

        public TagList()
        {
        }
    }
}
namespace Model
{
    using global::Core;

    public class NamedBinding : Expr
    {
        /// <summary>
        /// Private with no setter, so the name and kind are fixed once a constructor has run.
        /// </summary>
        private string Name;

        private TokenKind Type;

        public string GetName()
        {
            return Name;
        }

        public TokenKind GetBinding()
        {
            return Type;
        }

        /// <summary>
        /// Takes the name as given and asks KeywordTable for the matching kind.
        /// </summary>
        public NamedBinding(SourceSpan brand, string name)
            : base(brand)
        {
            Name = name;
            Type = KeywordTable.GetToken(name);
        }

        /// <summary>
        /// Works the other way round: the kind is given and the name text comes from KeywordTable.
        /// </summary>
        public NamedBinding(SourceSpan brand, TokenKind type)
            : base(brand)
        {
            Name = KeywordTable.GetKeyword(type);
            Type = type;
        }

        /// <summary>
        /// Sets both values without any lookup, so a derived type can pair a name with a kind that
        /// KeywordTable would not give.
        /// </summary>
        protected NamedBinding(SourceSpan brand, string name, TokenKind type)
            : base(brand)
        {
            Name = name;
            Type = type;
        }

        /// <summary>
        /// Prints only the name, not the kind, so two bindings that share a name but differ in kind
        /// print the same.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
