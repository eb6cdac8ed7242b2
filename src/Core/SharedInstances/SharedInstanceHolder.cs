namespace Core.SharedInstances
{
    using AsnLicensing;
    using Startup;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Management;
    using System.Media;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Every construction of this class is validated against the trial licence provider, so
    /// creating an instance can throw a LicenseException.
    /// </summary>
    [LicenseProvider(typeof(TrialLicenseProvider))]
    internal sealed class SharedInstanceHolder
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <exception cref="System.ComponentModel.LicenseException">When the license is not valid, a LicenseException exception is thrown.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SharedInstanceHolder()
        {
            // The returned licence is not kept; the call only serves to throw when validation
            // fails.
            License license = LicenseManager.Validate(typeof(SharedInstanceHolder), this);
            LicenseSupport.Bootstrapper.EnsureInitialized();
        }

        /// <summary>
        /// The static constructor will be called when first accessing a static variable or instantiating an object of this class for the first time.
        /// It will also be called after calling RuntimeHelpers.RunClassConstructor().
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static SharedInstanceHolder()
        {
            // Initialization runs before the two instances are built, so both constructors see an
            // initialized environment.
            Initializer.Initialize();
            LicenseSupport.Bootstrapper.EnsureInitialized();
            // Both instances are created once, inside the static constructor; a licence failure
            // here surfaces as a TypeInitializationException on first use of the class.
            PrimaryInstance = new SharedInstanceHolder();
            SecondaryInstance = new SharedInstanceHolder();
        }

        /// <summary>
        /// Gets a SharedInstanceHolder object created by the static constructor.
        /// </summary>
        internal static readonly SharedInstanceHolder PrimaryInstance;
        /// <summary>
        /// Gets a SharedInstanceHolder object created by the static constructor.
        /// </summary>
        internal static readonly SharedInstanceHolder SecondaryInstance;
    }
}
