namespace App.Layout
{
    /// <summary>
    /// The data of the validation of an item of a list.
    /// </summary>
    public class HolderBase : global::Model.StateArgs
    {
    }
}
