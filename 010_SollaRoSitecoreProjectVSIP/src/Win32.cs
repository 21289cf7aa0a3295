namespace SollaRo.SitecoreProject.VSIP
{
    /// <summary>
    /// Window messages the tool windows handle themselves.
    /// </summary>
    internal static class Win32
    {
        internal const int WM_KEYDOWN = 0x0100;
    }
}
