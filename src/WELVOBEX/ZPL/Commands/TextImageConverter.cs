using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text;

namespace WELVOBEX.ZPL.Commands
{
    /// <summary>
    /// Turns stored ZPL graphic data, the body of a ~DG download ("name,total bytes,bytes per
    /// row,data"), into a 1-bit image. The data is hex with ZPL's run-length compression, or
    /// Base64 after :B64: or zlib-compressed Base64 after :Z64:. A set bit is a black dot.
    /// </summary>
    internal static class TextImageConverter
    {
        internal static Image ToImage(string download)
        {
            string[] parts = download.Split(new char[] { ',' }, 4);
            int total = int.Parse(parts[1].Trim());
            int rowBytes = int.Parse(parts[2].Trim());
            int rows = total / rowBytes;
            string data = parts[3];
            int end = data.IndexOfAny(new char[] { '^', '~' });
            if (end >= 0)
            {
                data = data.Substring(0, end);
            }
            StringBuilder compact = new StringBuilder();
            foreach (char ch in data)
            {
                if (!char.IsWhiteSpace(ch))
                {
                    compact.Append(ch);
                }
            }
            data = compact.ToString();
            byte[] dots = data.StartsWith(":Z64:") || data.StartsWith(":B64:") ? FromBase64(data) : FromHex(data, rowBytes, rows);

            Bitmap image = new Bitmap(rowBytes * 8, rows, PixelFormat.Format1bppIndexed);
            BitmapData locked = image.LockBits(new Rectangle(0, 0, image.Width, rows), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            try
            {
                // The default palette has black at index 0, so the dots are inverted.
                byte[] row = new byte[rowBytes];
                for (int y = 0; y < rows; y++)
                {
                    for (int x = 0; x < rowBytes; x++)
                    {
                        int i = y * rowBytes + x;
                        row[x] = (byte)~(i < dots.Length ? dots[i] : 0);
                    }
                    Marshal.Copy(row, 0, locked.Scan0 + y * locked.Stride, rowBytes);
                }
            }
            finally
            {
                image.UnlockBits(locked);
            }
            return image;
        }

        /// <summary>
        /// ":Z64:" or ":B64:", the Base64 text, then ":" and a CRC that is not checked.
        /// </summary>
        private static byte[] FromBase64(string data)
        {
            string text = data.Substring(5);
            int crc = text.IndexOf(':');
            byte[] bytes = Convert.FromBase64String(crc >= 0 ? text.Substring(0, crc) : text);
            if (data.StartsWith(":B64:"))
            {
                return bytes;
            }
            // A zlib stream: two header bytes, then deflate data.
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(bytes, 2, bytes.Length - 2), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                inflate.CopyTo(output);
                return output.ToArray();
            }
        }

        /// <summary>
        /// Hex digits, where G-Y repeat the next digit 1-19 times and g-z 20-400 times (counts
        /// add up), "," fills the rest of the row with 0, "!" with 1 bits, and ":" repeats the
        /// previous row.
        /// </summary>
        private static byte[] FromHex(string data, int rowBytes, int rows)
        {
            int rowDigits = rowBytes * 2;
            StringBuilder digits = new StringBuilder(rowDigits * rows);
            string previous = new string('0', rowDigits);
            StringBuilder row = new StringBuilder(rowDigits);
            int count = 0;
            foreach (char ch in data)
            {
                if (ch >= 'G' && ch <= 'Y')
                {
                    count += ch - 'F';
                    continue;
                }
                if (ch >= 'g' && ch <= 'z')
                {
                    count += (ch - 'f') * 20;
                    continue;
                }
                if (ch == ',' || ch == '!')
                {
                    row.Append(ch == ',' ? '0' : 'F', rowDigits - row.Length);
                }
                else if (ch == ':')
                {
                    row.Append(previous.Substring(row.Length));
                }
                else if (Uri.IsHexDigit(ch))
                {
                    row.Append(ch, Math.Min(Math.Max(count, 1), rowDigits - row.Length));
                }
                count = 0;
                if (row.Length == rowDigits)
                {
                    previous = row.ToString();
                    digits.Append(previous);
                    row.Clear();
                }
            }
            digits.Append(row);
            byte[] bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(digits.ToString(i * 2, 2), 16);
            }
            return bytes;
        }
    }
}
