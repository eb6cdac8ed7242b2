using System.Globalization;
using System.Threading;
using SignalTuning;
using Xunit;

namespace ZplConverter.Tests
{
    /// <summary>
    /// ^BY: the module width, ratio and height the ^B command processor hands on to the tuner.
    /// </summary>
    [Collection("converter")]
    public class BarcodeCommandTests
    {
        [Fact]
        public void ModuleWidthBelowOneIsRaisedToOne()
        {
            // Module width 0 is raised to 1, and the ratio 3 is kept.
            new SignalTuner().Processing("0,3");
            try
            {
                Assert.Equal(1f, SignalTuner.GetModuleWidth());
                Assert.Equal(3f, SignalTuner.GetRatio());
            }
            finally
            {
                // Module width is static, so it is set back for the tests that follow.
                SignalTuner.SetModuleWidth(2f);
            }
        }

        [Fact]
        public void FixedRatioIsReadWithTheScanCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE reads '.' as a group separator, so 2.5 only comes out right if the parse does
            // not use the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                new SignalTuner().Processing(",2.5:1");
                Assert.Equal(2.5f, SignalTuner.FixedRatio);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                // Static value, cleared for later tests.
                SignalTuner.FixedRatio = 0f;
            }
        }
    }
}
