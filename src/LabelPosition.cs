/// <summary>
/// Where the interpretation line goes: above or below the bars, and how it is aligned there.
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
