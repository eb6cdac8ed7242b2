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
            Assert.Throws<LicenseException>(() => WELVOBEX.ZPL.ZplConverter.Convert("^XA^XZ"));
        }
    }
}
