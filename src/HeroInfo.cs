using UnityEngine;

/// <summary>
/// Per-character data on the Resources prefab "heroinfo_&lt;character&gt;"; GameManager copies it over its
/// own Inspector values when a run starts.
/// </summary>
public class HeroInfo : MonoBehaviour
{
	public GameObject mFoot;
	public GameObject[] mRidePickups;
	public bool mUseBanditGetHitAudioClip;
	public AudioClip[] mAudioClipWhenBanditGetHit;
}
