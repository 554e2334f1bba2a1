namespace SELDELOR
{
	/// <summary>
	/// ALLTIME is the global board under its other name. The server gets the lowercased name.
	/// </summary>
	public enum LeaderboardMode
	{
		GLOBAL,
		WEEKLY,
		FACEBOOK,
		LOCAL,
		ALLTIME = GLOBAL
	}
}
