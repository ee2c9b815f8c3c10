namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Format de CLASS_TOOLS.Ark_ToolsToCharArray.
	/// </summary>
	public enum IntToCharType
	{
		DEFAULT,
		MONEY,		// '$' devant
		RANK,		// '#' devant
		PERCENTAGE,	// '%' derrière
	}
}
