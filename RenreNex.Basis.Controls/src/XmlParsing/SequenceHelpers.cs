/*
 * Builds typed values out of an XmlReader with small parser objects, each an F# function from the
 * reader to a ParseResult that is a Success value, a Failure value or Empty. Wrapping parsers such
 * as the map, filter, choice and element-name readers change or gate the single result of an inner
 * parser. Child-walking parsers (skip, for-each, list, optional, fold) step through the current
 * start element and run an inner parser on every node exactly one level below it. Run turns a
 * finished result into a plain value. The only shared state is the reader's position, which
 * parsers advance as they go, so the order in which they are combined decides what each one sees.
 */
using App.Contracts;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Xml;

#nullable disable

namespace XmlParsing
{

    internal static partial class SequenceHelpers
    {

        [global::System.Serializable]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        internal sealed partial class SequenceGenerator<T0> : Microsoft.FSharp.Core.CompilerServices.GeneratedSequenceBase<T0> where T0 : class
        {

            /// <summary>
            /// Index the generator was created with; GetFreshEnumerator passes it unchanged to each
            /// new enumerator.
            /// </summary>
            public int StartIndex;

            /// <summary>
            /// Mutable cell holding an optional item; a fresh enumerator starts with this set to
            /// null.
            /// </summary>
            public FSharpRef<FSharpOption<T0>> PendingItem;

            /// <summary>
            /// Progress marker: 0 when an enumerator is created by GetFreshEnumerator, 2 once Close
            /// has run.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int State;

            /// <summary>
            /// Value that LastGenerated reports; it starts as default(T0), which is null because T0
            /// is a reference type.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public T0 LastItem;

            public SequenceGenerator(ElementSource<T0> source, int startIndex, FSharpRef<FSharpOption<T0>> pendingItem, int state, T0 lastItem)
            {
                this.aiu = source;
                this.StartIndex = startIndex;
                this.PendingItem = pendingItem;
                this.State = state;
                this.LastItem = lastItem;
            }

            /// <summary>
            /// Marks the generator as closed by setting State to 2.
            /// </summary>
            public override void Close()
            {
                this.State = 2;
            }

            public override bool CheckClose
            {
                get
                {
                    switch (this.State)
                    {
                        case 0:
                        case 2:
                            return false;
                        case 1:
                            break;
                    }
                    return false;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override T0 LastGenerated
            {
                get
                {
                    return this.LastItem;
                }
            }

            /// <summary>
            /// Returns a new generator over the same source and start index, reset to state 0 with
            /// no pending item and a null last item, so enumerating the sequence again does not
            /// reuse the progress of this instance.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public override global::System.Collections.Generic.IEnumerator<T0> GetFreshEnumerator()
            {
                ElementSource<T0> source = this.aiu;

                int startIndex = this.StartIndex;

                int state = 0;

                T0 lastItem = default(T0);

                return new SequenceHelpers.SequenceGenerator<T0>(source, startIndex, null, state, lastItem);
            }

        }

        /// <summary>
        /// Curried two-argument F# function that stores an item into a captured array at a fixed
        /// offset.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ArraySetter<T0> : OptimizedClosures.FSharpFunc<int, T0, Unit> where T0 : class
        {

            public T0[] Items;

            public int Offset;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ArraySetter(T0[] items, int offset)
            {
                this.Items = items;
                this.Offset = offset;
            }

            /// <summary>
            /// Writes to Items[Offset + index]; with Offset 3 and index 2 the item lands in slot 5.
            /// An index that falls outside the array raises IndexOutOfRangeException. It returns
            /// null because F# represents the unit result as null.
            /// </summary>
            public override Unit Invoke(int index, T0 item)
            {
                this.Items[this.Offset + index] = item;
                return null;
            }

        }

    }

    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class XmlCombinators
    {

        /// <summary>
        /// Tries one parser and uses a second only when the first produces nothing.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ChoiceReader<T0> : FSharpFunc<XmlReader, ParseResult<T0>>
        {

            public FSharpFunc<XmlReader, ParseResult<T0>> Primary;

            public FSharpFunc<XmlReader, ParseResult<T0>> Fallback;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ChoiceReader(FSharpFunc<XmlReader, ParseResult<T0>> primary, FSharpFunc<XmlReader, ParseResult<T0>> fallback)
            {
                this.Primary = primary;
                this.Fallback = fallback;
            }

            /// <summary>
            /// Both parsers get the same reader, so Fallback starts from whatever position Primary
            /// left the reader in.
            /// </summary>
            public override ParseResult<T0> Invoke(XmlReader reader)
            {
                ParseResult<T0> result = this.Primary.Invoke(reader);

                // A Failure still carries a value, so it counts as an answer just like Success and
                // stops the fallback from running.
                if (result is ParseResult<T0>.Success || result is ParseResult<T0>.Failure)
                {
                    return result;
                }
                // Only Empty reaches this point.
                return this.Fallback.Invoke(reader);
            }

        }

    }

    [Microsoft.FSharp.Core.RequireQualifiedAccess()]
    [Microsoft.FSharp.Core.CompilationRepresentation(Microsoft.FSharp.Core.CompilationRepresentationFlags.ModuleSuffix)]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class XmlParser
    {

        /// <summary>
        /// Unwraps a parser's result: a Success yields its FirstItem and a Failure yields its
        /// SecondItem, so both outcomes return a value to the caller.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 1, 1 })]
        [Microsoft.FSharp.Core.CompilationSourceName("run")]
        public static T Run<T>(XmlReader reader, FSharpFunc<XmlReader, ParseResult<T>> parser)
        {
            ParseResult<T> result = parser.Invoke(reader);

            if (result is ParseResult<T>.Success success)
            {
                return success.FirstItem;
            }
            if (result is ParseResult<T>.Failure failure)
            {
                return failure.SecondItem;
            }
            // Empty is the one outcome without a value, so it ends the run with an XmlException;
            // running the Skip parser, for example, always lands here.
            throw new XmlException("Invalid input data");
        }

        [Microsoft.FSharp.Core.CompiledName("Reader")]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static FSharpFunc<XmlReader, ParseResult<XmlReader>> Reader
        {
            get
            {
                return ReaderParsers.Reader;
            }
        }

        [Microsoft.FSharp.Core.CompiledName("InnerXml")]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static FSharpFunc<XmlReader, ParseResult<string>> InnerXml
        {
            get
            {
                return ReaderParsers.InnerXml;
            }
        }

        [Microsoft.FSharp.Core.CompiledName("OuterXml")]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static FSharpFunc<XmlReader, ParseResult<string>> OuterXml
        {
            get
            {
                return ReaderParsers.OuterXml;
            }
        }

        [Microsoft.FSharp.Core.CompiledName("Text")]
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static FSharpFunc<XmlReader, ParseResult<string>> Text
        {
            get
            {
                return ReaderParsers.Text2;
            }
        }

        /// <summary>
        /// Hands out the one cached EmptyReader instance for T, which returns Empty without reading
        /// anything.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        [Microsoft.FSharp.Core.CompilationSourceName("skip")]
        public static FSharpFunc<XmlReader, ParseResult<T>> Skip<T>()
        {
            return XmlParser.EmptyReader<T>.Instance;
        }

        /// <summary>
        /// Builds a Map from FSharpOption&lt;T&gt; to T with RequiredValue as the mapper, so an
        /// absent option stops parsing with XmlException "Not found", while a present one yields
        /// its value under the same Success or Failure tag.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationSourceName("findContents")]
        public static FSharpFunc<XmlReader, ParseResult<T>> FindContents<T>(FSharpFunc<XmlReader, ParseResult<T>> parser)
        {
            return XmlParser.Map<FSharpOption<T>, T>(XmlParser.RequiredValue<T>.Instance, XmlParser.a<T>(parser));
        }

        /// <summary>
        /// Applies Mapper to the value an inner parser produced and keeps that result's Success or
        /// Failure tag.
        /// </summary>
        [global::System.Serializable]
        internal sealed class MapReader<T0, TResult> : FSharpFunc<XmlReader, ParseResult<TResult>>
        {

            public FSharpFunc<T0, TResult> Mapper;

            public FSharpFunc<XmlReader, ParseResult<T0>> Source;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal MapReader(FSharpFunc<T0, TResult> mapper, FSharpFunc<XmlReader, ParseResult<T0>> source)
            {
                this.Mapper = mapper;
                this.Source = source;
            }

            /// <summary>
            /// Mapper runs only when Source yields a value; Empty passes through untouched and
            /// Mapper is never called for it.
            /// </summary>
            public override ParseResult<TResult> Invoke(XmlReader reader)
            {
                ParseResult<T0> result = this.Source.Invoke(reader);

                if (result is ParseResult<T0>.Success success)
                {
                    return ParseResult<TResult>.FirstOf(this.Mapper.Invoke(success.FirstItem));
                }
                if (result is ParseResult<T0>.Failure failure)
                {
                    return ParseResult<TResult>.SecondOf(this.Mapper.Invoke(failure.SecondItem));
                }
                return ParseResult<TResult>.Empty;
            }

        }

        /// <summary>
        /// Keeps a Success only if its value passes Predicate.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FilterReader<T0> : FSharpFunc<XmlReader, ParseResult<T0>>
        {

            public FSharpFunc<T0, bool> Predicate;

            public FSharpFunc<XmlReader, ParseResult<T0>> Source;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FilterReader(FSharpFunc<T0, bool> predicate, FSharpFunc<XmlReader, ParseResult<T0>> source)
            {
                this.Predicate = predicate;
                this.Source = source;
            }

            /// <summary>
            /// A Success whose value fails Predicate becomes Empty, so a ChoiceReader built on top
            /// of this would fall through to its fallback.
            /// </summary>
            public override ParseResult<T0> Invoke(XmlReader reader)
            {
                ParseResult<T0> result = this.Source.Invoke(reader);

                if (result is ParseResult<T0>.Success success)
                {
                    if (this.Predicate.Invoke(success.FirstItem))
                    {
                        return result;
                    }
                    return ParseResult<T0>.Empty;
                }
                if (result is ParseResult<T0>.Failure)
                {
                    // Filtering a Failure value is not allowed and raises XmlException "Cannot
                    // filter data" instead of returning a result.
                    throw new XmlException("Cannot filter data");
                }
                return ParseResult<T0>.Empty;
            }

        }

        /// <summary>
        /// Returns the reader itself as a Success without moving it, letting a mapper or fold work
        /// on the raw XmlReader.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IdentityReader : FSharpFunc<XmlReader, ParseResult<XmlReader>>
        {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IdentityReader()
            {
            }

            public override ParseResult<XmlReader> Invoke(XmlReader reader)
            {
                return ParseResult<XmlReader>.FirstOf(reader);
            }

            internal static readonly XmlParser.IdentityReader Instance = new XmlParser.IdentityReader();

        }

        /// <summary>
        /// Reads one attribute of the current node by name.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AttributeByNameReader : FSharpFunc<XmlReader, ParseResult<string>>
        {

            public string Name;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AttributeByNameReader(string name)
            {
                this.Name = name;
            }

            /// <summary>
            /// XmlReader.GetAttribute returns null for a missing attribute, so absence shows up as
            /// a Success holding null rather than as Empty.
            /// </summary>
            public override ParseResult<string> Invoke(XmlReader reader)
            {
                return ParseResult<string>.FirstOf(reader.GetAttribute(this.Name));
            }

        }

        /// <summary>
        /// Reads one attribute of the current node by position.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AttributeByIndexReader : FSharpFunc<XmlReader, ParseResult<string>>
        {

            public int Index;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AttributeByIndexReader(int index)
            {
                this.Index = index;
            }

            /// <summary>
            /// XmlReader.GetAttribute(int) throws ArgumentOutOfRangeException when the index is not
            /// below AttributeCount, so there is no Empty case here.
            /// </summary>
            public override ParseResult<string> Invoke(XmlReader reader)
            {
                return ParseResult<string>.FirstOf(reader.GetAttribute(this.Index));
            }

        }

        /// <summary>
        /// Returns the markup inside the current node as a Success.
        /// </summary>
        [global::System.Serializable]
        internal sealed class InnerXmlReader : FSharpFunc<XmlReader, ParseResult<string>>
        {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal InnerXmlReader()
            {
            }

            /// <summary>
            /// ReadInnerXml moves the reader past the whole element, so a child-walking loop
            /// continues from the node after it.
            /// </summary>
            public override ParseResult<string> Invoke(XmlReader reader)
            {
                return ParseResult<string>.FirstOf(reader.ReadInnerXml());
            }

            internal static readonly XmlParser.InnerXmlReader Instance = new XmlParser.InnerXmlReader();

        }

        /// <summary>
        /// Returns the current node's markup including its own tags as a Success; ReadOuterXml also
        /// moves the reader past the element.
        /// </summary>
        [global::System.Serializable]
        internal sealed class OuterXmlReader : FSharpFunc<XmlReader, ParseResult<string>>
        {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal OuterXmlReader()
            {
            }

            public override ParseResult<string> Invoke(XmlReader reader)
            {
                return ParseResult<string>.FirstOf(reader.ReadOuterXml());
            }

            internal static readonly XmlParser.OuterXmlReader Instance = new XmlParser.OuterXmlReader();

        }

        /// <summary>
        /// Reads the text of an element as a string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ElementTextReader : FSharpFunc<XmlReader, ParseResult<string>>
        {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ElementTextReader()
            {
            }

            /// <summary>
            /// IsStartElement first moves to content, skipping whitespace, comments and processing
            /// instructions, then checks for a start tag; any other node gives Empty and nothing is
            /// consumed.
            /// </summary>
            public override ParseResult<string> Invoke(XmlReader reader)
            {
                if (reader.IsStartElement())
                {
                    // The start tag is consumed first so that ReadContentAsString reads the
                    // element's text rather than the tag.
                    reader.ReadStartElement();
                    return ParseResult<string>.FirstOf(reader.ReadContentAsString());
                }
                return ParseResult<string>.Empty;
            }

            internal static readonly XmlParser.ElementTextReader Instance = new XmlParser.ElementTextReader();

        }

        /// <summary>
        /// Gates an inner parser on the element's name.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ElementReader<T0> : FSharpFunc<XmlReader, ParseResult<T0>>
        {

            public string ElementName;

            public FSharpFunc<XmlReader, ParseResult<T0>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ElementReader(string elementName, FSharpFunc<XmlReader, ParseResult<T0>> inner)
            {
                this.ElementName = elementName;
                this.Inner = inner;
            }

            /// <summary>
            /// The check leaves the start tag in place, so Inner sees the reader on the matching
            /// element itself; a mismatch gives Empty, which lets a ChoiceReader try another name.
            /// </summary>
            public override ParseResult<T0> Invoke(XmlReader reader)
            {
                if (reader.IsStartElement(this.ElementName))
                {
                    return this.Inner.Invoke(reader);
                }
                return ParseResult<T0>.Empty;
            }

        }

        /// <summary>
        /// Parser that never produces a value, with one cached instance per T0.
        /// </summary>
        [global::System.Serializable]
        internal sealed class EmptyReader<T0> : FSharpFunc<XmlReader, ParseResult<T0>>
        {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal EmptyReader()
            {
            }

            public override ParseResult<T0> Invoke(XmlReader reader)
            {
                return ParseResult<T0>.Empty;
            }

            internal static readonly XmlParser.EmptyReader<T0> Instance = new XmlParser.EmptyReader<T0>();

        }

        /// <summary>
        /// Walks the direct children of the current element, running Inner on each one and
        /// discarding what Inner returns.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SkipElementReader : FSharpFunc<XmlReader, ParseResult<Unit>>
        {

            public FSharpFunc<XmlReader, ParseResult<Unit>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SkipElementReader(FSharpFunc<XmlReader, ParseResult<Unit>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// The result is Success(unit) whether or not the reader was on a start element, so
            /// this parser never yields Empty.
            /// </summary>
            public override ParseResult<Unit> Invoke(XmlReader reader)
            {
                if (reader.IsStartElement())
                {
                    if (!reader.IsEmptyElement)
                    {
                        // Depth of the parent element; children sit at depth + 1, and the parent's
                        // own end tag is back at this depth, which ends the loop.
                        int depth = reader.Depth;

                        // The loop also stops when Read returns false at end of input. If the
                        // parent is at depth 1, Inner runs at depth 2 and depth-3 grandchildren
                        // are passed over here.
                        while (reader.Read() && reader.Depth > depth)
                        {
                            // Every node at this depth counts, not just start tags: text,
                            // whitespace and each child's end tag share the child's depth, so
                            // Inner must return harmlessly on those, as ElementReader does by
                            // giving Empty.
                            if (reader.Depth == 1 + depth)
                            {
                                this.Inner.Invoke(reader);
                            }
                        }
                    }
                    // An empty element such as <a/> has no children and no end tag, so the reader
                    // is left on it untouched.
                    return ParseResult<Unit>.FirstOf(null);
                }
                return ParseResult<Unit>.FirstOf(null);
            }

        }

        /// <summary>
        /// Walks the direct children of the current element and hands each value an inner parser
        /// produces to Action, in document order.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ForEachChildReader<T0> : FSharpFunc<XmlReader, ParseResult<Unit>>
        {

            public FSharpFunc<T0, Unit> Action;

            public FSharpFunc<XmlReader, ParseResult<T0>> Source;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ForEachChildReader(FSharpFunc<T0, Unit> action, FSharpFunc<XmlReader, ParseResult<T0>> source)
            {
                this.Action = action;
                this.Source = source;
            }

            public override ParseResult<Unit> Invoke(XmlReader reader)
            {
                if (reader.IsStartElement())
                {
                    if (!reader.IsEmptyElement)
                    {
                        int depth = reader.Depth;

                        while (reader.Read() && reader.Depth > depth)
                        {
                            if (reader.Depth == 1 + depth)
                            {
                                // Source may move the reader; Read in the loop header then carries
                                // on from wherever Source stopped.
                                ParseResult<T0> result = this.Source.Invoke(reader);

                                if (result is ParseResult<T0>.Success success)
                                {
                                    this.Action.Invoke(success.FirstItem);
                                }
                                else if (result is ParseResult<T0>.Failure failure)
                                {
                                    this.Action.Invoke(failure.SecondItem);
                                }
                            }
                        }
                    }
                    return ParseResult<Unit>.FirstOf(null);
                }
                return ParseResult<Unit>.FirstOf(null);
            }

        }

        /// <summary>
        /// Collects the values an inner parser produces for the direct children of the current
        /// element into an F# list in document order.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ListReader<T0> : FSharpFunc<XmlReader, ParseResult<FSharpList<T0>>>
        {

            public FSharpFunc<XmlReader, ParseResult<T0>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal ListReader(FSharpFunc<XmlReader, ParseResult<T0>> inner)
            {
                this.Inner = inner;
            }

            public override ParseResult<FSharpList<T0>> Invoke(XmlReader reader)
            {
                // The collector is a struct that starts empty; Add appends and Close builds the
                // finished list.
                Microsoft.FSharp.Core.CompilerServices.ListCollector<T0> collector = default;

                if (reader.IsStartElement())
                {
                    if (!reader.IsEmptyElement)
                    {
                        int depth = reader.Depth;

                        while (reader.Read() && reader.Depth > depth)
                        {
                            if (reader.Depth == 1 + depth)
                            {
                                // Empty results are dropped, so for <r><a/>text<b/></r> with a
                                // parser that accepts only elements, the list holds two values.
                                ParseResult<T0> result = this.Inner.Invoke(reader);

                                if (result is ParseResult<T0>.Success success)
                                {
                                    collector.Add(success.FirstItem);
                                }
                                else if (result is ParseResult<T0>.Failure failure)
                                {
                                    collector.Add(failure.SecondItem);
                                }
                            }
                        }
                    }
                    // An empty element, or one whose children all gave Empty, yields a Success
                    // with an empty list, not Empty.
                    return ParseResult<FSharpList<T0>>.FirstOf(collector.Close());
                }
                // Not being on a start element still counts as success with an empty list.
                return ParseResult<FSharpList<T0>>.FirstOf(FSharpList<T0>.Empty);
            }

        }

        /// <summary>
        /// Takes the value from the first direct child for which the inner parser gives Success or
        /// Failure, wrapped in an F# option.
        /// </summary>
        [global::System.Serializable]
        internal sealed class OptionalReader<T0> : FSharpFunc<XmlReader, ParseResult<FSharpOption<T0>>>
        {

            public FSharpFunc<XmlReader, ParseResult<T0>> Inner;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal OptionalReader(FSharpFunc<XmlReader, ParseResult<T0>> inner)
            {
                this.Inner = inner;
            }

            public override ParseResult<FSharpOption<T0>> Invoke(XmlReader reader)
            {
                if (reader.IsStartElement())
                {
                    // Once a value is found, searching stops calls to Inner, but the loop keeps
                    // reading so the reader still ends at the parent's end tag.
                    bool searching = true;

                    FSharpOption<T0> found = null;

                    if (!reader.IsEmptyElement)
                    {
                        int depth = reader.Depth;

                        while (reader.Read() && reader.Depth > depth)
                        {
                            if (searching && reader.Depth == 1 + depth)
                            {
                                ParseResult<T0> result = this.Inner.Invoke(reader);

                                if (result is ParseResult<T0>.Success success)
                                {
                                    // A Failure value is kept the same way, so the outcome is
                                    // always reported as a Success holding the option.
                                    found = FSharpOption<T0>.Some(success.FirstItem);
                                    searching = false;
                                }
                                else if (result is ParseResult<T0>.Failure failure)
                                {
                                    found = FSharpOption<T0>.Some(failure.SecondItem);
                                    searching = false;
                                }
                            }
                        }
                    }
                    // found stays null, which is F#'s None, when no child produced a value or the
                    // element is empty.
                    return ParseResult<FSharpOption<T0>>.FirstOf(found);
                }
                // Off a start element the result is Success(None) and the reader is not moved.
                return ParseResult<FSharpOption<T0>>.FirstOf(null);
            }

        }

        /// <summary>
        /// Turns an F# option into its value and treats None as an error.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RequiredValue<T0> : FSharpFunc<FSharpOption<T0>, T0>
        {

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal RequiredValue()
            {
            }

            public override T0 Invoke(FSharpOption<T0> option)
            {
                // F# represents None as null, so this test is the absent case.
                if (option == null)
                {
                    throw new XmlException("Not found");
                }
                return option.Value;
            }

            internal static readonly XmlParser.RequiredValue<T0> Instance = new XmlParser.RequiredValue<T0>();

        }

        /// <summary>
        /// Folds the values produced for the direct children of the current element into one
        /// accumulated result, starting from Seed.
        /// </summary>
        [global::System.Serializable]
        internal sealed class FoldChildrenReader<T0, TItem> : FSharpFunc<XmlReader, ParseResult<T0>>
        {

            public FSharpFunc<T0, FSharpFunc<TItem, T0>> Folder;

            public T0 Seed;

            public FSharpFunc<XmlReader, ParseResult<TItem>> Source;

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal FoldChildrenReader(FSharpFunc<T0, FSharpFunc<TItem, T0>> folder, T0 seed, FSharpFunc<XmlReader, ParseResult<TItem>> source)
            {
                this.Folder = folder;
                this.Seed = seed;
                this.Source = source;
            }

            public override ParseResult<T0> Invoke(XmlReader reader)
            {
                if (reader.IsStartElement())
                {
                    // state is a local copy, so every run of this parser starts again from Seed.
                    T0 state = this.Seed;

                    if (!reader.IsEmptyElement)
                    {
                        int depth = reader.Depth;

                        while (reader.Read() && reader.Depth > depth)
                        {
                            if (reader.Depth == 1 + depth)
                            {
                                ParseResult<TItem> result = this.Source.Invoke(reader);

                                if (result is ParseResult<TItem>.Success success)
                                {
                                    // InvokeFast calls the curried Folder with both arguments at
                                    // once. With Seed 0, addition as Folder and child values 2 and
                                    // 5, state goes 0, 2, 7 and the result is Success(7).
                                    state = FSharpFunc<T0, TItem>.InvokeFast<T0>(this.Folder, state, success.FirstItem);
                                }
                                else if (result is ParseResult<TItem>.Failure failure)
                                {
                                    state = FSharpFunc<T0, TItem>.InvokeFast<T0>(this.Folder, state, failure.SecondItem);
                                }
                            }
                        }
                    }

                    return ParseResult<T0>.FirstOf(state);
                }
                // Off a start element, Seed is returned unchanged as a Success.
                return ParseResult<T0>.FirstOf(this.Seed);
            }

        }

    }

    /// <summary>
    /// AutoOpen makes members of this module visible without qualification wherever the enclosing
    /// namespace is opened from F#.
    /// </summary>
    [Microsoft.FSharp.Core.AutoOpen()]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static class XmlDefaults
    {

        /// <summary>
        /// Exposes the ReaderParsers.Empty2 value under the name Default.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        public static App.Contracts.ElementReader Default
        {
            get
            {
                return ReaderParsers.Empty2;
            }
        }

    }

}
