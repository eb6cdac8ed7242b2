namespace TextCodec
{
	/// <summary>
	/// Telepen start and stop symbols: full ASCII text, numeric (digit pairs) and mixed (text
	/// first, digit pairs after the switch). TextTranslator keys its pattern table by these.
	/// </summary>
	internal enum ChunkMode
	{
		TextStart,
		TextStop,
		NumericStart,
		NumericStop,
		MixedStart,
		MixedStop
	}
}
