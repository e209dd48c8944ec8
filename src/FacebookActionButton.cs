/*
 * Shows a reward amount with a cowbell or moolah icon on a button. Subclasses fill _rewardValue
 * and _isRewardMoolah in OnRefreshReward, and RefreshReward then redraws the label and icons from
 * those fields. A subclass calls OnActionDone after its action so the button shows the updated
 * reward.
 */
using UnityEngine;

public abstract class FacebookActionButton : MonoBehaviour
{
	private const string LOG_TAG = "[FacebookActionButton] ";

	public UILabel _rewardValueLabel;
	public UISprite _rewardCowbellIcon;
	public UISprite _rewardMoolahIcon;

	protected int _rewardValue;
	protected bool _isRewardMoolah;

	#region Public
	public void RefreshReward()
	{
		OnRefreshReward();
		RefreshAppearance();
	}
	#endregion

	#region Private Accessible
	protected void OnActionDone()
	{
		RefreshReward();
	}

	protected abstract void OnRefreshReward();
	#endregion
	
	#region Private Implementation
	private void RefreshAppearance()
	{
		// A reward of zero or less hides the label and both icons. For example, 5 with moolah
		// shows "+5" and only the moolah icon.
		bool show = _rewardValue > 0;
		if (_rewardValueLabel != null)
		{
			_rewardValueLabel.text = "+" + _rewardValue;
			_rewardValueLabel.gameObject.SetActive(show);
		}
		
		if (_rewardCowbellIcon != null)
		{
			_rewardCowbellIcon.gameObject.SetActive(show && !_isRewardMoolah);
		}
		
		if (_rewardMoolahIcon != null)
		{
			_rewardMoolahIcon.gameObject.SetActive(show && _isRewardMoolah);
		}
	}
	#endregion
}
