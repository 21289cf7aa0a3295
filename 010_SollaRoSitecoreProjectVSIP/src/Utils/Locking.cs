namespace SollaRo.Padlock
{
    /// <summary>
    /// Client side of the connector lock: answers the connector's unlock code with the code signed by
    /// the package. The signing key is kept in the package's protected string table, which this build
    /// does not carry, so no key can be made here and the connector stays locked.
    /// </summary>
    internal static class Locking
    {
        internal static string GetKey(string code)
        {
            throw new PadlockException("The connector unlock key is not available in this build.", code);
        }
    }
}
