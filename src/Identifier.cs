using System;

internal abstract class Identifier
{
    #region Variables
    private int _Z39_Code;
    #endregion

    #region Properties
    internal virtual int Value
    {
        get { return this._Z39_Code; }
    }
    #endregion

    #region Class internal Identifier(int c)
    internal Identifier(int c)
    {
        this._Z39_Code = c;
    }
    #endregion

    #region Method static internal Identifier Create
    /// <summary>
    /// Accepts 0 to 999999; values below 900 go to the factory and values from 900 upward return
    /// null.
    /// </summary>
    internal static Identifier Create(int _Count)
    {
        // Negative or over-range counts throw ArgumentException with the count in the message.
        if ((_Count < 0) || (_Count > 999999))
        {
            throw new ArgumentException("Invalid CODE 39. Count = " + _Count);
        }

        if (_Count < 900)
        {
            return EncodingModes.InstanceFactory.FromId(_Count);
        }

        return null;
    }
    #endregion
}
