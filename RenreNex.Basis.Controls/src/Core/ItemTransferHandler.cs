/*
 * Callback that receives one ValueSource and no sender argument.
 */
namespace Core
{
    public delegate void ItemTransferHandler(App.Core.ValueSource p0);
}
