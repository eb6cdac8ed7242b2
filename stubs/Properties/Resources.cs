namespace WELVOBEX.ZPL.Properties
{
    /// <summary>
    /// STAND-IN for the hidden embedded resources. Their data is not part of this project and is
    /// not recreated: every resource is empty.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] Bp4F1RAGed()
        {
            return new byte[0];
        }
    }
}
