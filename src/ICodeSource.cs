using System.Collections.Generic;

/// <summary>
/// What every symbology class shares: its data and the messages its checks recorded. Each class
/// names the getter of its encoded value differently, so BarcodeWriter calls each one itself.
/// </summary>
internal interface ICodeSource
{
    string RawData { get; }

    List<string> GetEntries();
}
