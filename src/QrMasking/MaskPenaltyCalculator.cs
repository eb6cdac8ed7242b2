/*
 * Scores a module matrix, where 1 is a dark cell, by penalty rules. The rules cover runs of equal
 * cells along rows and columns, equal 2x2 blocks, 1:1:3:1:1 runs with four light cells beside
 * them, and dark-versus-light imbalance. ShouldApplyMask separately decides whether a given mask
 * pattern flips a cell at (x, y). Every member is static, and the private constructor blocks
 * instantiation.
 */
using System;
using System.Runtime.CompilerServices;
using CursorTypes;
namespace QrMasking
{
	internal sealed class MaskPenaltyCalculator
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private MaskPenaltyCalculator()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ComputePenalty(CursorPosition matrix)
		{
			return RunLengthPenalty(matrix, true) + RunLengthPenalty(matrix, false);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int BlockPenalty(CursorPosition matrix)
		{
			int penalty = 0;
			sbyte[][] array = matrix.GetArray();
			int width = matrix.GetWidth();
			for (int height = matrix.GetHeight(), y = 0; y < height - 1; y++)
			{
				for (int x = 0; x < width - 1; x++)
				{
					int value = array[y][x];
					if (value == array[y][x + 1] && value == array[y + 1][x] && value == array[y + 1][x + 1])
					{
						// Overlapping squares count separately, so a uniform 3x2 area holds two
						// squares and scores 6.
						penalty += 3;
					}
				}
			}
			return penalty;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int FinderPatternPenalty(CursorPosition matrix)
		{
			int penalty = 0;
			sbyte[][] array = matrix.GetArray();
			int width = matrix.GetWidth();
			for (int height = matrix.GetHeight(), y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					if (x + 6 < width && array[y][x] == 1 && array[y][x + 1] == 0 && array[y][x + 2] == 1 && array[y][x + 3] == 1 && array[y][x + 4] == 1 && array[y][x + 5] == 0 && array[y][x + 6] == 1)
					{
						// The 1011101 run needs four light cells on at least one side that stays
						// inside the matrix, and a pattern with both sides qualifying still adds
						// 40 only once.
						if ((x + 10 < width && array[y][x + 7] == 0 && array[y][x + 8] == 0 && array[y][x + 9] == 0 && array[y][x + 10] == 0) || (x - 4 >= 0 && array[y][x - 1] == 0 && array[y][x - 2] == 0 && array[y][x - 3] == 0 && array[y][x - 4] == 0))
						{
							penalty += 40;
						}
					}
					if (y + 6 < height && array[y][x] == 1 && array[y + 1][x] == 0 && array[y + 2][x] == 1 && array[y + 3][x] == 1 && array[y + 4][x] == 1 && array[y + 5][x] == 0 && array[y + 6][x] == 1)
					{
						if ((y + 10 < height && array[y + 7][x] == 0 && array[y + 8][x] == 0 && array[y + 9][x] == 0 && array[y + 10][x] == 0) || (y - 4 >= 0 && array[y - 1][x] == 0 && array[y - 2][x] == 0 && array[y - 3][x] == 0 && array[y - 4][x] == 0))
						{
							penalty += 40;
						}
					}
				}
			}
			return penalty;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DarkBalancePenalty(CursorPosition matrix)
		{
			int numDarkCells = 0;
			sbyte[][] array = matrix.GetArray();
			int width = matrix.GetWidth();
			int height;
			int y;
			int x;
			for (height = matrix.GetHeight(), y = 0; y < height; y++)
			{
				for (x = 0; x < width; x++)
				{
					if (array[y][x] == 1)
					{
						numDarkCells++;
					}
				}
			}
			int numTotalCells = matrix.GetHeight() * matrix.GetWidth();
			double darkRatio = (double)numDarkCells / numTotalCells;
			// Each full 5-point step away from 50 percent dark adds 10: 250 dark cells out of 441
			// is 56.7 percent, and 6.7 / 5 truncates to 1, giving 10.
			return (int)(Math.Abs(darkRatio * 100d - 50d) / 5d) * 10;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShouldApplyMask(int maskPattern, int x, int y)
		{
			if (!DeviceControl.DeviceState.IsValidMaskPattern(maskPattern))
			{
				throw new ArgumentException(Resources2.StringTable.GetString(17308));
			}
			int intermediate;
			int temp;
			switch (maskPattern)
			{
			case 0:
				// + binds tighter than &, so this is (y + x) & 1; for example x = 1, y = 2 gives
				// 1, and the cell is not masked.
				intermediate = y + x & 1;
				break;
			case 1:
				intermediate = (y & 1);
				break;
			case 2:
				intermediate = x % 3;
				break;
			case 3:
				intermediate = (y + x) % 3;
				break;
			case 4:
				// For non-negative y the logical shift equals y / 2, giving (y / 2 + x / 3) & 1.
				intermediate = Conversions.ConversionHelper.ShiftRightLogical(y, 1) + x / 3 & 1;
				break;
			case 5:
				temp = y * x;
				// There is no trailing & 1 here, so the sum is zero only when temp is both even
				// and a multiple of 3.
				intermediate = ((temp & 1) + temp % 3);
				break;
			case 6:
				temp = y * x;
				intermediate = ((temp & 1) + temp % 3 & 1);
				break;
			case 7:
				temp = y * x;
				intermediate = (temp % 3 + (y + x & 1) & 1);
				break;
			default:
				throw new ArgumentException(Resources2.StringTable.GetString(17352) + maskPattern);
			}
			return intermediate == 0;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int RunLengthPenalty(CursorPosition matrix, bool isHorizontal)
		{
			int penalty = 0;
			int numSameCells = 0;
			// -1 matches no 0 or 1 cell, so the first cell starts a new run.
			int previousCell = -1;
			int outerLimit = isHorizontal ? matrix.GetHeight() : matrix.GetWidth();
			int innerLimit = (isHorizontal ? matrix.GetWidth() : matrix.GetHeight());
			sbyte[][] array = matrix.GetArray();
			for (int i = 0; i < outerLimit; i++)
			{
				for (int j = 0; j < innerLimit; j++)
				{
					int cell = isHorizontal ? array[i][j] : array[j][i];
					if (cell == previousCell)
					{
						numSameCells++;
						// A run of exactly five scores 3 and each further cell adds 1, so a run of
						// seven scores 5.
						if (numSameCells == 5)
						{
							penalty += 3;
						}
						else if (numSameCells > 5)
						{
							penalty++;
						}
					}
					else
					{
						numSameCells = 1;
						previousCell = cell;
					}
				}
				// Zeroing the count makes a run that continues onto the next line restart at 1, so
				// runs never carry across lines.
				numSameCells = 0;
			}
			return penalty;
		}
	}
}
