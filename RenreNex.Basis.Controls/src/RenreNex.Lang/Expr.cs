namespace RenreNex.Lang
{
    /// <summary>
    /// The text of an expression of the modelling language, as the user wrote it. Two
    /// expressions are equal when their texts are.
    /// </summary>
    public sealed class Expr
    {
        private readonly string text;

        public Expr(string text)
        {
            this.text = text ?? string.Empty;
        }

        public string GetText()
        {
            return text;
        }

        public override bool Equals(object obj)
        {
            Expr other = obj as Expr;
            return other != null && other.text == text;
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }

        public override string ToString()
        {
            return text;
        }
    }
}
