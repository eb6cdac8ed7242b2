/*
 * Implements arithmetic in a 256-element binary field using precomputed exponent and logarithm
 * tables. The tables are built from a reduction value passed to the private constructor. Two
 * shared fields are created in the static constructor, one from 285 and one from 301. Addition is
 * XOR. Multiplication and inversion work by adding or negating logarithms modulo 255. Each field
 * also keeps zero and one polynomials that are built after its tables, so polynomial code can use
 * the field arithmetic right away.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

using System.Security;
namespace Galois
{
    [LicenseProvider(typeof(AsnLicensing.LicenseKeyProvider))]
    internal sealed class GaloisField
    {
        internal static readonly GaloisField QrCodeField;
        internal static readonly GaloisField AlternateField;

        private int[] expTable;
        private int[] logTable;
        private GaloisPolynomials.GfPolynomial zero;
        private GaloisPolynomials.GfPolynomial one;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal GaloisPolynomials.GfPolynomial
        GetZero()
        {
            return zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal GaloisPolynomials.GfPolynomial GetOne()
        {
            return one;
        }

        // constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        private GaloisField(int primitive)
        {
            System.ComponentModel.LicenseManager.Validate(typeof(GaloisField));

            LicenseSupport.Bootstrapper.Run();
            // The exponent loop fills all 256 entries, so expTable[255] wraps back to 1. Inverse
            // relies on that entry.
            expTable = new int[256];
            logTable = new int[256];
            int x = 1;
            int i;

            for (i = 0; i < 256; i++)
            {
                expTable[i] = x;
                x <<= 1;
                // Doubling can reach at most 510. Both reduction values have bit 8 set (285 = 256
                // + 29, 301 = 256 + 45), so the XOR clears that bit and keeps x below 256.
                if (x >= 256)
                {
                    x ^= primitive;
                }
            }

            int j;

            // This stops at 254 so that expTable[255], which is 1, does not overwrite logTable[1]
            // = 0. logTable[0] stays 0, which is why Log rejects zero.
            for (j = 0; j < 255; j++)
            {
                logTable[expTable[j]] = j;
            }

            int[] zeroCoefficients = new int[1];
            zeroCoefficients[0] = 0;
            zero = new GaloisPolynomials.GfPolynomial(this, zeroCoefficients);
            one = new GaloisPolynomials.GfPolynomial(this, new int[]
            {
                1
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal GaloisPolynomials.GfPolynomial Monomial(int degree,
            int coefficient)
        {
            if (degree < 0)
            {
                throw new System.ArgumentException();
            }
            // A zero coefficient returns the shared zero polynomial whatever the degree.
            if (coefficient == 0)
            {
                return zero;
            }
            // The coefficient goes first and is followed by degree zeros. For example, Monomial(2,
            // 5) builds {5, 0, 0}.
            int[] coefficients = new int[(degree + 1)];

            coefficients[0] = coefficient;

            return new GaloisPolynomials.GfPolynomial(this, coefficients);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int Add(int a,
            int b)
        {
            return (a ^ b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int Exp(int a)
        {
            // There is no range check. Indexes 0 to 255 are valid, and anything else throws
            // IndexOutOfRangeException.
            return expTable[a];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int Log(int a)
        {
            if (a == 0)
            {
                throw new System.ArgumentException();
            }

            return logTable[a];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int Inverse(int a)
        {
            if (a == 0)
            {
                throw new System.ArithmeticException();
            }

            // Since log(a) + log(a^-1) = 255, the result is expTable[255 - log a]. For a = 1, log
            // is 0 and expTable[255] is 1.
            return expTable[(255 - logTable[a])];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int Multiply(int a,
            int b)
        {
            if (((a == 0) || (b == 0)))
            {
                return 0;
            }
            if (a == 1)
            {
                return b;
            }
            if (b == 1)
            {
                return a;
            }

            // The log sum can reach 508, so it is reduced modulo 255. In QrCodeField, 2 * 128
            // gives logs 1 and 7, and expTable[8] = 256 ^ 285 = 29.
            return expTable[((logTable[a] + logTable[b]) % 255)];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static GaloisField()
        {
            Startup.Initializer.Initialize();
            LicenseSupport.Bootstrapper.Run();

            QrCodeField = new GaloisField(285);
            AlternateField = new GaloisField(301);
        }
    }
}
