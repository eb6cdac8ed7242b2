using AsnLicensing;
using Galois;
using LicenseSupport;
using Resources2;
using Startup;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace GaloisPolynomials
{
	/// <summary>
	/// Polynomial over a Galois field. Coefficients are stored highest degree first, and every
	/// instance except zero has a nonzero leading entry.
	/// </summary>
	[LicenseProvider(typeof(AsnLicenseProvider))]
	internal sealed class GfPolynomial
	{
		private GaloisField field;

		private int[] coefficients;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal int[] GetCoefficients()
		{
			return coefficients;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal int Degree()
		{
			return coefficients.Length - 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal bool IsZero()
		{
			return coefficients[0] == 0;
		}

		/// <summary>
		/// Takes ownership of ret without copying when it has no leading zeros, so the caller must
		/// not change that array afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal GfPolynomial(GaloisField gf, int[] ret)
		{
			LicenseManager.Validate(typeof(GfPolynomial));
			Bootstrapper.Initialize();
			if (ret == null || ret.Length == 0)
			{
				throw new ArgumentException();
			}
			field = gf;
			int num = ret.Length;
			// Strips leading zeros so that Degree and IsZero can read the array's ends directly.
			// For example, {0,0,3,5} becomes {3,5} with degree 1. An all-zero input becomes the
			// field's zero polynomial.
			if (num > 1 && ret[0] == 0)
			{
				int num2 = 1;
				while (num2 < num && ret[num2] == 0)
				{
					num2++;
				}
				if (num2 == num)
				{
					coefficients = gf.GetZero().coefficients;
				}
				else
				{
					coefficients = new int[num - num2];
					Array.Copy(ret, num2, coefficients, 0, coefficients.Length);
				}
			}
			else
			{
				coefficients = ret;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetCoefficient(int a)
		{
			// Index a counts from the constant term. For {3,5}, GetCoefficient(0) is 5 and
			// GetCoefficient(1) is 3.
			return coefficients[coefficients.Length - 1 - a];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int Evaluate(int a)
		{
			if (a == 0)
			{
				return GetCoefficient(0);
			}
			int num = coefficients.Length;
			if (a == 1)
			{
				int num2 = 0;
				for (int i = 0; i < num; i++)
				{
					num2 = GaloisField.Add(num2, coefficients[i]);
				}
				return num2;
			}
			// Horner's rule, starting from the highest-degree coefficient.
			int num3 = coefficients[0];
			for (int j = 1; j < num; j++)
			{
				num3 = GaloisField.Add(field.Multiply(a, num3), coefficients[j]);
			}
			return num3;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal GfPolynomial Add(GfPolynomial o)
		{
			if (!field.Equals(o.field))
			{
				throw new ArgumentException(StringTable.GetString(36852));
			}
			if (IsZero())
			{
				return o;
			}
			if (o.IsZero())
			{
				return this;
			}
			int[] array = coefficients;
			int[] array2 = o.GetCoefficients();
			// Puts the shorter array in array. The longer one's extra high-order terms are copied
			// unchanged, and the rest are added aligned at the constant end. With lengths 2 and 4,
			// num is 2.
			if (array.Length > array2.Length)
			{
				int[] array3 = array;
				array = array2;
				array2 = array3;
			}
			int[] array4 = new int[array2.Length];
			int num = array2.Length - array.Length;
			Array.Copy(array2, 0, array4, 0, num);
			for (int i = num; i < array2.Length; i++)
			{
				array4[i] = GaloisField.Add(array[i - num], array2[i]);
			}
			// The constructor strips any leading terms that cancel to zero.
			return new GfPolynomial(field, array4);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal GfPolynomial Multiply(GfPolynomial other)
		{
			if (!field.Equals(other.field))
			{
				throw new ArgumentException(StringTable.GetString(36852));
			}
			if (IsZero() || other.IsZero())
			{
				return field.GetZero();
			}
			int[] array = coefficients;
			int num = array.Length;
			int[] array2 = other.GetCoefficients();
			int num2 = array2.Length;
			// Degrees 2 and 3 give lengths 3 and 4, so the product has length 6 and degree 5.
			int[] array3 = new int[num + num2 - 1];
			for (int i = 0; i < num; i++)
			{
				int coefficient = array[i];
				for (int j = 0; j < num2; j++)
				{
					array3[i + j] = GaloisField.Add(array3[i + j], field.Multiply(coefficient, array2[j]));
				}
			}
			return new GfPolynomial(field, array3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal GfPolynomial MultiplyByScalar(int scalar)
		{
			if (scalar == 0)
			{
				return field.GetZero();
			}
			if (scalar == 1)
			{
				// Returns this same instance, not a copy.
				return this;
			}
			int num = coefficients.Length;
			int[] array = new int[num];
			for (int i = 0; i < num; i++)
			{
				array[i] = field.Multiply(coefficients[i], scalar);
			}
			return new GfPolynomial(field, array);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal GfPolynomial ShiftAndScale(int degree, int coefficient)
		{
			if (degree < 0)
			{
				throw new ArgumentException();
			}
			if (coefficient == 0)
			{
				return field.GetZero();
			}
			int num = coefficients.Length;
			// The extra low-order slots stay zero, which multiplies by x^degree. For example,
			// {3,5} with degree 2 becomes {3c,5c,0,0}.
			int[] array = new int[num + degree];
			for (int i = 0; i < num; i++)
			{
				array[i] = field.Multiply(coefficients[i], coefficient);
			}
			return new GfPolynomial(field, array);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal GfPolynomial[] DivideWithRemainder(GfPolynomial c)
		{
			if (!field.Equals(c.field))
			{
				throw new ArgumentException(StringTable.GetString(36852));
			}
			if (c.IsZero())
			{
				throw new ArgumentException(StringTable.GetString(36934));
			}
			GfPolynomial quotient = field.GetZero();
			GfPolynomial remainder = this;
			int coefficient = c.GetCoefficient(c.Degree());
			// The divisor's leading inverse is computed once because every step divides by the
			// same leading coefficient.
			int num = field.Inverse(coefficient);
			// Each pass must remove the remainder's leading term, or the loop never ends. The
			// result is {quotient, remainder}.
			while (remainder.Degree() >= c.Degree() && !remainder.IsZero())
			{
				int a = remainder.Degree() - c.Degree();
				int coefficient2 = field.Multiply(remainder.GetCoefficient(remainder.Degree()), num);
				GfPolynomial b = c.ShiftAndScale(a, coefficient2);
				GfPolynomial b2 = field.Monomial(a, coefficient2);
				quotient = quotient.Add(b2);
				remainder = remainder.Add(b);
			}
			return new GfPolynomial[2] { quotient, remainder };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder(8 * Degree());
			for (int num = Degree(); num >= 0; num--)
			{
				int num2 = GetCoefficient(num);
				if (num2 == 0)
				{
					continue;
				}
				if (num2 < 0)
				{
					stringBuilder.Append(StringTable.GetString(36960));
					num2 = -num2;
				}
				else if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(StringTable.GetString(36970));
				}
				if (num == 0 || num2 != 1)
				{
					// Nonzero coefficients are written as powers of a through the field's log, so
					// log 0 prints "1" and log 1 prints "a".
					int num3 = field.Log(num2);
					if (num3 == 0)
					{
						stringBuilder.Append('1');
					}
					else if (num3 == 1)
					{
						stringBuilder.Append('a');
					}
					else
					{
						stringBuilder.Append(StringTable.GetString(36980));
						stringBuilder.Append(num3);
					}
				}
				if (num == 0)
				{
					continue;
				}
				if (num == 1)
				{
					stringBuilder.Append('x');
					continue;
				}
				stringBuilder.Append(StringTable.GetString(36988));
				stringBuilder.Append(num);
			}
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static GfPolynomial()
		{
			Initializer.Run();
		}
	}
}
