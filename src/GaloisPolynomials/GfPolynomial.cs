/*
 * Represents a polynomial whose coefficients are elements of a GaloisField, stored from the
 * highest degree down to the constant term, with leading zeros removed by the constructor. The
 * arithmetic methods combine coefficients only through the field's Add and Multiply, and Add,
 * Multiply and DivideWithRemainder first check that both operands use an equal field. Results not
 * returned by a shortcut are built by the same constructor, so they are normalized again.
 * DivideWithRemainder performs long division from ShiftAndScale, Monomial and Add. ToString writes
 * each coefficient as a power of a through the field's Log.
 */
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
	[LicenseProvider(typeof(AsnLicenseProvider))]
	internal sealed class GfPolynomial
	{
		private GaloisField field;

		/// <summary>
		/// Highest degree first, so {3,5} is 3x + 5; never empty, and index 0 is non-zero except in
		/// a zero polynomial.
		/// </summary>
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
			// The zero polynomial {0} also has degree 0.
			return coefficients.Length - 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal bool IsZero()
		{
			// Checking only the leading coefficient is enough because the constructor strips
			// leading zeros.
			return coefficients[0] == 0;
		}

		/// <summary>
		/// Takes ownership of values without copying when it has no leading zeros, so the caller must
		/// not change that array afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal GfPolynomial(GaloisField field, int[] values)
		{
			LicenseManager.Validate(typeof(GfPolynomial));
			Bootstrapper.Initialize();
			if (values == null || values.Length == 0)
			{
				throw new ArgumentException();
			}
			this.field = field;
			int length = values.Length;
			// Leading zeros are skipped, so {0,0,4,1} becomes the copy {4,1}; a one-element array
			// is kept even when it is {0}.
			if (length > 1 && values[0] == 0)
			{
				int firstNonZero = 1;
				while (firstNonZero < length && values[firstNonZero] == 0)
				{
					firstNonZero++;
				}
				if (firstNonZero == length)
				{
					// An all-zero input shares the coefficients of the field's zero polynomial
					// instead of allocating a new array.
					coefficients = field.GetZero().coefficients;
				}
				else
				{
					coefficients = new int[length - firstNonZero];
					Array.Copy(values, firstNonZero, coefficients, 0, coefficients.Length);
				}
			}
			else
			{
				coefficients = values;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetCoefficient(int degree)
		{
			// The degree counts from the constant term. For {3,5}, GetCoefficient(0) is 5 and
			// GetCoefficient(1) is 3.
			return coefficients[coefficients.Length - 1 - degree];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int Evaluate(int a)
		{
			// At 0 every power of x vanishes, leaving only the constant term.
			if (a == 0)
			{
				return GetCoefficient(0);
			}
			int length = coefficients.Length;
			// At 1 every power of x is 1, so the value is the field sum of all coefficients.
			if (a == 1)
			{
				int sum = 0;
				for (int i = 0; i < length; i++)
				{
					sum = GaloisField.Add(sum, coefficients[i]);
				}
				return sum;
			}
			// Horner's scheme: for {2,3,4}, the value is (2·a + 3)·a + 4, computed with field
			// arithmetic.
			int result = coefficients[0];
			for (int j = 1; j < length; j++)
			{
				result = GaloisField.Add(field.Multiply(a, result), coefficients[j]);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal GfPolynomial Add(GfPolynomial other)
		{
			if (!field.Equals(other.field))
			{
				throw new ArgumentException(StringTable.GetString(36852));
			}
			// These shortcuts return an operand itself rather than a new polynomial.
			if (IsZero())
			{
				return other;
			}
			if (other.IsZero())
			{
				return this;
			}
			int[] smaller = coefficients;
			int[] larger = other.GetCoefficients();
			// Puts the shorter array in smaller. The longer one's extra high-order terms are copied
			// unchanged, and the rest are added aligned at the constant end. With lengths 2 and 4,
			// lengthDifference is 2.
			if (smaller.Length > larger.Length)
			{
				int[] swap = smaller;
				smaller = larger;
				larger = swap;
			}
			int[] sum = new int[larger.Length];
			int lengthDifference = larger.Length - smaller.Length;
			Array.Copy(larger, 0, sum, 0, lengthDifference);
			for (int i = lengthDifference; i < larger.Length; i++)
			{
				sum[i] = GaloisField.Add(smaller[i - lengthDifference], larger[i]);
			}
			// The constructor strips any leading zeros that appear when the high-order terms
			// cancel.
			return new GfPolynomial(field, sum);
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
			int[] a = coefficients;
			int aLength = a.Length;
			int[] b = other.GetCoefficients();
			int bLength = b.Length;
			// Lengths m and n give m+n-1 coefficients; since both arrays are stored highest-first,
			// a[i]·b[j] lands at index i+j, so lengths 2 and 3 give 4.
			int[] product = new int[aLength + bLength - 1];
			for (int i = 0; i < aLength; i++)
			{
				int coefficient = a[i];
				for (int j = 0; j < bLength; j++)
				{
					product[i + j] = GaloisField.Add(product[i + j], field.Multiply(coefficient, b[j]));
				}
			}
			return new GfPolynomial(field, product);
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
				return this;
			}
			int length = coefficients.Length;
			int[] product = new int[length];
			for (int i = 0; i < length; i++)
			{
				product[i] = field.Multiply(coefficients[i], scalar);
			}
			return new GfPolynomial(field, product);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal GfPolynomial ShiftAndScale(int degree, int coefficient)
		{
			if (degree < 0)
			{
				throw new ArgumentException();
			}
			// Scaling by 0 gives zero whatever the shift.
			if (coefficient == 0)
			{
				return field.GetZero();
			}
			int length = coefficients.Length;
			// The extra degree slots stay 0, which multiplies by x^degree: {3,5} with degree 2 and
			// coefficient c becomes {3c,5c,0,0}.
			int[] product = new int[length + degree];
			for (int i = 0; i < length; i++)
			{
				product[i] = field.Multiply(coefficients[i], coefficient);
			}
			return new GfPolynomial(field, product);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal GfPolynomial[] DivideWithRemainder(GfPolynomial divisor)
		{
			if (!field.Equals(divisor.field))
			{
				throw new ArgumentException(StringTable.GetString(36852));
			}
			if (divisor.IsZero())
			{
				throw new ArgumentException(StringTable.GetString(36934));
			}
			GfPolynomial quotient = field.GetZero();
			GfPolynomial remainder = this;
			// The inverse of the divisor's leading coefficient is computed once and reused for
			// every quotient term.
			int leadingCoefficient = divisor.GetCoefficient(divisor.Degree());
			int inverseLeading = field.Inverse(leadingCoefficient);
			// Each pass builds a term of the same degree and leading coefficient as the remainder
			// and combines it through Add. The loop ends when the remainder is zero or its degree
			// falls below the divisor's.
			while (remainder.Degree() >= divisor.Degree() && !remainder.IsZero())
			{
				int degreeDifference = remainder.Degree() - divisor.Degree();
				int scale = field.Multiply(remainder.GetCoefficient(remainder.Degree()), inverseLeading);
				GfPolynomial term = divisor.ShiftAndScale(degreeDifference, scale);
				GfPolynomial quotientTerm = field.Monomial(degreeDifference, scale);
				quotient = quotient.Add(quotientTerm);
				remainder = remainder.Add(term);
			}
			// Index 0 holds the quotient and index 1 the remainder.
			return new GfPolynomial[2] { quotient, remainder };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder(8 * Degree());
			for (int degree = Degree(); degree >= 0; degree--)
			{
				int coefficient = GetCoefficient(degree);
				if (coefficient == 0)
				{
					continue;
				}
				// One string-table entry comes before a negated coefficient, and another separates
				// later positive terms from earlier output.
				if (coefficient < 0)
				{
					builder.Append(StringTable.GetString(36960));
					coefficient = -coefficient;
				}
				else if (builder.Length > 0)
				{
					builder.Append(StringTable.GetString(36970));
				}
				// A coefficient of 1 is omitted except on the constant term; log 0 prints '1', log
				// 1 prints 'a', and larger logs print a string-table prefix plus the exponent.
				if (degree == 0 || coefficient != 1)
				{
					int alphaPower = field.Log(coefficient);
					if (alphaPower == 0)
					{
						builder.Append('1');
					}
					else if (alphaPower == 1)
					{
						builder.Append('a');
					}
					else
					{
						builder.Append(StringTable.GetString(36980));
						builder.Append(alphaPower);
					}
				}
				if (degree == 0)
				{
					continue;
				}
				// Degree 1 prints a bare 'x'; higher degrees append a string-table entry and then
				// the degree number.
				if (degree == 1)
				{
					builder.Append('x');
					continue;
				}
				builder.Append(StringTable.GetString(36988));
				builder.Append(degree);
			}
			return builder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static GfPolynomial()
		{
			Initializer.Run();
		}
	}
}
