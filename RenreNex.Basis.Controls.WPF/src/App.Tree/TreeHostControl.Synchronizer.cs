/*
 * Adds to TreeHostControl a private NodeSynchronizer field named asm.
 */
namespace App.Tree
{
    public partial class TreeHostControl
    {
        private NodeSynchronizer asm;
    }
}
