namespace Contracts
{
    /// <summary>
    /// Handles the insertion or removal of a subdomain.
    /// </summary>
    public delegate void RotateHandler(object sender, SubdomainChange args);

    /// <summary>
    /// Handles the rename of a subdomain.
    /// </summary>
    public delegate void SelectionHandler(object sender, ShapeSource args);

    /// <summary>
    /// Handles a request for a subdomain.
    /// </summary>
    public delegate void ItemHandler(object sender, LayerSource args);

    /// <summary>
    /// Handles the validation of a subdomain.
    /// </summary>
    public delegate void StateHandler(object sender, ShapeHolder args);
}
