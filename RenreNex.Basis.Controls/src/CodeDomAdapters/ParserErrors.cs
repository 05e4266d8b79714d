using System;
using Core;

namespace CodeDomAdapters {
    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class ExpectedRightParenthesisError: ErrorBase {
        /// <summary>
        /// The message is fixed; only the span differs between instances.
        /// </summary>
        public ExpectedRightParenthesisError(SourceSpan span): base(span, MessageText) {
        }

        private static readonly String MessageText = "Expected the right parenthesis";
    }

    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class ExpectedRightArrowError: ErrorBase {
        /// <summary>
        /// Fixed message reported at the given span.
        /// </summary>
        public ExpectedRightArrowError(SourceSpan span): base(span, MessageText) {
        }

        private static readonly String MessageText = "Expected the right arrow ->";
    }
}
