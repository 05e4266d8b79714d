/*
 * Builds text templates as trees of segments and fills them in for a given path. A segment is a
 * literal, the full path text from NamePath.ToText, a path item counted from the end, or a pair of
 * segments joined by +. Parse takes a sample text and the path it was written for. It marks each
 * occurrence of the full path text, then each occurrence of an item name, trying later items
 * first, and keeps the rest as literals. Format then walks the tree and writes the matching parts
 * of another path in place of those occurrences.
 */
using System.Text;

namespace Core
{
    /// <summary>
    /// Представляет шаблон текста, составленный из подписи элемента,
    /// ссылок на элементы его пути и литералов.
    /// </summary>
    public abstract class LegendFormatter
    {
        /// <summary>
        /// Формулирует текст на основе информации об элементе.
        /// </summary>
        protected abstract void AppendTo(NamePath block, StringBuilder output);

        /// <summary>
        /// Формулирует текст на основе информации об элементе.
        /// </summary>
        protected abstract void AppendTo(NamePath block, NamePath g, StringBuilder output);

        /// <summary>
        /// Возвращает подпись элемента.
        /// </summary>
        public static LegendFormatter CreateLegend()
        {
            return new LegendSegment();
        }

        /// <summary>
        /// Возвращает ссылку на элемент.
        /// </summary>
        public static LegendFormatter CreateReference()
        {
            // Index 0 stands for the last path item. The fixed text is printed only when the
            // formatted path is null or empty.
            return new IndexSegment(0, "<Reference>");
        }

        /// <summary>
        /// Возвращает текст.
        /// </summary>
        public static LegendFormatter CreateLiteral(string text)
        {
            return new LiteralSegment(text);
        }

        /// <summary>
        /// Разбирает текст шаблона по информации об элементе.
        /// </summary>
        public static LegendFormatter Parse(NamePath block, string text)
        {
            // An empty template formats as the full path text.
            if (text == "")
            {
                return new LegendSegment();
            }
            else if (block is null || block.Count == 0)
            {
                // Without path items there are no names to look for, so the whole text stays
                // literal.
                return new LiteralSegment(text);
            }
            else
            {
                // The whole text is the starting range, and the full path text is searched first.
                return SplitLegend(block, text, 0, text.Length, NamePath.ToText(block));
            }
        }

        /// <summary>
        /// Scans text[i, i + n) for b, the full path text. Each gap before a match goes to
        /// SplitIndex, and each match becomes a LegendSegment. The result is null for an empty
        /// range.
        /// </summary>
        private static LegendFormatter SplitLegend(NamePath block, string text, int i, int n, string b)
        {
            // Starting from null makes the first += take its operand unchanged.
            LegendFormatter result = null;
            while (n > 0)
            {
                // An empty b is never searched for, for the same reason as the empty names in
                // SplitIndex.
                int j = b.Length == 0 ? -1 : text.IndexOf(b, i, n);
                if (j >= 0)
                {
                    // Example: with i = 0 and n = 12, and a b of length 3 found at j = 5, text
                    // 0..4 goes to SplitIndex and a LegendSegment stands for 5..7. The loop then
                    // resumes with i = 8 and n = 12 - 8 = 4.
                    int i2 = i, j2 = j, i3 = j + b.Length, n2 = i + n;
                    result += SplitIndex(block, text, i2, j2 - i2, block.Count - 1);
                    result += new LegendSegment();
                    i = i3;
                    n = n2 - i3;
                }
                else
                {
                    // No further full match, so the rest of the range is split by item names and
                    // the loop ends.
                    result += SplitIndex(block, text, i, n, block.Count - 1);
                    i += n;
                    n = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Looks for the name of item index in text[i, i + n). Each gap before a match is split
        /// again with index - 1, so a later item's name wins over an earlier item's name wherever
        /// both could match. Below index 0 only literals remain.
        /// </summary>
        private static LegendFormatter SplitIndex(NamePath block, string text, int i, int n, int index)
        {
            LegendFormatter result = null;
            if (index >= 0)
            {
                while (n > 0)
                {
                    // An empty name is not matched: IndexOf would match it at i without shrinking
                    // the range.
                    string identifier = block.GetItem(index).Display();
                    int j = identifier.Length == 0 ? -1 : text.IndexOf(identifier, i, n);
                    if (j >= 0)
                    {
                        int i2 = i, j2 = j, i3 = j + identifier.Length, n2 = i + n;
                        result += SplitIndex(block, text, i2, j2 - i2, index - 1);
                        // The stored number counts from the end of the path. With Count 3, a match
                        // of item 1 stores 3 - 1 - 1 = 1. IndexSegment then reads GetItem(Count -
                        // 1 - 1), the second-to-last item of whatever path it formats. The matched
                        // name is kept as fallback text.
                        result += new IndexSegment(block.Count - 1 - index, identifier);
                        i = i3;
                        n = n2 - i3;
                    }
                    else
                    {
                        result += SplitIndex(block, text, i, n, index - 1);
                        i += n;
                        n = 0;
                    }
                }
            }
            else if (n > 0)
            {
                // Text that matched no name becomes a literal. An empty range adds nothing and
                // leaves null.
                result += new LiteralSegment(text.Substring(i, n));
            }
            return result;
        }

        /// <summary>
        /// Комбинирует два элемента.
        /// </summary>
        public static LegendFormatter operator +(LegendFormatter x, LegendFormatter y)
        {
            // Null acts as the empty template on either side.
            if (x == null)
            {
                return y;
            }
            else if (y == null)
            {
                return x;
            }
            else
            {
                // Repeated += builds a left-nested chain. AppendTo walks _x before _y, so pieces
                // come out in the order they were appended.
                return new CompositeSegment(x, y);
            }
        }

        /// <summary>
        /// Формулирует текст на основе информации об элементе.
        /// </summary>
        public string Format(NamePath block)
        {
            StringBuilder output = new StringBuilder();
            // Each segment appends its own part to the shared builder, and composites recurse into
            // both sides.
            this.AppendTo(block, output);
            return output.ToString();
        }

        /// <summary>
        /// Формулирует текст на основе информации об элементе.
        /// </summary>
        public string Format(NamePath block, NamePath g)
        {
            StringBuilder output = new StringBuilder();
            // In this overload, literal and legend parts still use block. Only index parts read g.
            this.AppendTo(block, g, output);
            return output.ToString();
        }

        /// <summary>
        /// Содержит литерал.
        /// </summary>
        protected class LiteralSegment : LegendFormatter
        {
            private readonly string _l;

            /// <summary>
            /// Инициализирует экземпляр класса.
            /// </summary>
            public LiteralSegment(string l)
            {
                _l = l;
            }

            /// <summary>
            /// Формулирует текст.
            /// </summary>
            protected override void AppendTo(NamePath block, StringBuilder output)
            {
                output.Append(_l);
            }

            /// <summary>
            /// Формулирует текст.
            /// </summary>
            protected override void AppendTo(NamePath block, NamePath g, StringBuilder output)
            {
                output.Append(_l);
            }

            /// <summary>
            /// Возвращает информацию.
            /// </summary>
            public override string ToString()
            {
                return "{text:" + _l + "}";
            }
        }

        /// <summary>
        /// Содержит сочетание двух элементов.
        /// </summary>
        protected class CompositeSegment : LegendFormatter
        {
            private readonly LegendFormatter _x;
            private readonly LegendFormatter _y;

            /// <summary>
            /// Инициализирует экземпляр класса.
            /// </summary>
            public CompositeSegment(LegendFormatter x, LegendFormatter y)
            {
                _x = x;
                _y = y;
            }

            /// <summary>
            /// Формулирует текст.
            /// </summary>
            protected override void AppendTo(NamePath block, StringBuilder output)
            {
                _x.AppendTo(block, output);
                _y.AppendTo(block, output);
            }

            /// <summary>
            /// Формулирует текст.
            /// </summary>
            protected override void AppendTo(NamePath block, NamePath g, StringBuilder output)
            {
                _x.AppendTo(block, g, output);
                _y.AppendTo(block, g, output);
            }

            /// <summary>
            /// Возвращает информацию.
            /// </summary>
            public override string ToString()
            {
                // Gives a debugging view of the tree, for example "{legend} + {text:...}".
                return _x?.ToString() + " + " + _y?.ToString();
            }
        }

        /// <summary>
        /// Содержит подпись элемента.
        /// </summary>
        protected class LegendSegment : LegendFormatter
        {
            /// <summary>
            /// Формулирует текст.
            /// </summary>
            protected override void AppendTo(NamePath block, StringBuilder output)
            {
                // The legend part ignores g in both overloads and always prints the full text of
                // block.
                output.Append(NamePath.ToText(block));
            }

            /// <summary>
            /// Формулирует текст.
            /// </summary>
            protected override void AppendTo(NamePath block, NamePath g, StringBuilder output)
            {
                output.Append(NamePath.ToText(block));
            }

            /// <summary>
            /// Возвращает информацию.
            /// </summary>
            public override string ToString()
            {
                return "{legend}";
            }
        }

        /// <summary>
        /// Содержит номер ссылки.
        /// </summary>
        protected class IndexSegment : LegendFormatter
        {
            private readonly int _i;
            private readonly string _m;

            /// <summary>
            /// Инициализирует экземпляр класса.
            /// </summary>
            public IndexSegment(int i, string m)
            {
                _i = i;
                _m = m;
            }

            /// <summary>
            /// Формулирует текст.
            /// </summary>
            protected override void AppendTo(NamePath block, StringBuilder output)
            {
                NamePath g = block;
                // When the path is null or has no item at this distance from the end, the text
                // recorded at parse time is printed instead.
                if (g == null || _i >= g.Count)
                {
                    output.Append(_m);
                }
                else
                {
                    output.Append(g.GetItem(g.Count - 1 - _i).Display());
                }
            }

            /// <summary>
            /// Формулирует текст.
            /// </summary>
            protected override void AppendTo(NamePath block, NamePath g, StringBuilder output)
            {
                // Names come from g. Block is not used here, so one template can mix block's full
                // text with g's items.
                if (g == null || _i >= g.Count)
                {
                    output.Append(_m);
                }
                else
                {
                    output.Append(g.GetItem(g.Count - 1 - _i).Display());
                }
            }

            /// <summary>
            /// Возвращает информацию.
            /// </summary>
            public override string ToString()
            {
                return "{index:" + _i.ToString() + ", text:" + _m + "}";
            }
        }
    }
}
