/*
 * Base for parsers that hold raw text and a message list; Reject adds its message to the list
 * before throwing it, so the message stays recorded after the throw.
 */
using System;
using System.Collections.Generic;

internal abstract class DataParserBase
{
    #region Variables
        protected string rawData;
        protected List<string> entries;
    #endregion

    #region Properties
        public string RawData
        {
            get { return rawData; }
        }

        public List<string> GetEntries()
        {
            return entries;
        }

        public void Reject(string message)
        {
            this.entries.Add(message);
            throw new Exception(message);
        }
    #endregion

    #region Class protected DataParserBase()
    protected DataParserBase()
        {
            this.rawData = "";
            this.entries = new List<string>();
        }
    #endregion

    #region IsNumeric(string data)
    /// <summary>
    /// True when the text parses as an int or every character is a digit, so "-5" and an over-long
    /// digit run both pass. Empty text passes because the loop finds nothing to reject, and null
    /// reaches the catch and returns false.
    /// </summary>
    public bool IsNumeric(string data)
        {
            try
            {
                int i = 0;
                if (!int.TryParse(data, out i))
                {
                    foreach (char ch in data)
                    {
                        if (!char.IsDigit(ch))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    #endregion
}
