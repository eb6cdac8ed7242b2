/// <summary>
/// Where the bars sit across the image when the interpretation line is wider than they are.
/// </summary>
internal enum AlignmentMode
{
    Left,
    Center,
    Right
}
