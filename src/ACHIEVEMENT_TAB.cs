/// <summary>
/// TOTAL is the tab count; AchievementController steps through the tabs and wraps at it.
/// </summary>
public enum ACHIEVEMENT_TAB
{
	ACHIEVEMENT,
	STATISTICS,
	TOTAL
}
