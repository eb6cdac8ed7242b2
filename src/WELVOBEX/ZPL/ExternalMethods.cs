using System.Text.RegularExpressions;

namespace WELVOBEX.ZPL
{
    /// <summary>
    /// Helpers for the command processors.
    /// </summary>
    internal static class ExternalMethods
    {
        private static readonly Regex integer = new Regex(@"^[+-]?[0-9]+$");

        /// <summary>
        /// True for an optionally signed integer only; guards Convert.ToInt32 and Convert.ToSingle.
        /// </summary>
        internal static bool IsNumber(string text)
        {
            return text != null && integer.IsMatch(text);
        }
    }
}
