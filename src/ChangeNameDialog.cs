/*
 * Slides a name-entry window into place and, once a non-empty ASCII name has been sent through
 * SocialManager, slides it back down and deactivates it. hideChangeNameDialog is an iterator, so
 * it runs only when passed to StartCoroutine; calling it directly executes none of its body.
 */
using UnityEngine;
using System.Collections;
using Social;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ChangeNameDialog : MonoBehaviour 
{
	public static ChangeNameDialog Instance { get; private set; }
	
	public AudioController mAudioController;
	
	private Transform mChangeNameWindow;
	public tk2dUITextInput mTextInput;
	public Collider2D mOKButton;
	public EaseType mEaseType = EaseType.EaseOutQuad;
	public float mSlideInDuration = 1.0f;
	
	
	void OnEnable()
	{
		// The first enabled instance becomes Instance; any later copy destroys its whole
		// GameObject.
		if(Instance && Instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		else 
		{
			mChangeNameWindow = transform;
			Instance = this;
		}
	}
	
	public void showChangeNameDialog()
	{
		mChangeNameWindow.gameObject.SetActive(true);
		
		TweenParms param = new TweenParms();
		param.Ease(mEaseType);
		param.Prop("localPosition", Vector3.zero);
		HOTween.To(mChangeNameWindow.transform, mSlideInDuration, param);
	}

	public IEnumerator hideChangeNameDialog()
	{
		string input = mTextInput.Text.Trim();
		// Empty or non-ASCII names end the coroutine at once, leaving the window open.
		if(input.Length == 0 || !StringUtils.IsASCII(input, true))
		{
			yield break;
		}
		
		// The OK button stays disabled until the name update coroutine finishes, so taps during
		// the update are ignored.
		mOKButton.enabled = false;
		yield return StartCoroutine(SocialManager.Instance.UpdateUserName(input));
		mOKButton.enabled = true;
		mAudioController.PlayButtonSFX();
		
		TweenParms param = new TweenParms();
		param.Ease(mEaseType);
		param.Prop("localPosition", new Vector3(0.0f, -600.0f, 0.0f));
		// The window is deactivated only after the slide-out tween completes.
		param.OnComplete(TweenDidFinish);
		HOTween.To(mChangeNameWindow.transform, mSlideInDuration, param);
	}
	
	public void TweenDidFinish()
	{
		mChangeNameWindow.gameObject.SetActive(false);	
	}
}
