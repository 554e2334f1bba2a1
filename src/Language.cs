/// <summary>
/// The language UILocalizationController sets on Awake; CURRENT leaves the LanguageManager's as it is.
/// </summary>
public enum Language
{
	ENGLISH,
	MALAY,
	CURRENT
}
