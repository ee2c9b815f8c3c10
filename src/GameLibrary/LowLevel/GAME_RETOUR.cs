namespace GameLibrary.LowLevel
{
	/// <summary>
	/// Where a CLASS_GAMECOMPONENT screen asks to go next.
	/// </summary>
	public enum GAME_RETOUR
	{
		AUCUN,
	}
}
