using System;

namespace MarkerKinds {
	sealed class MarkerKind {
		internal static readonly MarkerKind L = new MarkerKind(0, 1, "Shape");
		internal static readonly MarkerKind M = new MarkerKind(1, 0, "Text");
		internal static readonly MarkerKind Q = new MarkerKind(2, 3, "Animate");
		internal static readonly MarkerKind H = new MarkerKind(3, 2, "NoMenuNoToolbar");
		/// <summary>
		/// Indexed by each level's format bits: M 0, L 1, H 2, Q 3. It must stay
		/// declared after the four fields, or it would hold nulls.
		/// </summary>
		private static readonly MarkerKind[] byBits = {M, L, H, Q};
		private int code;
		private int bits;
		private string name;

		private MarkerKind(int code, int bits, string name) {
			this.code = code;
			this.bits = bits;
			this.name = name;
		}
		
		internal int GetCode() {
			return code;
		}
		
		internal int GetBits() {
			return bits;
		}

		public override string ToString() {
			return name;
		}
		
		/// <summary>
		/// Valid bits run from 0 to 3. Anything else throws.
		/// </summary>
		internal static MarkerKind FromBits(int bits) {
			if (bits < 0 || bits >= byBits.Length){
				throw new ArgumentException();
			}
			return byBits[bits];
		}
		internal string Name {
			get {return name;}
		}
	}
}
