using System;
using Core;
using Model;

namespace Blocks {
    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class IncompleteExpressionError: ErrorBase {
        /// <summary>
        /// The static message field below is initialized before any instance is constructed, so
        /// declaring it after the constructor is harmless.
        /// </summary>
        public IncompleteExpressionError(SourceSpan span): base(span, MessageText) {
        }

        private static readonly String MessageText = "Incomplete expression";
    }

    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class InvalidAttributeError: ErrorBase {
        /// <summary>
        /// Kept so callers can inspect the offending attribute beyond the message text.
        /// </summary>
        private Qualifier attribute;

        public InvalidAttributeError(SourceSpan span, Qualifier attribute): base(span, Format(attribute)) {
            this.attribute = attribute;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Qualifier Attribute() {
            return this.attribute;
        }

        private static String Format(Qualifier attribute) {
            // Every "{0}" in the template is replaced with the attribute word. A null word makes
            // Replace remove the placeholder instead.
            return MessageTemplate.Replace("{0}", attribute.Word);
        }

        private static readonly String MessageTemplate = "Invalid attribute {0} in the current context";
    }

    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class InvalidTokenError: ErrorBase {
        /// <summary>
        /// Kept so callers can inspect the offending token beyond the message text.
        /// </summary>
        private LexicalToken token;

        public InvalidTokenError(SourceSpan span, LexicalToken token): base(span, Format(token)) {
            this.token = token;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public LexicalToken Token() {
            return this.token;
        }

        private static String Format(LexicalToken token) {
            // Uses the token's source text, so the message shows exactly what was read.
            return MessageTemplate.Replace("{0}", token.Text());
        }

        private static readonly String MessageTemplate = "Invalid token {0} in the current context";
    }

    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class ExpectedBraceError: ErrorBase {
        /// <summary>
        /// Without the flag, the error reports a missing right brace.
        /// </summary>
        public ExpectedBraceError(SourceSpan span): base(span, RightBraceMessage) {
        }

        /// <summary>
        /// Passing true reports a missing left brace; false reports the right one.
        /// </summary>
        public ExpectedBraceError(SourceSpan span, bool left): base(span, left? LeftBraceMessage: RightBraceMessage) {
        }

        private static readonly String RightBraceMessage = "Expected the right brace";
        private static readonly String LeftBraceMessage = "Expected the left brace";
    }

    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class ExpectedBracketError: ErrorBase {
        public ExpectedBracketError(SourceSpan span): base(span, MessageText) {
        }

        private static readonly String MessageText = "Expected the right bracket";
    }

    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class ExpectedElseError: ErrorBase {
        public ExpectedElseError(SourceSpan span): base(span, MessageText) {
        }

        private static readonly String MessageText = "Expected the \'else\' keyword";
    }

    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class ExpectedEqualsError: ErrorBase {
        public ExpectedEqualsError(SourceSpan span): base(span, MessageText) {
        }

        private static readonly String MessageText = "Expected symbol =";
    }

    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class ExpectedLeftArrowError: ErrorBase {
        public ExpectedLeftArrowError(SourceSpan span): base(span, MessageText) {
        }

        private static readonly String MessageText = "Expected the left arrow <-";
    }

    /// <summary>
    /// Represents an error that may be thrown by the parser.
    /// </summary>
    public class ExpectedNameError: ErrorBase {
        public ExpectedNameError(SourceSpan span): base(span, MessageText) {
        }

        private static readonly String MessageText = "Expected name";
    }
}
