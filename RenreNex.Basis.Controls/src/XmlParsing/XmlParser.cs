using App.Contracts;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Xml;

namespace XmlParsing
{
    public static partial class XmlParser
    {
        /// <summary>
        /// The value of the named attribute of the current element, null when it is absent.
        /// </summary>
        [CompilationSourceName("attribute")]
        public static FSharpFunc<XmlReader, ParseResult<string>> Attribute(string name)
        {
            return new XmlParser.AttributeByNameReader(name);
        }

        /// <summary>
        /// The value of the attribute at the given position of the current element.
        /// </summary>
        [CompilationSourceName("attribute")]
        public static FSharpFunc<XmlReader, ParseResult<string>> Attribute(int index)
        {
            return new XmlParser.AttributeByIndexReader(index);
        }

        /// <summary>
        /// Runs the parser on the current element when it has the given name; any other node
        /// gives the result with no value.
        /// </summary>
        [CompilationSourceName("element")]
        public static FSharpFunc<XmlReader, ParseResult<T>> Element<T>(string name, FSharpFunc<XmlReader, ParseResult<T>> parser)
        {
            return new XmlParser.ElementReader<T>(name, parser);
        }

        [CompilationSourceName("map")]
        public static FSharpFunc<XmlReader, ParseResult<TResult>> Map<T, TResult>(FSharpFunc<T, TResult> mapping, FSharpFunc<XmlReader, ParseResult<T>> parser)
        {
            return new XmlParser.MapReader<T, TResult>(mapping, parser);
        }

        [CompilationSourceName("filter")]
        public static FSharpFunc<XmlReader, ParseResult<T>> Filter<T>(FSharpFunc<T, bool> predicate, FSharpFunc<XmlReader, ParseResult<T>> parser)
        {
            return new XmlParser.FilterReader<T>(predicate, parser);
        }

        /// <summary>
        /// One value for each direct child of the current element that the parser reads.
        /// </summary>
        [CompilationSourceName("many")]
        public static FSharpFunc<XmlReader, ParseResult<FSharpList<T>>> Many<T>(FSharpFunc<XmlReader, ParseResult<T>> parser)
        {
            return new XmlParser.ListReader<T>(parser);
        }

        /// <summary>
        /// Runs the parser on each direct child of the current element.
        /// </summary>
        [CompilationSourceName("contents")]
        public static FSharpFunc<XmlReader, ParseResult<Unit>> Contents(FSharpFunc<XmlReader, ParseResult<Unit>> parser)
        {
            return new XmlParser.SkipElementReader(parser);
        }

        /// <summary>
        /// The value of the first direct child that the parser reads, None when no child does.
        /// </summary>
        public static FSharpFunc<XmlReader, ParseResult<FSharpOption<T>>> a<T>(FSharpFunc<XmlReader, ParseResult<T>> parser)
        {
            return new XmlParser.OptionalReader<T>(parser);
        }
    }
}
