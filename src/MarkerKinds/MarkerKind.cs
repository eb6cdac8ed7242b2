using System;

namespace MarkerKinds {
	sealed class MarkerKind {
		internal static readonly MarkerKind Solid = new MarkerKind(0, 1, "Shape");
		internal static readonly MarkerKind Hollow = new MarkerKind(1, 0, "Text");
		internal static readonly MarkerKind Dashed = new MarkerKind(2, 3, "Animate");
		internal static readonly MarkerKind Outline = new MarkerKind(3, 2, "NoMenuNoToolbar");
		/// <summary>
		/// Indexed by each kind's order value: Hollow 0, Solid 1, Outline 2, Dashed 3. It must stay
		/// declared after the four fields, or it would hold nulls.
		/// </summary>
		private static readonly MarkerKind[] byOrder = {Hollow, Solid, Outline, Dashed};
		private int code;
		private int order;
		private string name;

		private MarkerKind(int value, int displayer, string option) {
			this.code = value;
			this.order = displayer;
			this.name = option;
		}
		
		internal int GetCode() {
			return code;
		}
		
		internal int GetOrder() {
			return order;
		}

		public override string ToString() {
			return name;
		}
		
		/// <summary>
		/// Valid indexes run from 0 to 3. Anything else throws.
		/// </summary>
		internal static MarkerKind FromIndex(int v) {
			if (v < 0 || v >= byOrder.Length){
				throw new ArgumentException();
			}
			return byOrder[v];
		}
		internal string Name {
			get {return name;}
		}
	}
}
