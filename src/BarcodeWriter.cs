using System;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.CompilerServices;

/// <summary>
/// Draws a 1D barcode: it has the symbology class of the type encode the data, then draws the
/// encoded elements as black bars on a white image. Elements: '1' a bar and '0' a space of one
/// narrow module, 'W' a bar and 'w' a space of one wide element (ratio times the module).
/// With the interpretation line the image gains a text band (font height plus the label gap)
/// above or below the bars and a margin of the module spacing on both sides; a line wider than
/// the bars widens the image, and the bars sit in it as Alignment says. Without it the bars start
/// at x=0 and fill the image. The result is turned by RotateFlipType last.
/// </summary>
internal class BarcodeWriter
{
	private float ratio = 2f;

	private float barHeight = 100f;

	private float barWidth = 2f;

	private float moduleSpacing;

	private float labelGap;

	private float leftMargin;

	internal Font LabelFont { get; set; } = new Font(FontFamily.GenericMonospace, 20f, FontStyle.Regular, GraphicsUnit.Pixel);

	internal AlignmentMode Alignment { get; set; } = AlignmentMode.Center;

	internal bool IncludeLabel { get; set; }

	internal LabelPosition LabelPosition { get; set; } = LabelPosition.BOTTOMCENTER;

	internal RotateFlipType RotateFlipType { get; set; } = RotateFlipType.RotateNoneFlipNone;

	/// <summary>
	/// True when the text is not empty and holds the digits 0-9 only.
	/// </summary>
	internal static bool IsNumeric(string data)
	{
		if (string.IsNullOrEmpty(data))
		{
			return false;
		}
		foreach (char c in data)
		{
			if (c < '0' || c > '9')
			{
				return false;
			}
		}
		return true;
	}

	internal void SetRatio(float value)
	{
		ratio = value;
	}

	internal void SetBarHeight(float value)
	{
		barHeight = value;
	}

	internal void SetBarWidth(float value)
	{
		barWidth = value;
	}

	internal float GetBarWidth()
	{
		return barWidth;
	}

	internal void SetModuleSpacing(float value)
	{
		moduleSpacing = value;
	}

	internal void SetLabelGap(float value)
	{
		labelGap = value;
	}

	/// <summary>
	/// Where the bars begin in the last image drawn (before rotation): 0 without the label.
	/// </summary>
	internal float GetLeftMargin()
	{
		return leftMargin;
	}

	/// <summary>
	/// The height of the text band: the font's line height plus the label gap.
	/// </summary>
	internal float GetLabelHeight()
	{
		return LabelFont.Height + labelGap;
	}

	// The encoded elements of the data, and in text what the interpretation line shows: the data
	// as the symbology class kept it (with the check digits it adds to it).
	private string EncodeData(BarcodeType type, string data, out string text)
	{
		ICodeSource source;
		string encoded;
		switch (type)
		{
			case BarcodeType.CODE11: { var s = new App.Licensing.CheckCodeGenerator(data); source = s; encoded = s.Code(); break; }
			case BarcodeType.CODE128:
			case BarcodeType.CODE128A:
			case BarcodeType.CODE128B:
			case BarcodeType.CODE128C: { var s = new Symbologies.Code128(data, type); source = s; encoded = s.Encoded(); break; }
			case BarcodeType.Interleaved2of5: { var s = new Symbologies.Interleaved2of5(data); source = s; encoded = s.Encoded(); break; }
			case BarcodeType.CODE39:
			case BarcodeType.LOGMARS: { var s = new Symbologies.Code39(data, type == BarcodeType.LOGMARS); source = s; encoded = s.Encoded(); break; }
			case BarcodeType.EAN8: { var s = new Barcodes.Ean8.Ean8Barcode(data); source = s; encoded = s.Value(); break; }
			case BarcodeType.UPCE: { var s = new Symbologies.UpcE(data); source = s; encoded = s.Encoded(); break; }
			case BarcodeType.CODE93: { var s = new Symbologies.Code93(data); source = s; encoded = s.Encoded(); break; }
			case BarcodeType.BOOKLAND: { var s = new CheckDigits.CheckDigitCalculator(data); source = s; encoded = s.ComputeCode(); break; }
			case BarcodeType.EAN13: { var s = new CheckDigitCalculator(data); source = s; encoded = s.ComputeCode(); break; }
			case BarcodeType.JAN13: { var s = new App.CheckDigits.Provider.CheckCodeProvider(data); source = s; encoded = s.Result(); break; }
			// One class draws both: its digit patterns decide which.
			case BarcodeType.Industrial2of5:
			case BarcodeType.Standard2of5: { var s = new LicenseActivation.ActivationKeyGenerator(data); source = s; encoded = s.ActivationKey(); break; }
			case BarcodeType.MSI_2Mod10: { var s = new Symbologies.Msi(data); source = s; encoded = s.Encoded(); break; }
			case BarcodeType.Modified_Plessey: { var s = new Symbologies.Plessey(data); source = s; encoded = s.Encoded(); break; }
			case BarcodeType.UPCA: { var s = new BarcodeEncoding.BarcodeGenerator(data); source = s; encoded = s.GetBarcode(); break; }
			case BarcodeType.PostNet: { var s = new Barcodes.LuhnCodeGenerator(data); source = s; encoded = s.ReadCode(); break; }
			case BarcodeType.ITF14: { var s = new Barcodes.Itf14Barcode(data); source = s; encoded = s.Encoded(); break; }
			case BarcodeType.UPC_SUPPLEMENTAL_2DIGIT: { var s = new LicenseKeys.KeyGenerator(data); source = s; encoded = s.ProductKey(); break; }
			case BarcodeType.UPC_SUPPLEMENTAL_5DIGIT: { var s = new App.CheckDigits.Generator.CheckDigitGenerator(data); source = s; encoded = s.Result(); break; }
			case BarcodeType.TELEPEN: { var s = new TextCodec.TextTranslator(data); source = s; encoded = s.GetEncoded(); break; }
			default: throw new ArgumentException("No encoder for " + type + ".");
		}
		text = source.RawData;
		return encoded;
	}

	// A wide element ('W' bar, 'w' space) is the ratio times the narrow module.
	private float ElementWidth(char c)
	{
		return c == 'W' || c == 'w' ? barWidth * ratio : barWidth;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal Image Encode(BarcodeType type, string data)
	{
		string text;
		string encoded = EncodeData(type, data, out text);
		if (encoded.Length == 0)
		{
			throw new Exception("The " + type + " encoder gave no bars.");
		}
		float barsWidth = 0f;
		foreach (char c in encoded)
		{
			if ("10Ww".IndexOf(c) < 0)
			{
				throw new Exception("The " + type + " encoder gave an unknown element '" + c + "'.");
			}
			barsWidth += ElementWidth(c);
		}
		float textWidth = 0f;
		if (IncludeLabel)
		{
			using (Bitmap probe = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(probe))
			{
				textWidth = g.MeasureString(text, LabelFont).Width;
			}
		}
		float contentWidth = Math.Max(barsWidth, textWidth);
		float align = Alignment == AlignmentMode.Left ? 0f : Alignment == AlignmentMode.Center ? 0.5f : 1f;
		leftMargin = IncludeLabel ? moduleSpacing + (contentWidth - barsWidth) * align : 0f;
		bool top = LabelPosition <= LabelPosition.TOPRIGHT;
		float labelHeight = IncludeLabel ? GetLabelHeight() : 0f;
		float barsTop = IncludeLabel && top ? labelHeight : 0f;
		int width = (int)Math.Ceiling(IncludeLabel ? contentWidth + 2f * moduleSpacing : barsWidth);
		Bitmap bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, (int)Math.Ceiling(barHeight + labelHeight)));
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			g.Clear(Color.White);
			float x = leftMargin;
			foreach (char c in encoded)
			{
				float w = ElementWidth(c);
				// Edges are rounded to whole pixels so that every bar is solid black.
				if (c == '1' || c == 'W')
				{
					int left = (int)Math.Round(x, MidpointRounding.AwayFromZero);
					g.FillRectangle(Brushes.Black, left, barsTop, (int)Math.Round(x + w, MidpointRounding.AwayFromZero) - left, barHeight);
				}
				x += w;
			}
			if (IncludeLabel)
			{
				int column = (int)LabelPosition % 3;
				float textX = column == 0 ? moduleSpacing : column == 1 ? (width - textWidth) / 2f : width - moduleSpacing - textWidth;
				g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
				g.DrawString(text, LabelFont, Brushes.Black, textX, top ? 0f : barHeight + labelGap);
			}
		}
		bitmap.RotateFlip(RotateFlipType);
		return bitmap;
	}
}
