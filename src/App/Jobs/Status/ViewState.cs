/*
 * Keeps a process-wide status string and ready flag in static fields, shared by all instances.
 * Processing marks the view ready and resets the status to its default. Unless the first character
 * of the scanned code is the separator or one of three other markers, it then reads a new status
 * from the scanner.
 */
using System.ComponentModel;
namespace App.Jobs.Status
{
    [LicenseProvider(typeof(AsnLicensing.LicenseFileProvider))] 
 internal class ViewState : BaseLibrary.ProcessorBase
 {
  private static string status;
  private static bool ready;
  internal static string GetStatus()
  {
   return status;
  }
  internal static void SetStatus(string value)
  {
   status = value;
  }
  internal static bool IsReady()
  {
   return ready;
  }
  internal static void SetReady(bool value)
  {
   ready = value;
  }
  public void Processing(object state)
  {
   ready = true;
   status = Resources2.StringTable.Get(9432);
   // Substring(0, 1) throws on an empty string, so ZplCode must hold at least one character.
   if (TextScanning.ScanContext.ZplCode.Substring(0, 1) == TextScanning.ScanContext.Separator ||
   TextScanning.ScanContext.ZplCode.Substring(0, 1) ==
   Resources2.StringTable.Get(6972) ||
   TextScanning.ScanContext.ZplCode.Substring(0, 1) == Resources2.StringTable.Get(15084) ||
   TextScanning.ScanContext.ZplCode.Substring(0, 1) == Resources2.StringTable.Get(15078))
   {
    // On a marker character the status keeps the default set just above.
    return;
   }

   SetStatus(TextScanning.ScanContext.ReadUntil
   (""));
  }

  public ViewState()
  {
   LicenseManager.Validate(typeof(ViewState));
   LicenseSupport.Bootstrapper.Ensure();
  }
  static ViewState()
  {
   Startup.Initializer.Initialize();
   LicenseSupport.Bootstrapper.Ensure();
   // Status starts at the same default that Processing restores, and ready starts false.
   status = Resources2.StringTable.Get(9432);
   ready = false;
  }
 }
}
