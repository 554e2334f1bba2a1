/*
 * Animates collected coins flying into an on-screen counter. Normal pickups convert the world
 * position to this meter's local space and tween a pooled coin sprite to the sample coin's spot.
 * Magnet pickups first chase the hero in FixedUpdate, then hand off to the same tween. The shown
 * number rises only when a tween completes, so it trails the real count, and a restart kills
 * pending tweens and resets to zero. Coins move between mUnusedCoins and mActiveCoins, and magnet
 * coins are also held in mMagnetCoins.
 */
using Holoville.HOTween;
using System.Collections.Generic;
using UnityEngine;

public class CoinMeter : MonoBehaviour
{
	private AudioSource mAudioSource;
	private tk2dTextMesh mText;
	private tk2dSprite mCoinSample;
	private Transform mTransform;
	private Camera mUICamera;
	
	public float mCoinTravelDuration = 1f;
	public EaseType mEaseType = EaseType.EaseInOutQuad;

	private int mVisualCoinCounter;
	private Vector3 mCoinSamplePoint;
	
	private class CoinVisual
	{
		public Transform mTransform;
		public TweenParms mTweenParams;
		public Tweener mTweener;
		public Vector2 mStartPos;
		public Transform mTargetTransform;
		public float mLerpValue;
	}
	
	
	private Stack<CoinVisual> mUnusedCoins = new Stack<CoinVisual>();
	private List<CoinVisual> mActiveCoins = new List<CoinVisual>();

	private List<CoinVisual> mMagnetCoins = new List<CoinVisual>();
	
	public float mCoinMagnetFlowDuration = 0.25f;
	private float mCoinMagnetDistanceThreshold = 0.5f;
	private Vector3 mCoinMagnetTargetOffset = new Vector3(0, 0.7f, 0f);
	
	private void Start ()
	{
		mAudioSource = audio;
		mText = GetComponentInChildren<tk2dTextMesh>();
		mText.text = "0";
		mCoinSample = GetComponentInChildren<tk2dSprite>();
		mCoinSample.GetComponent<tk2dSpriteAnimator>().StopAndResetFrame();
		mTransform = transform;
		mUICamera = tk2dUIManager.Instance.GetUICameraForControl(gameObject);

		mCoinSamplePoint = mCoinSample.transform.localPosition;
		GameManager.instance.EvtOnCoinCollected += onCoinCollected;
		GameManager.instance.EvtOnCoinMagnetCollected += onCoinMagnetCollected;
		GameManager.instance.EvtOnRestart += onRestart;
	}
	
	private void FixedUpdate()
	{
		// Iterates backwards because arrived coins are removed inside the loop.
		for(int i = mMagnetCoins.Count - 1; i >= 0; i--)
		{
			CoinVisual c = mMagnetCoins[i];
			// Vector2.Lerp clamps t to 1, so a coin ends on the target; e.g. 0.02 s steps with a
			// 0.25 s duration add 0.08 per step and reach it in about 13 steps.
			c.mLerpValue += Time.fixedDeltaTime / mCoinMagnetFlowDuration;
			
			// The target is recomputed every step because the hero keeps moving.
			Vector2 targetpos = convertPositionToThisObjectSpace(c.mTargetTransform.position + mCoinMagnetTargetOffset);
			c.mTransform.localPosition = Vector2.Lerp(c.mStartPos, targetpos, c.mLerpValue);
			
			if(Vector2.Distance(c.mTransform.localPosition, targetpos) < mCoinMagnetDistanceThreshold)
			{
				mMagnetCoins.Remove(c);
				// The coin returns to the pool and stays visible; the next flight pops it again
				// and flies it on to the meter.
				CollectionHelper.FastRemove(mActiveCoins, c);
				mUnusedCoins.Push(c);

				coinFlowToCoinMeter(targetpos);
			}
		}
	}
	
	private void onRestart()
	{
		mVisualCoinCounter = 0;
		mText.text = "0";
		foreach(CoinVisual c in mActiveCoins)
		{
			// Killing keeps the stopped tweens from completing and bumping the count after the
			// reset.
			if(c.mTweener != null)
				c.mTweener.Kill();
			
			c.mTransform.gameObject.SetActive(false);
			mUnusedCoins.Push(c);
		}
		mActiveCoins.Clear();
		mMagnetCoins.Clear();
	}
	
	private CoinVisual getUnusedCoin()
	{
		if(mUnusedCoins.Count > 0)
		{
			// Pooled coins were deactivated and are switched back on; new ones are cloned from the
			// sample and parented to the meter.
			CoinVisual newCoin = mUnusedCoins.Pop();
			newCoin.mTransform.gameObject.SetActive(true);
			mActiveCoins.Add(newCoin);
			return newCoin;
		}
		
		CoinVisual coin = new CoinVisual();
		GameObject newCoinGO = (GameObject)Instantiate(mCoinSample.gameObject);
		newCoinGO.GetComponent<tk2dSprite>().SortingOrder = 1;
		coin.mTransform = newCoinGO.transform;
		coin.mTransform.parent = mTransform;
		
		// Built once per coin and reused for every flight; the completion callback carries the
		// coin itself so it can go back to the pool.
		coin.mTweenParams = new TweenParms()
			.Ease(mEaseType)
				.Prop("localPosition", mCoinSamplePoint)
				.OnComplete(onTweenComplete, new object[]{coin});
		
		mActiveCoins.Add(coin);
		return coin;
	}
	
	private void onTweenComplete(TweenEvent data)
	{
		CoinVisual coin = (CoinVisual)((object[])data.parms)[0];
		coin.mTransform.gameObject.SetActive(false);
		mUnusedCoins.Push(coin);
		CollectionHelper.FastRemove(mActiveCoins, coin);
		// Pre-increment, so the first arrival shows 1.
		mText.text = (++mVisualCoinCounter).ToString("#,0");
	}
	
	/// <summary>
	/// Maps a game-world point to the same viewport spot under the UI camera, then into this
	/// object's local space, so a coin starts where the pickup appeared on screen.
	/// </summary>
	private Vector2 convertPositionToThisObjectSpace(Vector2 pos)
	{
		Vector2 viewportPos = Camera.main.WorldToViewportPoint(pos);
		Vector2 posInLocalSpace = mUICamera.ViewportToWorldPoint(viewportPos);
		posInLocalSpace = mTransform.InverseTransformPoint(posInLocalSpace);
		return posInLocalSpace;
	}

	private void onCoinCollected(Vector2 where, float delay = 0f)
	{
		where = convertPositionToThisObjectSpace(where);
		coinFlowToCoinMeter(where, delay);
	}
	
	private void coinFlowToCoinMeter(Vector2 where, float delay = 0f)
	{
		CoinVisual coin = getUnusedCoin();
		coin.mTransform.localPosition = where;
		// The delay lengthens the flight rather than postponing its start.
		coin.mTweener = HOTween.To(coin.mTransform, mCoinTravelDuration + delay, coin.mTweenParams);

		mAudioSource.Play();
	}
	
	private void onCoinMagnetCollected(Vector2 where, Transform heroTransform)
	{
		CoinVisual coin = getUnusedCoin();
		where = convertPositionToThisObjectSpace(where);
		coin.mStartPos = where;
		coin.mTargetTransform = heroTransform;
		coin.mLerpValue = 0f;
		mMagnetCoins.Add(coin);
	}
}
