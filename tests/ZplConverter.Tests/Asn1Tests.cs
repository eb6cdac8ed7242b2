using System.IO;
using Asn1Encoding;
using Licensing.Components;
using LicensedComponents;
using Xunit;

namespace ZplConverter.Tests
{
    /// <summary>
    /// Classes in this collection run one at a time, because they share the static licence flag and
    /// converter state.
    /// </summary>
    [Collection("converter")]
    public class Asn1Tests
    {
        [Fact]
        public void EmptyElementHasEmptyContent()
        {
            // Tag 5 alone, with no content bytes.
            Assert.Empty(new Asn1Element(5).Content);
        }

        [Fact]
        public void ConstructedElementStopsAtItsLength()
        {
            // SEQUENCE { INTEGER 5 } followed by an empty OCTET STRING outside it.
            Asn1Element element = new Asn1Element(new byte[] { 0x30, 0x03, 0x02, 0x01, 0x05, 0x04, 0x00 });
            // The trailing OCTET STRING lies past the SEQUENCE's 3 content bytes, so it must not
            // be counted as a child.
            Assert.Equal(1, element.ChildCount);
        }

        [Fact]
        public void SaveReplacesLongerFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                // Ten bytes go in first, so a save that only overwrote in place would leave eight
                // stale bytes behind.
                File.WriteAllBytes(path, new byte[10]);
                new Asn1Element(5).SaveToFile(path);
                // Tag 5 followed by length 0.
                Assert.Equal(new byte[] { 5, 0 }, File.ReadAllBytes(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ComponentsDecodedFromSameBytesAreEqual()
        {
            Licence.Grant();
            // SEQUENCE { OID 2.5.29.19, SEQUENCE { BOOLEAN TRUE } }
            byte[] record = { 0x30, 0x0A, 0x06, 0x03, 0x55, 0x1D, 0x13, 0x30, 0x03, 0x01, 0x01, 0xFF };
            LicensedComponentBase first = new LicensedComponentBase(new Asn1Element(record));
            // The two elements are separate instances, so Equals must compare the decoded content
            // rather than the references.
            Assert.True(first.Equals(new LicensedComponentBase(new Asn1Element(record))));
        }

        [Fact]
        public void ValueWithoutTextEncodesEmptyString()
        {
            // Length 0x07 in the expected bytes covers the 5-byte OID element plus the 2-byte
            // empty string.
            Licence.Grant();
            // SEQUENCE { OID 2.5.4.41, PrintableString "" }
            Assert.Equal(new byte[] { 0x30, 0x07, 0x06, 0x03, 0x55, 0x04, 0x29, 0x13, 0x00 }, new LicenseHost.TextValue().Encode());
        }
    }
}
