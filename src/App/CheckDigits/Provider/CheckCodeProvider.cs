/*
 * Validates that the input starts with a fixed prefix and contains only digits, then hands the
 * whole string to CheckDigitCalculator and returns its result. Dispose holds no resources.
 */
using System;
using System.ComponentModel;
namespace App.CheckDigits.Provider
{
    [LicenseProvider(typeof(AsnLicensing.LicenseFileProvider))] 
 internal class CheckCodeProvider : DataParserBase, ICodeSource, IDisposable
 {
  internal CheckCodeProvider(string data)
  {
   LicenseManager.Validate(typeof(CheckCodeProvider));
   LicenseSupport.Bootstrapper.Ensure();
   rawData = data;
  }

  ~CheckCodeProvider()
  {
   Dispose();
  }
  public void Dispose()
  {
  }
  private string Compute()
  {
   if (!rawData.StartsWith(Resources2.StringTable.Get(8876)))
   {
    Reject(Resources2.StringTable.Get(26844) );
   }

   if (!BarcodeWriter.IsNumeric(rawData))
   {
    Reject(Resources2.StringTable.Get(26956) );
   }

   // The full input, prefix included, is passed on to the calculator.
   CheckDigitCalculator calculator = new
   CheckDigitCalculator(rawData);
   return calculator.Result();
  }
  public string Result()
  {
   return Compute();
  }

  static CheckCodeProvider()
  {
   Startup.Initializer.Initialize();
  }
 }
}
