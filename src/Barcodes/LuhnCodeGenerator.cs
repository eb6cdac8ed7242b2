/*
 * Builds a bar pattern string from numeric text. The constructor stores the text and a table of
 * ten digit patterns, and ReadCode runs Encode. Encode strips a resource string from the text,
 * checks the length, and writes one pattern per digit and a check digit pattern between two copies
 * of the same resource string. Dispose clears the pattern table, so ReadCode has to be called
 * before it.
 */
namespace Barcodes {
	using System.ComponentModel;

	[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class LuhnCodeGenerator : DataParserBase, ICodeSource, System.IDisposable{
		/// <summary>
		/// Indexed by digit value, so position i holds the pattern for digit i, from 0 to 9.
		/// </summary>
		string [] digitPatterns;
		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal LuhnCodeGenerator(string data) {
			System.ComponentModel.LicenseManager.Validate(((System.Type)(typeof(LuhnCodeGenerator))));
			LicenseSupport.Bootstrapper.Initialize();
			digitPatterns= new string[]{Resources2.StringTable.GetString
			(33374), Resources2.StringTable.GetString(33388), Resources2.StringTable.GetString(33402), 
			Resources2.StringTable.GetString(33416), Resources2.StringTable.GetString(33430), Resources2.StringTable.GetString(6126), Resources2.StringTable.GetString(33444), Resources2.StringTable.GetString(33458), Resources2.StringTable.GetString(33472), Resources2.StringTable.GetString(33486)};           
        	rawData = data;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		~LuhnCodeGenerator() {                        
        	Dispose();
		}
        [System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose() {
			digitPatterns = null;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string Encode(){  			
    		// Encode overwrites rawData, so a later ReadCode works on the already stripped text.
    		rawData = rawData.Replace(Resources2.StringTable.GetString(7540), "");
    		// Only lengths 5, 6, 9 and 11 are accepted after stripping; any other length goes to
    		// Reject.
    		switch(rawData.Length){
    			case 5:
    			case 6:
    			case 9:
    			case 11:
    				break;
				default:
					Reject(Resources2.StringTable.GetString(33500));
    				break;
    		}    		

			string result= Resources2.StringTable.GetString(5210);    	
			int iSigma= 0;

            foreach(char ch in rawData) {
                try {
                	// A one-character string parses only for '0' to '9', which gives an index
                	// inside digitPatterns; any other character throws and goes to Reject with the
                	// exception message.
                	int iCh= System.Convert.ToInt32(ch.ToString());                	
        			result+= digitPatterns[iCh];
        			iSigma+= iCh;
                }catch (System.Exception ex) {
                	Reject(Resources2.StringTable.GetString(33626) + ex.Message);
                }							
            }

			int iMod10= iSigma % 10;
			// The check digit brings the digit sum up to a multiple of ten. For example, digits
			// 1,2,3,4,5 sum to 15, the remainder is 5 and the check is 5; a remainder of 0 gives a
			// check of 0.
			int iCheck= 10 - (iMod10==0 ? 10 : iMod10);
			result+= digitPatterns[iCheck];

			result+= Resources2.StringTable.GetString(5210);
			
			return result;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
		public string ReadCode() {
			return Encode();
		}		
	}
}
