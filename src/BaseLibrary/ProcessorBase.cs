namespace BaseLibrary
{
    /// <summary>
    /// One ZPL command: the converter sets the read position just after the command name and
    /// calls Processing with the label's Graphics, or with null for the measuring pass.
    /// </summary>
    internal interface ProcessorBase
    {
        void Processing(object graphicsObject);
    }
}
