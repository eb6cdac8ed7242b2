namespace Matrices
{
	/// <summary> Class that lets one easily set single pixels in a QR Code symbol.
	/// </summary>
	internal class BoolMatrix
	{

		/// <summary>
		/// The matrix is indexed [x, y] and is always square, so Dimension reads only the first
		/// axis.
		/// </summary>
		private readonly bool[,] bits;

		/// <param name="dimension">symbol width and height, in pixels
		/// </param>
		internal BoolMatrix(int dimension)
		{
			bits = new bool[dimension, dimension];
		}

		/// <summary>
		/// Gets the dimension.
		/// </summary>
		/// <returns> the width and height of the matrix, in pixels
		/// </returns>
		internal int Dimension()
		{
			return bits.GetLength(0);
		}

		/// <summary>
		/// Coordinates outside 0 to Dimension() - 1 throw IndexOutOfRangeException.
		/// </summary>
		internal bool this[int x, int y]
		{
			get
			{
				return bits[x, y];
			}
			set
			{
				bits[x, y] = value;
			}
		}
	}
}
