using System.Drawing.Imaging;

using DeviceControl;
using Matrices;

/// <summary>
/// Copies a square cursor grid of side GetStart() into a BoolMatrix, any nonzero cell becoming
/// true.
/// </summary>
internal class MatrixGrid
{
    private BoolMatrix grid;

    #region Property internal BoolMatrix Grid
    internal BoolMatrix GetGrid()
    {
        return this.grid;
    }

    private void SetGrid(BoolMatrix value)
    {
        this.grid = value;
    }
    #endregion

    #region Class internal MatrixGrid(DeviceState c)
    internal MatrixGrid(DeviceState c)
    {
        //  Initialize
        SetGrid(new BoolMatrix(c.GetStart()));

        // Both loops use GetStart(), so a non-square source is read only in its top-left square.
        for (int i = 0; i < c.GetStart(); i++)
        {
            for (int j = 0; j < c.GetStart(); j++)
            {
                GetGrid()[i, j] = !(c.GetCursor().F5RFtwHrAm(i, j) == 0);
            }
        }
    }
    #endregion
}
