/*
 * Maps between MarkerKind and MarkerCode; FromCode accepts only four named codes and throws
 * NotSupportedException for any other.
 */
using System;
using ZplFlags;
using MarkerKinds;

namespace Markers {
	static class MarkerKindConverter {
		internal static MarkerCode ToCode(MarkerKind kind) {
			// The kind's code number is cast as is, so L's code 0 becomes MarkerCode value 0.
			return (MarkerCode)kind.GetCode();
		}
		
		internal static MarkerKind FromCode(MarkerCode code) {
			switch (code){
			case MarkerCode.Solid:
				return MarkerKind.L;
			case MarkerCode.Hollow:
				return MarkerKind.M;
			case MarkerCode.Dashed:
				return MarkerKind.Q;
			case MarkerCode.Outline:
				return MarkerKind.H;
			default:
				throw new NotSupportedException(string.Format("Invalid option: {0}", code));
			}
		}
	}
}
