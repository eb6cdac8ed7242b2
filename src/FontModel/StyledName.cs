/*
 * Holds a font name paired with a FontStyle; the constructor sets both, and each can be replaced
 * afterward.
 */
using System.Windows.Forms;
using System.Drawing;

namespace FontModel {
	class StyledName {
		string name;
		FontStyle style;
		
		internal StyledName(string name,
			System.Drawing.FontStyle style) {
			Name = name;
			SetStyle(style);
		}
		internal string Name {
			get {return name;}
			set {name = value;}
		}
		internal FontStyle GetStyle() {
			return style;
		}
		internal void SetStyle(FontStyle value) {
			style = value;
		}
	}
}
