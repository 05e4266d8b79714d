/*
 * Delegate type taking a sender and NameChangedArgs; IStorageProvider's renamed and committed
 * subscriptions use it.
 */
namespace Core
{
    public delegate void ValueHandler(object p0, global::Nodes.NameChangedArgs p1);
}
