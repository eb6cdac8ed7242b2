using System;

namespace WELVOBEX.ZPL.Exceptions
{
    /// <summary>
    /// Thrown by a command processor for a command or parameter it does not support. The
    /// processor has consumed the command's data first, so the converter goes on with the next
    /// command.
    /// </summary>
    public class NotSupportExcetion : Exception
    {
        public NotSupportExcetion(string message) : base(message)
        {
        }
    }
}
