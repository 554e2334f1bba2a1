/*
 * Enumerates the kinds of localized content a value can be, with a separate INVALID member.
 */
using UnityEngine;

	public enum LocalizedObjectType
	{
		STRING,
		GAME_OBJECT,
		AUDIO,
		TEXTURE,
		INVALID
	};
