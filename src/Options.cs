namespace Microsoft.Msn.Toolbar.Search
{
    /// <summary>
    /// The options of the search app.
    /// </summary>
    internal class Options
    {
    }
}
