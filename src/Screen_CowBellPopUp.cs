/*
 * Pop-up that says how many cow bells the player lacks and offers to spend premium currency
 * instead. setupPanel must run first: it stores both callbacks and the cost, fills the message,
 * disables the resource bar and navigation overlay buttons with this popup as context, and shows
 * the screen. Each answer hides the panel, which re-enables those buttons, before running a
 * callback. Choosing to pay without enough currency runs the no callback and opens a quick
 * purchase offer.
 */
using UnityEngine;

public class Screen_CowBellPopUp : ScreenBase
{
	private const string REPLACEKEY = "[BELLS]";
	private const string NEEDCOWBELLS = "You need [BELLS] more Cow Bells\nUse your Moolah to proceed.";

	public delegate void onNoCallBack();
	public delegate void onYesCallBack();

	public GameObject _screenRef;
	public UILabel _cost;
	public UILabel _panelMessage;
	public UIButton _yesBtn;
	public GameObject _buyButtonRef;
	public GameObject _cancelButtonRef;
	public UILabel _titleLabel;
	public UISprite _titleCowBell;
	public UISprite _titleMoolah;
	public GameObject _moolahPackRef;
	public UILabel _currencyCost;
	public UILabel _packLabelRef;
	public UILabel _moolahAmountLabel;
	public GameObject[] _moolahPacks;

	private static Screen_CowBellPopUp _instance;

	onNoCallBack _onNoCallback;
	onYesCallBack _onYesCallback;
	string _origTitle;

	int	_purchaseIndex;

	[HideInInspector]	public int _moolahCost;

	
	public static Screen_CowBellPopUp Instance
	{
		get
		{
			return _instance;
		}
	}
	
	protected override void OnRegisterScreen()
	{
		base.OnRegisterScreen();
		
		// cache off
		_instance = this;
	}

	public void OnDontUseMoolahPressed()
	{
		HidePanel();

		// The callback runs after the panel is already hidden and the other buttons are
		// re-enabled.
		_onNoCallback(); 
	}
	
	public void OnUseMoolahPressed()
	{
		playerProgressionFacade _playerProgressionFacade = playerProgressionFacade.Instance;
		
		if( _playerProgressionFacade == null )
		{
			Debug.LogWarning( "Player progression facade not found" ); 
			
			// With no facade, the panel stays open and neither callback runs.
			return;
		}

		// A balance equal to the cost counts as enough: 50 against a cost of 50 takes the yes
		// path.
		if( _playerProgressionFacade._pPlayerPremiumCurrency < _moolahCost )
		{
			HidePanel();

			_onNoCallback(); 

			MoolahBundles.CheckQuickPurchase( _moolahCost, false, false, "QuickPurchaseMoolah" );
		}
		else
		{
			HidePanel();

			_onYesCallback();
		}
	}

	public void setupPanel( 
		int cowbellsNeeded, 
		int moolahNeeded,
		onNoCallBack nocb, 
		onYesCallBack yescb )
	{
		_buyButtonRef.SetActive( true );
		_cancelButtonRef.SetActive( true );
		_panelMessage.enabled = true;
		_titleCowBell.enabled = true;

		Screen_ResourceBar.Instance.disableButtons( this );
		Screen_NavigationOverlay.Instance.disableButtons( this );

		_onNoCallback = nocb;
		_onYesCallback = yescb;

		_moolahCost = moolahNeeded;
		_cost.text = moolahNeeded + string.Empty;

		string cowBellString = cowbellsNeeded.ToString();

		// With 12 bells needed, the text becomes "You need 12 more Cow Bells" followed by the
		// moolah line.
		_panelMessage.text = NEEDCOWBELLS.Replace(REPLACEKEY, cowBellString);
		Facades<ScreenFacade>.Instance.ManualShowScreen( this );
	}

	private void HidePanel()
	{
		// Passes the same context used when disabling in setupPanel, so each disable has a
		// matching enable.
		Screen_ResourceBar.Instance.enableButtons( this );
		Screen_NavigationOverlay.Instance.enableButtons( this );
		gameObject.SetActive( false );
		Facades<ScreenFacade>.Instance.ManualExitScreen( this );
	}
}
