/*
 * Reads tokens from the scan context while each starts with a digit, joins them and parses the
 * result as one integer, which it stores in a static field shared by all instances and read back
 * through GetLastValue.
 */
using System.Text;

namespace InputParsing
{
    [System.ComponentModel.LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
    internal class NumberReader : BaseLibrary.ProcessorBase
    {
        private static int lastValue;

        internal static int GetLastValue()
        {
            return lastValue;
        }

        internal static void SetLastValue(int value)
        {
            lastValue = value;
        }

        public void Processing(object state)
        {
            System.Text.StringBuilder digits = new System.Text.StringBuilder();
            string token;
            while (true)
            {
                token = TextScanning.ScanContext.ReadUntil("");
                // Only each token's first character is checked, so the first token not starting
                // with 0 to 9 ends the loop and is not appended.
                if (token[0] < '0' || token[0] > '9')
                {
                    break;
                }

                digits.Append(token);
            }

            int value = 0;
            string text = digits.ToString();
            if (text.Length > 0)
            {
                // With no digits or a failed parse, such as "12a3" or a number past int.MaxValue,
                // value stays 0.
                int.TryParse(text, out value);
            }

            SetLastValue(value);
        }

        public NumberReader()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(NumberReader));
            LicenseSupport.Bootstrapper.Run();
        }

        static NumberReader()
        {
            Startup.Initializer.Initialize();
        }
    }
}
