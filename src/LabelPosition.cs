/// <summary>
/// Where the interpretation line goes: above or below the bars, and how it is aligned there.
/// BarcodeWriter reads the order: the three TOP members first, then left, centre, right in each row.
/// </summary>
internal enum LabelPosition
{
    TOPLEFT,
    TOPCENTER,
    TOPRIGHT,
    BOTTOMLEFT,
    BOTTOMCENTER,
    BOTTOMRIGHT
}
