using Microsoft.FSharp.Core;
using System.Xml;

namespace App.Contracts
{
    /// <summary>
    /// The steps that XML readers are composed of.
    /// </summary>
    public partial class ElementReader
    {
        /// <summary>
        /// Runs the parser, then the parser that the continuation builds from its value.
        /// </summary>
        public FSharpFunc<XmlReader, ParseResult<TResult>> Bind<T, TResult>(FSharpFunc<XmlReader, ParseResult<T>> parser, FSharpFunc<T, FSharpFunc<XmlReader, ParseResult<TResult>>> continuation)
        {
            return new global::XmlParsing.ReaderParsers.BindParser<T, TResult>(parser, continuation);
        }

        /// <summary>
        /// A step that reads nothing and gives the value.
        /// </summary>
        public FSharpFunc<XmlReader, ParseResult<T>> Return<T>(T value)
        {
            return new global::XmlParsing.ReaderParsers.ReturnValueParser<T>(value);
        }

        /// <summary>
        /// A step that reads nothing and gives unit.
        /// </summary>
        public FSharpFunc<XmlReader, ParseResult<Unit>> Zero()
        {
            return global::XmlParsing.ReaderParsers.UnitParser.Instance;
        }

        /// <summary>
        /// A step whose parser is built by the factory each time it runs.
        /// </summary>
        public FSharpFunc<XmlReader, ParseResult<T>> Delay<T>(FSharpFunc<Unit, FSharpFunc<XmlReader, ParseResult<T>>> factory)
        {
            return new global::XmlParsing.ReaderParsers.ThunkParser<T>(factory);
        }

        /// <summary>
        /// Runs the first step, then the second.
        /// </summary>
        public FSharpFunc<XmlReader, ParseResult<T>> Combine<T>(FSharpFunc<XmlReader, ParseResult<Unit>> first, FSharpFunc<XmlReader, ParseResult<T>> second)
        {
            return new global::XmlParsing.ParserCombinators.ParseBind<T>(first, new global::XmlParsing.ParserCombinators.DelayedParser<T>(second));
        }
    }
}
