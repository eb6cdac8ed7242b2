using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using FontModel;
using TextScanning;

namespace FontMetrics
{
    /// <summary>
    /// The printer's fonts: the cell size of each built-in font, the system font that draws it,
    /// the aliases that ^CW and ^A@ give to font files, and the widest-glyph width of each font.
    /// </summary>
    internal static class FontCache
    {
        /// <summary>
        /// Cell width and height in dots of the built-in fonts (the printer's font matrix).
        /// </summary>
        private static readonly Dictionary<string, SizeF> cells = new Dictionary<string, SizeF>
        {
            { "A", new SizeF(5, 9) },
            { "B", new SizeF(7, 11) },
            { "C", new SizeF(10, 18) },
            { "D", new SizeF(10, 18) },
            { "E", new SizeF(15, 28) },
            { "F", new SizeF(13, 26) },
            { "G", new SizeF(40, 60) },
            { "H", new SizeF(13, 21) },
            { "GS", new SizeF(24, 24) },
            { "0", new SizeF(12, 15) },
        };

        private static readonly Dictionary<string, string> aliases = new Dictionary<string, string>();
        private static readonly Dictionary<string, int> maxWidths = new Dictionary<string, int>();

        /// <summary>
        /// The cell of a built-in font at the nominal scale (dots times the tolerance); other
        /// names get the cell of the scalable font 0.
        /// </summary>
        internal static SizeF GetCellSize(string name)
        {
            SizeF cell;
            if (name == null || !cells.TryGetValue(name, out cell))
            {
                cell = cells["0"];
            }
            return new SizeF(cell.Width * ScanContext.GetTolerance(), cell.Height * ScanContext.GetTolerance());
        }

        /// <summary>
        /// Makes a font name stand for a font file, e.g. "E:ARIAL.TTF" or "ARIAL".
        /// </summary>
        internal static void AddAlias(string name, string fileName)
        {
            lock (aliases)
            {
                aliases[name] = fileName;
            }
        }

        /// <summary>
        /// The system font and style that draw a font name: an alias names its font file's family,
        /// font 0 is a bold sans serif, the other built-in fonts a fixed-width face.
        /// </summary>
        internal static StyledName ResolveEntry(string name)
        {
            string fileName;
            lock (aliases)
            {
                if (name != null && aliases.TryGetValue(name, out fileName))
                {
                    return new StyledName(Path.GetFileNameWithoutExtension(fileName.Substring(fileName.IndexOf(':') + 1)), FontStyle.Regular);
                }
            }
            if (name != null && cells.ContainsKey(name) && name != "0")
            {
                return new StyledName("DejaVu Sans Mono", FontStyle.Regular);
            }
            return new StyledName("DejaVu Sans Condensed", FontStyle.Bold);
        }

        /// <summary>
        /// A font of the entry at a size in pixels; a size below one pixel gives a one-pixel font.
        /// </summary>
        internal static Font CreateFont(StyledName entry, float size)
        {
            FontFamily family = FindFontFamily(entry.Name);
            FontStyle style = family.IsStyleAvailable(entry.GetStyle()) ? entry.GetStyle() : FontStyle.Regular;
            return new Font(family, Math.Max(1f, size), style, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// The width in pixels of the font's widest printable ASCII glyph, at least 1.
        /// </summary>
        internal static int MeasureMaxWidth(Graphics graphics, Font font)
        {
            string key = font.Name + "|" + font.Style + "|" + font.Size;
            lock (maxWidths)
            {
                int width;
                if (!maxWidths.TryGetValue(key, out width))
                {
                    width = 1;
                    for (char ch = ' '; ch <= '~'; ch++)
                    {
                        width = Math.Max(width, TextRenderer.MeasureText(graphics, ch.ToString(), font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding).Width);
                    }
                    maxWidths[key] = width;
                }
                return width;
            }
        }

        /// <summary>
        /// The installed family of that name (case and spaces ignored), else the generic sans
        /// serif family.
        /// </summary>
        internal static FontFamily FindFontFamily(string name)
        {
            string wanted = (name ?? string.Empty).Replace(" ", string.Empty);
            foreach (FontFamily family in new InstalledFontCollection().Families)
            {
                if (wanted.Length > 0 && string.Equals(family.Name.Replace(" ", string.Empty), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    return family;
                }
            }
            return FontFamily.GenericSansSerif;
        }
    }
}
