/*
 * Encodes text into a MatrixGrid using a stored marker level, which defaults to UTF8. Encode
 * converts the level to a marker kind and lets MatrixEncoder fill a fresh device state, which is
 * then wrapped in the grid.
 */
using System.ComponentModel;
namespace App.Licensing.Host
{
    [LicenseProvider(typeof(AsnLicensing.LicenseFileProvider))] 
 internal class FontFlagsBuilder
 {
  private ZplFlags.MarkerCode level;
  internal ZplFlags.MarkerCode GetLevel()
  {
   return level;
  }
  internal void SetLevel(ZplFlags.MarkerCode value)
  {
   level = value;
  }
  /// <summary>
  /// This constructor chains to the one below, so the license check runs twice.
  /// </summary>
  internal FontFlagsBuilder() : this(ZplFlags.MarkerCode.UTF8)
  {
   LicenseManager.Validate(typeof(FontFlagsBuilder));
   LicenseSupport.Bootstrapper.Ensure();
  }

  internal FontFlagsBuilder(ZplFlags.MarkerCode value)
  {
   LicenseManager.Validate(typeof(FontFlagsBuilder));
   LicenseSupport.Bootstrapper.Ensure();
   SetLevel(value);
  }

  internal MatrixGrid Encode(string text)
  {
   MarkerKinds.MarkerKind kind = Markers.MarkerKindConverter.FromCode(GetLevel());
   // Each call builds a new state, so encodings do not share data.
   DeviceControl.DeviceState state = new DeviceControl.DeviceState();
   MatrixEncoder.Encode(text, kind, state);
   return new MatrixGrid(state);
  }

  static FontFlagsBuilder()
  {
   Startup.Initializer.Initialize();
  }
 }
}
