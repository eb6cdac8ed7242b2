using System.ComponentModel;
using WELVOBEX.ZPL;
using Xunit;

namespace ZplConverter.Tests
{
    [Collection("converter")]
    public class ConverterTests
    {
        [Fact]
        public void UnlicensedConversionIsRefusedEveryTime()
        {
            Licence.Revoke();
            Assert.Throws<LicenseException>(() => WELVOBEX.ZPL.ZplConverter.Convert("^XA^FO10,10^GB50,20,2^FS^XZ"));
            // A second call is refused as well, so the refusal does not wear off after one
            // attempt.
            Assert.Throws<LicenseException>(() => WELVOBEX.ZPL.ZplConverter.Convert("^XA^XZ"));
        }

        [Fact]
        public void LabelRunDispatchesEachCommandAndEndsAfterXZ()
        {
            ScanningTests.StartLabel();
            string zpl = "^XA^PW400^FO5,5^GB20,10,2^FS^XZ^XA";
            // The body starts at 3, just after "^XA". ^PW has no command entry and is skipped.
            int end = WELVOBEX.ZPL.ZplConverter.RunLabel(WELVOBEX.ZPL.ZplConverter.CreateCommands(), zpl, 3, null);
            // The run stops after ^XZ, 3 characters before the end, and leaves the second ^XA
            // unread.
            Assert.Equal(zpl.Length - 3, end);
            Assert.Equal(new System.Drawing.Size(50, 30), TextScanning.ScanContext.GetFrameSize());
        }
    }
}
