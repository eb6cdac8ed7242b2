/// <summary>
/// The symbologies BarcodeWriter can draw. Callers search ToString() for "128", so the Code 128
/// members keep that in their names.
/// </summary>
internal enum BarcodeType
{
    CODE11,
    CODE128,
    CODE128A,
    CODE128B,
    CODE128C,
    Interleaved2of5,
    CODE39,
    EAN8,
    UPCE,
    CODE93,
    BOOKLAND,
    EAN13,
    Industrial2of5,
    Standard2of5,
    LOGMARS,
    MSI_2Mod10,
    Modified_Plessey,
    UPCA,
    PostNet,
    ITF14,
    JAN13,
    UPC_SUPPLEMENTAL_2DIGIT,
    UPC_SUPPLEMENTAL_5DIGIT,
    TELEPEN
}
