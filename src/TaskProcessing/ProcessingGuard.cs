/*
 * Holds two process-wide flags in static fields that every instance shares, and sets the processed
 * flag from a text read. licensed starts true and processed starts false, so Processing can set
 * processed to true only after SetLicensed(false) has been called.
 */
namespace TaskProcessing {
	using System.ComponentModel;
	
	[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class ProcessingGuard : BaseLibrary.ProcessorBase {

		static bool licensed = true;
		static bool processed = false;
		
		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsLicensed() {
			return licensed;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]		
		internal static void SetLicensed(bool input) {
			licensed= input;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsProcessed() {
			return processed;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]		
		internal static void SetProcessed(bool input) {
			processed= input;
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Processing(object state) {													
			// The non-short-circuit & evaluates both sides, so ReadUntil runs on every call even
			// when licensed is true. processed becomes true only if the result equals the resource
			// string and licensed is false, and it is reset to false otherwise.
			SetProcessed(TextScanning.ScanContext.ReadUntil("") == Resources2.StringTable.GetString(8576) & !IsLicensed());						
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]		
		public ProcessingGuard() {
			System.ComponentModel.LicenseManager.Validate(((System.Type)(typeof(ProcessingGuard))));
			LicenseSupport.Bootstrapper.Initialize();
		}
	}
}
