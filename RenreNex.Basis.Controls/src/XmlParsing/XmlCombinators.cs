using App.Contracts;
using Microsoft.FSharp.Core;
using System.Xml;

namespace XmlParsing
{
    public static partial class XmlCombinators
    {
        /// <summary>
        /// The first parser that gives an answer: the second runs only when the first reads
        /// nothing.
        /// </summary>
        [CompilationSourceName("+++")]
        public static FSharpFunc<XmlReader, ParseResult<T>> op_PlusPlusPlus<T>(FSharpFunc<XmlReader, ParseResult<T>> primary, FSharpFunc<XmlReader, ParseResult<T>> fallback)
        {
            return new XmlCombinators.ChoiceReader<T>(primary, fallback);
        }
    }
}
