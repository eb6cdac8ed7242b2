using BaseLibrary;

using System;

namespace Config {
	class ConfigLoader : ProcessorBase {
		static bool loaded;
		static float scale;
		static int count;
		static float margin;
		static string caption;
		static float offset;
		
		internal static float GetScale() {
			return scale;
		}
		
		internal static void SetScale(float value) {
			scale = value;
		}
		
		internal static int GetCount() {
			return count;
		}
		
		internal static void SetCount(int value) {
			count = value;
		}
		
		internal static float GetMargin() {
			return margin;
		}
		
		internal static void SetMargin(float value) {
			margin = value;
		}
		
		internal static string GetCaption() {
			return caption;
		}
		
		internal static void SetCaption(string value) {
			caption = value;
		}
		
		internal static float GetOffset() {
			return offset;
		}
		
		internal static void SetOffset(float value) {
			offset = value;
		}
		
		internal static bool GetLoaded() {
			return loaded;
		}
		
		internal static void SetLoaded(bool value) {
			loaded = value;
		}
		public void Processing(object textRenderOption) {
			try {
				// The first field is required. An empty or non-numeric value throws a
				// FormatException.
				string strValues = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator);
				string[] arrValue = strValues.Split(new char[] {','});
				// For example, a field of 2 with spacing 8 stores a scale of 16.
				SetScale(Convert.ToSingle(arrValue[0], TextScanning.ScanContext.GetCulture()) * TextScanning.ScanContext.GetSpacing());
				// Defaults are reset on every call, so values from an earlier command never carry
				// over.
				SetOffset(0F);
				SetCount(1);
				SetMargin(0F);
				SetCaption("Shape");
				// Blank or missing fields keep the defaults. Count is the only number left
				// unscaled by spacing.
				if ((arrValue.Length > 1) && (arrValue[1].Trim().Length > 0))
					SetCount(Convert.ToInt32(arrValue[1], TextScanning.ScanContext.GetCulture()));
				if ((arrValue.Length > 2) && (arrValue[2].Trim().Length > 0))
					SetMargin(Convert.ToSingle(arrValue[2], TextScanning.ScanContext.GetCulture()) * TextScanning.ScanContext.GetSpacing());
				if ((arrValue.Length > 3) && (arrValue[3].Trim().Length > 0))
					SetCaption(arrValue[3]);
				if ((arrValue.Length > 4) && (arrValue[4].Trim().Length > 0))
					SetOffset(Convert.ToSingle(arrValue[4], TextScanning.ScanContext.GetCulture()) * TextScanning.ScanContext.GetSpacing());
				// Set only after every field has parsed, so a failed parse leaves it unchanged.
				SetLoaded(true);
			} catch (System.Exception ex) {
				throw ex;
			}
		}
	}
}
