namespace App.Contracts
{
    public readonly partial struct Box
    {
        /// <summary>
        /// Tests a stored item against an area or a point.
        /// </summary>
        public interface IItemVisitor
        {
            bool A(Matcher area);

            bool A(ElementSource point);
        }
    }
}
