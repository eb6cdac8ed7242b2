/*
 * Exposes four static string-to-int dictionaries shared across the program. The class never
 * assigns them, so they stay null until other code does.
 */
#pragma warning disable 1591


[global::System.ComponentModel.LicenseProvider(typeof(global::AsnLicensing.ComponentLicenseProvider))]
internal class LookupTables
{
    internal static global::System.Collections.Generic.Dictionary<string, int> CodePoints;
    internal static global::System.Collections.Generic.Dictionary<string, int> CodeUnits;
    internal static global::System.Collections.Generic.Dictionary<string, int> EffectIndex;
    internal static global::System.Collections.Generic.Dictionary<string, int> EffectGroups;
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static LookupTables () {
        global::Startup.Initializer.Initialize();
    }
}
