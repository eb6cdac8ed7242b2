/*
 * Parses one comma-separated settings record from the shared scan context into static layout
 * values. Processing reads up to the separator and lays the fields over fresh defaults. It scales
 * lengths by the context's spacing and then sets the loaded flag. The static getters expose the
 * result, so all instances share one set of values.
 */
using BaseLibrary;

using System;

namespace Config {
	class ConfigLoader : ProcessorBase {
		/// <summary>
		/// Set true only once every field of a record has parsed, and cleared elsewhere between
		/// labels.
		/// </summary>
		static bool loaded;
		static float width;
		static int rowCount;
		static float lineSpacing;
		static string alignment;
		static float hangingIndent;
		
		internal static float GetWidth() {
			return width;
		}
		
		internal static void SetWidth(float value) {
			width = value;
		}
		
		internal static int GetRowCount() {
			return rowCount;
		}
		
		internal static void SetRowCount(int value) {
			rowCount = value;
		}
		
		internal static float GetLineSpacing() {
			return lineSpacing;
		}
		
		internal static void SetLineSpacing(float value) {
			lineSpacing = value;
		}
		
		internal static string GetAlignment() {
			return alignment;
		}
		
		internal static void SetAlignment(string value) {
			alignment = value;
		}
		
		internal static float GetHangingIndent() {
			return hangingIndent;
		}
		
		internal static void SetHangingIndent(float value) {
			hangingIndent = value;
		}
		
		internal static bool GetLoaded() {
			return loaded;
		}
		
		internal static void SetLoaded(bool value) {
			loaded = value;
		}
		public void Processing(object state) {
			try {
				string parameters = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator);
				// Split always yields at least one element, so fields[0] exists; an empty first
				// field makes Convert.ToSingle throw a FormatException, which propagates to the
				// caller.
				string[] fields = parameters.Split(new char[] {','});
				// For example, a field of 2 with spacing 8 stores a width of 16.
				SetWidth(Convert.ToSingle(fields[0], TextScanning.ScanContext.GetCulture()) * TextScanning.ScanContext.GetSpacing());
				// Defaults are applied on every call, so optional fields left out of this record
				// never keep a previous record's value.
				SetHangingIndent(0F);
				SetRowCount(1);
				SetLineSpacing(0F);
				SetAlignment("Shape");
				// Blank or missing fields keep the defaults. The row count is the only number left
				// unscaled by spacing.
				if ((fields.Length > 1) && (fields[1].Trim().Length > 0))
					SetRowCount(Convert.ToInt32(fields[1], TextScanning.ScanContext.GetCulture()));
				if ((fields.Length > 2) && (fields[2].Trim().Length > 0))
					SetLineSpacing(Convert.ToSingle(fields[2], TextScanning.ScanContext.GetCulture()) * TextScanning.ScanContext.GetSpacing());
				if ((fields.Length > 3) && (fields[3].Trim().Length > 0))
					SetAlignment(fields[3]);
				if ((fields.Length > 4) && (fields[4].Trim().Length > 0))
					SetHangingIndent(Convert.ToSingle(fields[4], TextScanning.ScanContext.GetCulture()) * TextScanning.ScanContext.GetSpacing());
				SetLoaded(true);
			} catch (System.Exception ex) {
				throw ex;
			}
		}
	}
}
