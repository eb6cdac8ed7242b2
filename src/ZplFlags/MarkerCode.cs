namespace ZplFlags
{
    /// <summary>
    /// Error-correction level codes, numbered as MarkerKind's code (L 0, M 1, Q 2, H 3). UTF8,
    /// Primary and Secondary are the same values under the names the ^BQ reader combines with |:
    /// UTF8 is the start value (L), Primary | Secondary gives H and Secondary alone gives Q.
    /// </summary>
    internal enum MarkerCode
    {
        Solid = 0,
        Hollow = 1,
        Dashed = 2,
        Outline = 3,
        UTF8 = 0,
        Primary = 1,
        Secondary = 2
    }
}
