/*
 * Delegate that tests an arbitrary object and returns true or false.
 */
namespace App.Core
{
    public delegate bool ObjectPredicate(object value);
}
