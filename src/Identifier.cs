/*
 * Wraps a fixed integer value; Create checks that it lies in 0 to 999999, hands values below 900
 * to a factory and returns null for 900 and above.
 */
using System;

internal abstract class Identifier
{
    #region Variables
    private int value;
    #endregion

    #region Properties
    internal virtual int Value
    {
        get { return this.value; }
    }
    #endregion

    #region Class internal Identifier(int value)
    internal Identifier(int value)
    {
        this.value = value;
    }
    #endregion

    #region Method static internal Identifier Create
    internal static Identifier Create(int value)
    {
        // Out-of-range values throw ArgumentException rather than returning null.
        if ((value < 0) || (value > 999999))
        {
            throw new ArgumentException("Invalid CODE 39. Count = " + value);
        }

        if (value < 900)
        {
            return EncodingModes.InstanceFactory.FromId(value);
        }

        return null;
    }
    #endregion
}
