/*
 * Searches for a prime of a requested bit size: it draws a random odd number and steps it up by
 * two until the number passes small-divisor checks, an overridable acceptance hook and the
 * primality test configured on PrimeGeneratorBase. GenerateNewPrime forwards to Resolve, which
 * reads the bound, test and confidence through static helpers that cast their object arguments. A
 * uint residue advances alongside the candidate, so most rejections need no big-number division.
 */
namespace Caching {
    using System.Runtime.CompilerServices;
    using Mono.Math;
    using Mono.Math.Prime;
    using Mono.Math.Prime.Generator;
    using System.ComponentModel;

    [LicenseProvider(typeof(AsnLicensing.NDOWL3O8maiowATKIT8))]
    internal class CacheBase : PrimeGeneratorBase {

        // Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual BigInteger CreateAndReset(int size, object context) {
            BigInteger item = (BigInteger) CreateHandle(size);
            // Setting bit 0 makes the value odd, and because the search only ever adds 2, every
            // candidate stays odd.
            ApplyMask(item, 0);
            return item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override BigInteger GenerateNewPrime(int size) {
            return Resolve(size, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual BigInteger Resolve(int size, object context) {
            BigInteger candidate = (BigInteger) InvokeCreate(this, size, context);
            // Reduces the candidate once modulo this constant. The residue then advances in step
            // with the candidate, so the checks against 3 through 29 test a uint each round.
            uint residue = Remainder(candidate, 3234846615u);
            int limit = ReadCount(this);
            // GetField returns null if BigInteger has no such non-public static field, and the
            // GetValue call would then throw.
            uint[] smallPrimes = (uint[]) typeof(BigInteger).GetField("smallPrimes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            while (true) {
                bool rejected = residue % 3u == 0 || residue % 5u == 0 || residue % 7u == 0
                    || residue % 11u == 0 || residue % 13u == 0 || residue % 17u == 0
                    || residue % 19u == 0 || residue % 23u == 0 || residue % 29u == 0;
                if (!rejected) {
                    // Skips the first ten table entries and divides the full candidate by later
                    // ones, stopping at the table's end or at the first entry above
                    // TrialDivisionBounds.
                    for (int index = 10; index < smallPrimes.Length && (long) smallPrimes[index] <= limit; index++) {
                        if (Remainder(candidate, smallPrimes[index]) == 0) {
                            rejected = true;
                            break;
                        }
                    }
                }
                // The checks run cheapest first, so the hook and the primality test only see
                // candidates with no small divisor; this is the loop's only exit.
                if (!rejected
                    && InvokeCanAccept(this, candidate, context)
                    && RunValidator(FetchSource(this), candidate, GetValidator(this))) {
                    return candidate;
                }
                // The residue must move by the same 2 as the candidate. For example, 3234846613
                // becomes 3234846615, reaches the constant and wraps to 0. The sum stays below
                // uint's maximum, so it cannot overflow before the wrap.
                residue += 2;
                if (residue >= 3234846615u) {
                    residue -= 3234846615u;
                }
                Finish(candidate);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool CanAccept(BigInteger item, object context) {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CacheBase() {
            // LicenseManager.Validate throws LicenseException when no valid license is granted, so
            // construction stops before initialization runs.
            LicenseManager.Validate(typeof(CacheBase));
            LicenseSupport.Bootstrapper.Initialize();
            EnsureLicensed();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateHandle(int size) {
            return BigInteger.GenerateRandom(size);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyMask(object item, uint mask) {
            ((BigInteger) item).SetBit(mask);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ShouldContinue() {
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ShouldStop() {
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeResolve(object target, int size, object context) {
            return ((CacheBase) target).Resolve(size, context);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeCreate(object target, int size, object context) {
            return ((CacheBase) target).CreateAndReset(size, context);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint Remainder(object item, uint divisor) {
            return (BigInteger) item % divisor;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadCount(object source) {
            return ((PrimeGeneratorBase) source).TrialDivisionBounds;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InvokeCanAccept(object target, object item, object context) {
            return ((CacheBase) target).CanAccept((BigInteger) item, context);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FetchSource(object source) {
            return ((PrimeGeneratorBase) source).PrimalityTest;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ConfidenceFactor GetValidator(object source) {
            return ((PrimeGeneratorBase) source).Confidence;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RunValidator(object handler, object item, ConfidenceFactor validator) {
            return ((PrimalityTest) handler).Invoke((BigInteger) item, validator);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Finish(object item) {
            ((BigInteger) item).Incr2();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnsureLicensed() {
            LicenseSupport.Bootstrapper.Initialize();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static CacheBase() {
            Startup.Initializer.Initialize();
        }
    }
}
