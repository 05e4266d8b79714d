namespace App.Adapters
{
    /// <summary>
    /// Flags: combine with |. Base bits are 1 to 128; the rest are composites.
    /// </summary>
    [System.Flags]
    public enum Permissions
    {
        Read = 1,
        Write = 2,
        Execute = 4,
        Create = 8,
        Delete = 16,
        Rename = 32,
        Move = 64,
        Share = 128,
        /// <summary>
        /// ReadWrite 3 = Read|Write; CreateDelete 24 = Create|Delete; Edit 27 =
        /// ReadWrite|CreateDelete.
        /// </summary>
        ReadWrite = 3,
        CreateDelete = 24,
        Edit = 27,
        /// <summary>
        /// Standard and Default both equal 7, Read|Write|Execute, so they print the same.
        /// </summary>
        Standard = 7,
        /// <summary>
        /// Manage 56 = Create|Delete|Rename.
        /// </summary>
        Manage = 56,
        Default = 7,
        /// <summary>
        /// Update aliases Rename (32), and Run aliases Execute (4).
        /// </summary>
        Update = 32,
        /// <summary>
        /// Full and All are 63, the low six bits; Move and Share are not included.
        /// </summary>
        Full = 63,
        None = 0,
        All = 63,
        Run = 4,
    }
}
