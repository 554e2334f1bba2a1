/*
 * Holds one achievement's display fields and its earned flag. An instance is built from a
 * hashtable, from explicit values with earned set to false, or as a field-by-field copy of another
 * instance.
 */
using System.Collections;

namespace Social.Achievement {

public class BaseAchievement
{
	public string Title;
	public string Description;
	public string Id;
	public string Icon;
	public int RewardPoint;
	public bool IsEarned;
	
	public BaseAchievement(Hashtable info)
	{
		Id = (string) info["id"];
		Title = (string) info["title"];
		Description = (string) info["description"];
		Icon = (string) info["icon"];
		// The unboxing casts need a boxed int and a boxed bool under these keys; a missing key or
		// a different numeric type throws.
		RewardPoint = (int) info["reward"];
		IsEarned = (bool) info["earned"];
	}
	
	public BaseAchievement(string id, string title, string desc, string icon, int reward)
	{
		Id = id;
		Title = title;
		Description = desc;
		Icon = icon;
		RewardPoint = reward;
		IsEarned = false;
	}

	public BaseAchievement(BaseAchievement achievement)
	{
		Id = achievement.Id;
		Title = achievement.Title;
		Description = achievement.Description;
		Icon = achievement.Icon;
		RewardPoint = achievement.RewardPoint;
		IsEarned = achievement.IsEarned;
	}
}

}
