/*
 * Declares an empty Bootstrap class with no members or behavior.
 */
namespace App.Tree
{
    public class Bootstrap
    {
    }
}
