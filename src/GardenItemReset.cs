/*
 * Resets either the GardenItem on its own object or every GardenItem found beneath it, depending
 * on _isResetChildren.
 */
using UnityEngine;


using UniExtensions;

// Callback to tell garden items to reset.
public class GardenItemReset : MonoBehaviour
{	
	public bool _isResetChildren;
	
	GardenItem _thisItem;
	
	GardenItem[] _childItems;
	
	
	
	void Awake()
	{
		_thisItem = GetComponent<GardenItem>();
		// Includes inactive children and the item on this object itself.
		_childItems = GetComponentsInChildren<GardenItem>(true);
	}
	
	
	
	public void Reset()
	{
		if(_isResetChildren)
		{
			if(_childItems != null)
			{
				foreach(GardenItem childItem in _childItems)
				{
					if(childItem != null)
					{
						childItem.Reset();
					}
				}
			}
		}
		else
		{
			if(_thisItem != null)
			{
				_thisItem.Reset();
			}
		}
	}
}
