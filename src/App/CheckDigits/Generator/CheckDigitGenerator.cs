/*
 * Turns a five-digit numeric string into an encoded string. It weights the digits and takes the
 * result modulo 10 to choose one of ten parity patterns. Each character of that pattern then
 * picks, for the digit at the same position, an entry from one of two ten-entry tables. The tables
 * are loaded in the constructor and released by Dispose, so Result must be called before Dispose.
 */
using System;
using System.ComponentModel;
namespace App.CheckDigits.Generator
{
    [LicenseProvider(typeof(AsnLicensing.LicenseFileProvider))] 
 internal class CheckDigitGenerator : DataParserBase, ICodeSource, IDisposable
 {
  private string[] setA;
  private string[] setB;
  private string[] parityPatterns;
  internal CheckDigitGenerator(string data)
  {
   LicenseManager.Validate(typeof(CheckDigitGenerator));
   LicenseSupport.Bootstrapper.Ensure();
   // Both tables and the pattern list are indexed by a single digit 0–9, so each needs exactly ten
   // entries.
   setA = new string[] { Resources2.StringTable.Get(5602), Resources2.StringTable.Get
   (5620), Resources2.StringTable.Get(5638), Resources2.StringTable.Get(5656),
   Resources2.StringTable.Get(5674), Resources2.StringTable.Get(5692), Resources2.StringTable.Get(5710), Resources2.StringTable.Get(5728), Resources2.StringTable.Get(5746),
   Resources2.StringTable.Get(5764) };
   setB = new string[] { Resources2.StringTable.Get(20008), Resources2.StringTable.Get
   (20026), Resources2.StringTable.Get(20044), Resources2.StringTable.Get(20062),
   Resources2.StringTable.Get(20080), Resources2.StringTable.Get(20098), Resources2.StringTable.Get(20116), Resources2.StringTable.Get(20134), Resources2.StringTable.Get(20152),
   Resources2.StringTable.Get(20170) };
   parityPatterns = new string[] { Resources2.StringTable.Get(26522), Resources2.StringTable.Get
   (26536), Resources2.StringTable.Get(26550), Resources2.StringTable.Get(26564),
   Resources2.StringTable.Get(26578), Resources2.StringTable.Get(26592), Resources2.StringTable.Get(26606), Resources2.StringTable.Get(26620), Resources2.StringTable.Get(26634),
   Resources2.StringTable.Get(26648) };
   rawData = data;
  }

  ~CheckDigitGenerator()
  {
   Dispose();
  }
  public void Dispose()
  {
   setA = null;
   setB = null;
   parityPatterns = null;
  }
  private string Compute()
  {
   // The input must be exactly five characters and all digits. Both checks run before any digit is
   // parsed.
   if (rawData.Length != 5)
   {
    Reject(Resources2.StringTable.Get(26662) );
   }

   if (!BarcodeWriter.IsNumeric(rawData))
   {
    Reject(Resources2.StringTable.Get(26776) );
   }

   int oddSum = 0;
   int evenSum = 0;
   int i;
   // Indices 0, 2 and 4 are weighted 3, and indices 1 and 3 are weighted 9. For "12345": (1+3+5)*3
   // = 27 and (2+4)*9 = 54, giving a total of 81, so pattern index 1 is used.
   for (i = 0;i <= 4;i += 2)
   {
    evenSum += int.Parse(rawData.Substring(i,
     1)) * 3;
   }
   int j;
   for (j = 1;j < 4;j += 2)
   {
    oddSum += int.Parse(rawData.Substring(j,
     1)) * 9;
   }
   int total = oddSum + evenSum;
   int patternIndex = total % 10;
   string pattern = parityPatterns[patternIndex];
   string result = "";
   int position = 0;
   foreach (char ch in pattern)
   {
    // The first encoded digit gets one prefix string, and every later digit is preceded by a
    // separator string.
    if (position == 0)
    {
     result += Resources2.StringTable.Get(26832);
    }

    else
    {
     result += Resources2.StringTable.Get(7010);
    }

    // Pattern characters other than 'a' or 'b' add only the prefix or separator, but position
    // still advances.
    if (ch == 'a')
    {
     result += setA[int.Parse(rawData[
     position].ToString())];
    }

    else if (ch == 'b')
    {
     result += setB[int.Parse(rawData[
     position].ToString())];
    }

    position++;
   }

   return result;
  }
  public string Result()
  {
   return Compute();
  }

  static CheckDigitGenerator()
  {
   Startup.Initializer.Initialize();
  }
 }
}
