namespace CursorTypes
{
    /// <summary>
    /// Matrix of signed cells read and written as (x, y) and stored as rows, array[y][x]. The QR
    /// encoder keeps -1 for a cell not yet placed, 0 for light and 1 for dark.
    /// </summary>
    internal sealed class CursorPosition
    {
        private readonly sbyte[][] cells;

        private readonly int width;

        private readonly int height;

        internal CursorPosition(int width, int height)
        {
            this.width = width;
            this.height = height;
            cells = new sbyte[height][];
            for (int y = 0; y < height; y++)
            {
                cells[y] = new sbyte[width];
            }
        }

        internal int GetWidth()
        {
            return width;
        }

        internal int GetHeight()
        {
            return height;
        }

        internal sbyte[][] GetArray()
        {
            return cells;
        }

        internal int Get(int x, int y)
        {
            return cells[y][x];
        }

        internal void Set(int x, int y, int value)
        {
            cells[y][x] = (sbyte)value;
        }

        internal void Clear(int value)
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    cells[y][x] = (sbyte)value;
                }
            }
        }
    }
}
