namespace ProcessMemoryTools
{
    /// <summary>
    /// STAND-IN for the second hidden string store. Its data is not part of this project and is
    /// not recreated: every id returns an empty string.
    /// </summary>
    internal static class ProcessMemoryAccessor
    {
        internal static string DecryptString(int id)
        {
            return string.Empty;
        }
    }
}
