/*
 * Wraps a Bitmap and reports an estimate of its size to the garbage collector as memory pressure,
 * so unmanaged image memory is counted toward collection decisions.
 */
namespace WELVOBEX.ZPL {
	using System.ComponentModel;
	using System.Drawing;
	using System;
	
	[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	public class ResultConverted : IDisposable {

		Bitmap _image;
		long _pressure;
		public Bitmap Image {
			[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return _image; }
			[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { 
				_image= value;
				if (_image != null) {
					// The memory estimate is 16 bytes per pixel. For example, a 100x50 image gives
					// 80000. The estimate of an image it replaces is taken back first.
					if (_pressure > 0)
						GC.RemoveMemoryPressure(_pressure);
					// The cast to long comes before the multiplication, so a 20000x20000 image
					// gives 6400000000 instead of overflowing int.
					_pressure= (long)_image.Width*_image.Height*16;
					GC.AddMemoryPressure(_pressure);
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		~ResultConverted() {            
			// Dispose sets Image to null, which leaves _pressure unchanged, so the estimate for
			// the last image is taken back here rather than in Dispose.
			Dispose();                        
			if (_pressure > 0)
				GC.RemoveMemoryPressure(_pressure);
		}
        [System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose() {
			// Any exception from disposing the bitmap is swallowed, including when the finalizer
			// makes the call.
			try {
				if (Image != null) 
					Image.Dispose();
				Image= null;
			}catch {}
        }

		[System.Runtime.CompilerServices.MethodImplAttribute( System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]		
		public ResultConverted() {			
			System.ComponentModel.LicenseManager.Validate(((System.Type)(typeof(ResultConverted))));
			LicenseSupport.Bootstrapper.Initialize();
		}        
	}
}
