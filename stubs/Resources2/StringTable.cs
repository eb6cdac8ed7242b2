namespace Resources2
{
    /// <summary>
    /// STAND-IN for the product's hidden string store. Its data is not part of this project and is
    /// not recreated: every id returns an empty string, so any comparison with a hidden string
    /// fails (command prefix, command letters, orientation letters and the like stay blank).
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return string.Empty;
        }

        internal static string GetString(int id)
        {
            return Get(id);
        }

        // The name under which LicenseGuard reads the store.
        internal static string zVA8qpptQD(int id)
        {
            return Get(id);
        }
    }
}
