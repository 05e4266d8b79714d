/*
 * Declares an empty class in App.TreeNodes, with no members.
 */
namespace App.TreeNodes;

public class Placeholder {
}
