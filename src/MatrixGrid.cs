using System.Drawing.Imaging;

using DeviceControl;
using Matrices;

/// <summary>
/// Copies a square module matrix of side GetDimension() into a BoolMatrix, any nonzero cell becoming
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
    internal MatrixGrid(DeviceState state)
    {
        //  Initialize
        SetGrid(new BoolMatrix(state.GetDimension()));

        // Both loops use GetDimension(), so a non-square source is read only in its top-left square.
        for (int i = 0; i < state.GetDimension(); i++)
        {
            for (int j = 0; j < state.GetDimension(); j++)
            {
                GetGrid()[i, j] = !(state.GetMatrix().Get(i, j) == 0);
            }
        }
    }
    #endregion
}
