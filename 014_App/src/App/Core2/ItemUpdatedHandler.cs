namespace App.Core2
{
    /// <summary>
    /// Receives the changed value through ValueEventArgs.
    /// </summary>
    public delegate void ItemUpdatedHandler(object p0, ValueEventArgs p1);

}
