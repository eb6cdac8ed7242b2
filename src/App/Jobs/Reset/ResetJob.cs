/*
 * Puts shared scanning, layout, rotation, signal and state settings back to fixed defaults. It
 * sets a bar height of 10, a module width of 2 and a ratio of 3, with empty sizes and points, zero
 * rotations, cleared ready and loaded flags and no clip region. Any failure is rethrown to the
 * caller.
 */
using System;
using System.ComponentModel;
namespace App.Jobs.Reset
{
    [LicenseProvider(typeof(AsnLicensing.LicenseFileProvider))] 
 internal class ResetJob :
 BaseLibrary.ProcessorBase
 {
  public void Processing(object state)
  {
   try
   {
    TextScanning.ScanContext.Separator = Resources2.StringTable.Get(9392);
    PageLayout.PageLayoutComponent.SetRotation(0);
    PageLayout.PageLayoutComponent.SetCellSize(System.Drawing.Size.Empty);
    CursorClamper.SetHomePosition(System.Drawing.Point.Empty);
    Rotation.RotationSource.SetRotation(0);
    SignalTuning.SignalTuner.SetBarHeight(10);
    SignalTuning.SignalTuner.SetModuleWidth(2);
    SignalTuning.SignalTuner.SetRatio(3);
    SignalTuning.SignalTuner.FixedRatio = 0;
    RenderState.SetForceRender(false);
    // Clearing the ready flag here undoes what ViewState.Processing sets.
    App.Jobs.Status.ViewState.SetReady(false);
    Config.ConfigLoader.SetLoaded(false);
    CursorPlacement.LabelSettingsHolder.ResetLocation();
    TextScanning.ScanContext.SetClipRegion(null);
   }

   catch (Exception e)
   {
    throw e;
   }

  }

  public ResetJob()
  {
   LicenseManager.Validate(typeof(ResetJob));
   LicenseSupport.Bootstrapper.Ensure();
  }

  static ResetJob()
  {
   Startup.Initializer.Initialize();
  }
 }
}
