/*
 * Exception type that carries only a message and is serializable.
 */
using System;

[Serializable]
internal sealed class ValidationException : System.Exception
{
    internal ValidationException(string message)
        : base(message)
    {
    }
}
