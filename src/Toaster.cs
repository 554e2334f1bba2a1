/*
 * Shows queued notifications one at a time on a prefab that survives scene loads. The static toast
 * overloads lazily instantiate the "Toaster" prefab from Resources and enqueue ToastData. The
 * first item enqueued starts a coroutine that fills a layout and plays a reusable HOTween
 * sequence: ease in, stay, then ease out, all independent of time scale. Once the queue empties,
 * the object destroys itself and clears the static reference, so the next toast creates a fresh
 * instance.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Social;
using Social.Challenge;
using UnityEngine;

public class Toaster : MonoBehaviour
{
	[System.Serializable]
	public class ToastLayout
	{
		public const int ONLYTEXT = 1; // index in mToastLayoutList of the text-only layout
		public GameObject mLayoutGO;
		public tk2dTextMesh mTitle;
		public tk2dTextMesh mLabel;
		public tk2dSprite mIcon;
		public tk2dTextMesh mIconText;
	}

	public class ToastData
	{
		public int mToastLayout;
		public string mTitle;
		public string mDesc;
		public string mSpriteName;
		public string mIconText;

		public ToastData()
		{
		}

		/// <summary>
		/// mToastLayout is left at 0, so achievement toasts use the first layout in
		/// mToastLayoutList.
		/// </summary>
		public ToastData(AchievementData data)
		{
			mTitle = LanguageManager.Instance.GetTextValue("ToastAchievementTitle");
			mDesc = LanguageManager.Instance.GetTextValue(data.mTitle);
			mSpriteName = data.mIconName;
		}

		public ToastData(ChallengeData data, string spriteName)
		{
			mTitle = LanguageManager.Instance.GetTextValue("ToastChallengeTitle");
			// Picks one of two character codes depending on whether the reward is coins, and
			// appends it after the amount.
			string currency = ((data.mReward.mType != RewardType.Coin) ? System.Convert.ToChar(182) : System.Convert.ToChar(164)).ToString();
			mDesc = "+" + data.mReward.mAmount + " " + currency;
			mSpriteName = spriteName;
		}
	}

	public int mUILayer;
	public Transform mTarget;
	public float mToastEaseDuration = 1f;
	public float mToastStayDuration = 1f;
	public Vector3 mHidePosition;
	private Sequence mSequence;
	private Queue<ToastData> mToastDataQueue = new Queue<ToastData>();
	public List<ToastLayout> mToastLayoutList;
	private static GameObject sToastPrefabInstance;

	/// <summary>
	/// Lets camera changes reparent a live instance; when no toast is showing there is nothing to
	/// move.
	/// </summary>
	public static void notifyCameraChanged(bool loadingScreen)
	{
		if (sToastPrefabInstance != null)
		{
			sToastPrefabInstance.GetComponent<Toaster>().refreshCamera(loadingScreen);
		}
	}

	public void refreshCamera(bool loadingScreen)
	{
		var trans = transform;
		var anchor = GetComponent<tk2dCameraAnchor>();

		bool usingDefaultCamera = false;
		// Layer 31 is used while the loading screen is up, and mUILayer otherwise. If no tk2d
		// camera renders that layer, the layer-0 camera is used and the object is scaled by 100
		// instead.
		var cam = tk2dCamera.CameraForLayer(loadingScreen ? 31 : mUILayer);
		if (cam == null)
		{
			cam = tk2dCamera.CameraForLayer(0);
			usingDefaultCamera = true;
		}

		trans.parent = cam.transform;
		trans.localPosition = Vector3.zero;
		trans.localScale = usingDefaultCamera ? new Vector3(100, 100, 1) : Vector3.one;

		anchor.AnchorCamera = cam.ScreenCamera;
	}

	private void Awake()
	{
		Object.DontDestroyOnLoad(gameObject);

		refreshCamera(false);

		// AutoKill(false) keeps the sequence alive after it completes, so toastAsync can Restart
		// it for every queued toast.
		mSequence = new Sequence(new SequenceParms().AutoKill(false).UpdateType(UpdateType.TimeScaleIndependentUpdate));
		mSequence.Append(HOTween.From(mTarget, mToastEaseDuration,
			new TweenParms().Ease(EaseType.EaseOutBack).Prop("localPosition", mHidePosition)
			.UpdateType(UpdateType.TimeScaleIndependentUpdate)));
		mSequence.AppendInterval(mToastStayDuration);
		mSequence.Append(HOTween.To(mTarget, mToastEaseDuration,
			new TweenParms().Ease(EaseType.EaseInBack).Prop("localPosition", mHidePosition)
			.UpdateType(UpdateType.TimeScaleIndependentUpdate)));
	}

	private IEnumerator toastAsync()
	{
		while (mToastDataQueue.Count > 0)
		{
			// Every layout is hidden first so only the one chosen by data.mToastLayout shows.
			foreach (ToastLayout _toastLayout in mToastLayoutList)
			{
				_toastLayout.mLayoutGO.SetActive(false);
			}

			// The item is peeked rather than dequeued so the queue stays non-empty while it shows,
			// which tells toastImpl that the coroutine is still running.
			ToastData data = mToastDataQueue.Peek();

			ToastLayout toastLayout = mToastLayoutList[data.mToastLayout];
			toastLayout.mTitle.text = data.mTitle;
			toastLayout.mLabel.text = data.mDesc;
			// maxChars is set to each string's length so the whole title and label are drawn
			// whatever their size.
			toastLayout.mTitle.maxChars = toastLayout.mTitle.text.Length;
			toastLayout.mLabel.maxChars = toastLayout.mLabel.text.Length;
			toastLayout.mIcon.SetSprite(data.mSpriteName);
			if (toastLayout.mIconText != null)
			{
				toastLayout.mIconText.text = data.mIconText;
			}

			toastLayout.mLayoutGO.SetActive(true);
			mSequence.Restart();

			while (!mSequence.isComplete)
			{
				yield return null;
			}

			mToastDataQueue.Dequeue();
		}

		sToastPrefabInstance = null;
		// Destroyed only after the last queued toast finishes; any later toast re-creates the
		// prefab.
		Object.Destroy(gameObject);
	}

	private void toastImpl(ToastData data)
	{
		mToastDataQueue.Enqueue(data);
		// A count of 1 means the queue was empty before this item, so no coroutine is running yet.
		// A larger count means the running loop will reach this item in turn.
		if (mToastDataQueue.Count == 1)
		{
			StartCoroutine(toastAsync());
		}
	}

	public static void toast(ToastData data)
	{
		if (sToastPrefabInstance == null)
		{
		    sToastPrefabInstance = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Toaster"));
		}

		sToastPrefabInstance.GetComponent<Toaster>().toastImpl(data);
	}

	public static void toast(AchievementData data)
	{
		if (sToastPrefabInstance == null)
		{
			sToastPrefabInstance = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Toaster"));
		}

		sToastPrefabInstance.GetComponent<Toaster>().toastImpl(new ToastData(data));
	}

	public static void toast(ChallengeData data)
	{
		if (sToastPrefabInstance == null)
		{
			sToastPrefabInstance = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Toaster"));
		}

		Toaster toaster = sToastPrefabInstance.GetComponent<Toaster>();
		// The sprite name is built from the challenge. An Extra coin reward of 1500 gives
		// "toast_challenge_coins", one of 500 gives "toast_challenge_coin", and a gem reward gives
		// "toast_challenge_gems". Any other type on challengeDay 2 gives "toast_challenge_day3".
		string spriteName = "toast_challenge_";
		if (data.mChallengeType == ChallengeType.Extra)
		{
			if (data.mReward.mType == RewardType.Coin)
			{
				spriteName += "coin";
				if (data.mReward.mAmount >= 1000)
				{
					spriteName += "s";
				}
			}
			else
			{
				spriteName += "gems";
			}
		}
		else
		{
			int day = SocialManager.Instance.challengeDay + 1;
			spriteName = spriteName + "day" + day;
		}

		toaster.toastImpl(new ToastData(data, spriteName));
	}
}
