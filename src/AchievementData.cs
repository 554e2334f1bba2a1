using System;
using System.Xml.Serialization;

/*In order to put data into xml file*/

[Serializable][XmlRoot("AchievementDataContainer")]
public class AchievementDataContainer
{
	/// <summary>
	/// Each achievement is serialized as a "Data" element inside a "DataList" element.
	/// </summary>
	[XmlArray("DataList"),XmlArrayItem("Data")]
	public System.Collections.Generic.List<AchievementData> dataList;
	public string iconPrefix;
	public bool isSequentialPrefix;

	public AchievementDataContainer()
	{
	}
}

[Serializable]
public class AchievementData {
	
	public enum RuleType
	{
		CoinCollected,
		DistanceTravelled,
		EnemiesKilled,
		DestructibleDestroyed,
		CharacterUnlocked,
		LevelUnlocked,
		JumpCount,
		DoubleJumpCount,		
		SuperExecuted,
		PowerupActivated,
		BarrelDestroyed,
		PillarDestroyed,
		TrapTriggered,
		BulletDeflected,
		BikeCrashed,
		Revive,
		GetBurned,
		DieToLava,
		None
	}
	
	public string mId;				//key to obtain achievement
	public string mIconName;		//name of sprite
	public string mTitle;			//achievement title name
	public string mDescription;		//achievement description
	public string mRewardPoint;		//number of points rewarded
	public bool mPerSession = false;		//determine if it's per session
	public bool mHidden = false;			//determine if it is hidden from user interface
	public bool mIgnoreCheck = false;		//will be ignored if true
	/// <summary>
	/// Excluded from serialization, so the earned state never comes from the XML file and starts
	/// false on every load.
	/// </summary>
	[NonSerialized][XmlIgnore]public bool mEarned = false;	//earned status

	public RuleType mRuleType;
	public string mTargetValue;
	
	public AchievementData()
	{
		mId = "ID";
		mIconName = "IconName";
		mTitle = "Title";
		mDescription = "Description";
		mRewardPoint = "10";
	}
	
	public string title
	{
		get
		{
			return LanguageManager.Instance.GetTextValue(mTitle);
		}
	}

	public string description
	{
		get
		{
			string v = mTargetValue;
			int intValue;
			// Numeric targets are shown with group separators, e.g. "10000" becomes "10,000".
			// Other targets are localized only for character and level rules.
			if(Int32.TryParse(mTargetValue, out intValue))
			{
				v = intValue.ToString("#,0");
			}
			else switch(mRuleType)
			{
			    case RuleType.CharacterUnlocked:
					v = LanguageManager.Instance.GetTextValue("Char" + mTargetValue);
					break;
				case RuleType.LevelUnlocked:
					v = LanguageManager.Instance.GetTextValue("Level" + mTargetValue);
					break;
			}
			// The localized description must contain a {0} placeholder, which receives the
			// formatted target.
			return string.Format(LanguageManager.Instance.GetTextValue(mDescription), v);
		}
	}
}
