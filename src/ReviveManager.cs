/*
 * Runs the revive prompt shown after the hero dies. onHeroDie stores the revive and game-over
 * callbacks and sets the gem price. onDeadAnimationDone slides the panel in, after which input is
 * enabled and a game-over timer starts. Paying the price revives the hero, while a shortfall opens
 * a popup that leads to the store or back to the panel. Declining or timing out slides the panel
 * away and calls the game-over callback, and the isEnable property gates input by switching the
 * panel's colliders.
 */
using UnityEngine;
using System;
using Soomla.Store;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ReviveManager : MonoBehaviour
{
	public static ReviveManager instance
	{
		get;
		private set;
	}
	
	private bool mIsEnable;
	/// <summary>
	/// Setting this also enables or disables every collider under the revive panel, so the buttons
	/// respond only while it is true.
	/// </summary>
	private bool isEnable
	{
		get
		{
			return mIsEnable;
		}
		set
		{
			mIsEnable = value;
			onIsEnableChanged( mIsEnable );
		}
	}
	
	//UI
	public GameObject mReviveUIGO;
	public tk2dTextMesh mTitleTextMesh;
	public Transform mReviveBackgroundTransform;
	public tk2dTextMesh mWaitTimerTextMesh;
	public tk2dTextMesh mButtonYesTextMesh;
	public tk2dTextMesh mGemIndicator;
	
	public Transform mPopupTransform;
	
	//param
	public float mWaitTime = 10.0f;
	private float mTimeStartWait;
	private float mSlideDuration = 0.5f;
	private float mSlideDelay = 0.25f;
	private EaseType mSlideEaseType = EaseType.EaseInOutQuad;
	
	public bool mShowReviveUI = true;
	
	//operation
	private int mTargetGem = 1;
	
	private Collider2D[] mReviveColliderList;
	
	//callback
	private Action mOnReviveCallback;
	private Action mOnGameOverCallback;
	
	/// <summary>
	/// Set only when the popup has finished sliding in, and cleared by the first popup button
	/// press, so repeated clicks during a slide are ignored.
	/// </summary>
	private bool mPopupEnabled;
	
	private void onIsEnableChanged( bool active )
	{
		foreach( Collider2D collider2D in mReviveColliderList )
		{
			collider2D.enabled = active;
		}
	}
	
	private void Awake()
	{
		instance = this;
		
		mReviveColliderList = mReviveBackgroundTransform.GetComponentsInChildren<Collider2D>( true );
	}
	
	private void Start()
	{
		// Parks the panel and popup 6 units up and the gem indicator 2 units right. The later
		// slides move them by the opposite amounts into view and then back out.
		mReviveBackgroundTransform.Translate( new Vector3( 0.0f, 6.0f ) );
		mGemIndicator.transform.Translate( new Vector3( 2.0f, 0 ) );
		mPopupTransform.Translate( new Vector3( 0, 6.0f ) );
		
		mReviveUIGO.SetActive( false );
		mReviveBackgroundTransform.gameObject.SetActive( false );
		mPopupTransform.gameObject.SetActive( false );
	}
	
	private void OnDestroy()
	{
		StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
	}
	
	private void Update()
	{
		if( !isEnable )
		{
			return;
		}
		
		updateWaitTimer();
	}
	
	private void updateWaitTimer()
	{
		if( mWaitTimerTextMesh == null )
		{
			return;
		}

		// Counts whole seconds since the timer started: with mWaitTime 10 and 3.4 seconds elapsed,
		// the text reads 7s.
		int _secondsPassed = Mathf.FloorToInt( Time.time - mTimeStartWait );
		mWaitTimerTextMesh.text = mWaitTime - _secondsPassed + "s";
	}
	
	private void onCurrencyBalanceChanged( VirtualCurrency virtualCurrency, int balance, int amountAdded )
	{
		refreshGemIndicator();
	}
	
	private void refreshGemIndicator()
	{
		mGemIndicator.text = PlayerManager.instance.gem + " " + Convert.ToChar( 182 );
	}
	
	private void slideInGemIndicator()
	{
		// The balance subscription lasts only while the indicator is shown. slideOutGemIndicator
		// removes it, and OnDestroy removes it again in case the manager is destroyed while the
		// indicator is shown.
		StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
		
		refreshGemIndicator();
		
		mGemIndicator.gameObject.SetActive( true );
		
		HotweenHelper.SlideRelativeTo( mGemIndicator.transform, new Vector2( -2.0f, 0.0f ), mSlideDuration, mSlideDelay,
		                                  mSlideEaseType, null );
	}
	
	private void slideOutGemIndicator()
	{
		StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
		
		HotweenHelper.SlideRelativeTo( mGemIndicator.transform, new Vector2( 2.0f, 0.0f ), mSlideDuration, 0.0f,
		                              mSlideEaseType, null );
	}
	
	/*
	 *	public 
	 */
	public void onHeroDie( Action reviveCallback, Action gameOverCallback )
	{
		mOnReviveCallback = reviveCallback;
		mOnGameOverCallback = gameOverCallback;
		
		isEnable = false;
		
		mReviveUIGO.SetActive( true );
		
		// The price starts at 1 for the first death and doubles on each later one (1, 2, 4, 8),
		// because mTargetGem keeps its value between deaths.
		if( GameManager.instance.RevivedCount == 0 )
		{
			mTargetGem = 1;
		} else {
			mTargetGem = mTargetGem << 1;
		}

		mButtonYesTextMesh.text = mTargetGem + " " + Convert.ToChar( 182 );
	}

	public void onDeadAnimationDone()
	{
		if( mShowReviveUI )
		{
			slideInReviveMessage();
		} else {
			// Without the revive UI, the game-over callback runs directly, skipping the panel and
			// the timer.
			mOnGameOverCallback();
		}
	}
	
	public void slideInReviveMessage()
	{
		mReviveBackgroundTransform.gameObject.SetActive( true );
		
		slideInGemIndicator();
		
		HotweenHelper.SlideRelativeTo( mReviveBackgroundTransform, new Vector2( 0.0f, -6.0f ), mSlideDuration, 0.0f,
		                              mSlideEaseType, endSlideInReviveMessage );
	}

	/*
	 *	private 
	 */
	private void endSlideInReviveMessage()
	{
		// Input is enabled only after the slide-in finishes, and the wait timer starts from that
		// moment rather than from the death.
		isEnable = true;

		setupTimerToGameOver();
	}
	
	private void setupTimerToGameOver()
	{
		mTimeStartWait = Time.time;

		// A negative mWaitTime sets no automatic game over, so the panel waits for a button press.
		if( mWaitTime >= 0 )
		{
			Invoke( "onGameOver", mWaitTime );
		}
	}
	
	private void slideOutReviveMessage( bool isRevive = false )
	{
		isEnable = false;
		
		slideOutGemIndicator();
		
		if( isRevive )
		{
			HotweenHelper.SlideRelativeTo( mReviveBackgroundTransform, new Vector2( 0.0f, 6.0f ), mSlideDuration, 0.0f,
		                              mSlideEaseType, endSlideOutReviveMessageAndRevive );
		} else {
			HotweenHelper.SlideRelativeTo( mReviveBackgroundTransform, new Vector2( 0.0f, 6.0f ), mSlideDuration, 0.0f,
		                              mSlideEaseType, endSlideOutReviveMessageAndGameOver );
		}
	}
	
	private void endSlideOutReviveMessageAndRevive()
	{
		mReviveUIGO.SetActive( false );
		
		if( mOnReviveCallback != null )
		{
			mOnReviveCallback();
		}
	}
	
	private void endSlideOutReviveMessageAndGameOver()
	{
		mReviveUIGO.SetActive( false );
		
		if( mOnGameOverCallback != null )
		{
			mOnGameOverCallback();
		}
	}
	
	/*
	 *	Event from UI
	 */
	private void onReviveClicked()
	{
		if( !isEnable )
		{
			return;
		}

		if( PlayerManager.instance.gem >= mTargetGem )
		{
			PlayerManager.instance.minusGem( mTargetGem );
			onRevive();
		} else {
			// The pending timeout is cancelled so the game cannot end while the player is in the
			// popup or the store; hidePopup restarts it afterwards.
			CancelInvoke( "onGameOver" );
			popupInsufficientGem();
		}
	}
	
	private void popupInsufficientGem()
	{
		// Disables the panel buttons while the popup is up, so only the popup's own buttons act.
		isEnable = false;
		
		mPopupTransform.gameObject.SetActive( true );
		
		HotweenHelper.SlideRelativeTo( mPopupTransform, new Vector2(0.0f, -6.0f ), mSlideDuration, 0.0f,
		                              mSlideEaseType, ()=>{
			mPopupEnabled = true;
		});
	}
	
	/// <summary>
	/// Cancel restarts the full wait time, not the remainder. The store path re-enables the buttons
	/// and restarts the wait time only after the store closes.
	/// </summary>
	private void hidePopup( bool isCancel = false )
	{
		if( isCancel )
		{
			HotweenHelper.SlideRelativeTo( mPopupTransform, new Vector2(0.0f, 6.0f ), mSlideDuration, 0.0f,
		                              mSlideEaseType, ()=>{
				mPopupTransform.gameObject.SetActive( false );
				isEnable = true;
				setupTimerToGameOver();
			});
		} else {
			HotweenHelper.SlideRelativeTo( mPopupTransform, new Vector2(0.0f, 6.0f ), mSlideDuration, 0.0f,
			                              mSlideEaseType, ()=>{
				mPopupTransform.gameObject.SetActive( false );
                InGameStoreController.instance.OnMenuEnter(() =>
                    {
                        isEnable = true;
                        setupTimerToGameOver();
                    });
			});
		}
	}
	
	private void onOpenStoreClicked()
	{
		if( !mPopupEnabled )
		{
			return;
		}
		mPopupEnabled = false;
		
		hidePopup( false );
	}
	
	private void onCancelClicked()
	{
		if( !mPopupEnabled )
		{
			return;
		}
		mPopupEnabled = false;
		
		hidePopup( true );
	}
	
	private void onDeclineReviveClicked()
	{
		if( !isEnable )
		{
			return;
		}
		
		onGameOver();
	}
	
	private void onRevive()
	{
		CancelInvoke( "onGameOver" );
		
		slideOutReviveMessage( true );
	}
	
	private void onGameOver()
	{
		// Cancelled here as well, because this method is reached from the decline button as well
		// as from the timer itself.
		CancelInvoke( "onGameOver" );

		slideOutReviveMessage( false );
	}
	
	#region public function

	/// <summary>
	/// Forwards tk2d button press events to the shared handlers on InGameUIHelper.
	/// </summary>
	public void ButtonDown(tk2dUIItem item)
	{
		InGameUIHelper.instance.buttonDownImp(item);
	}
	
	public void ButtonUp(tk2dUIItem item)
	{
		InGameUIHelper.instance.buttonUpImp(item);
	}
	#endregion
}
