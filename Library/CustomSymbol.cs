namespace Library
{
	// Where TextForm.CustomCurrency puts the currency symbol: "$n", "n$", "$ n" or "n $"
	public enum CustomSymbol
	{
		Prefix,
		Suffix,
		PrefixSpace,
		SpaceSuffix
	}
}
