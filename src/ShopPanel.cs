/*
 * Fills a shop entry from a store item id. When purchasing is possible, it looks up the item,
 * writes its description and localized price into any assigned labels, and enables the buy button
 * according to the item's availability.
 */
using UnityEngine;

public class ShopPanel : MonoBehaviour
{
    public UILabel _title;
    public UILabel _price;
    public UIButton _buyButton;
    public UIWidget _removeAdsTag;

    public void SetShopData(string id)
    {
        PurchasableItem item = null;
        if(UnibillInitialiser._pCanPurchase)
            item = Unibiller.GetPurchasableItemById(id);

        // An unknown id, or purchasing being unavailable, leaves the labels and button as they
        // were.
        if (item != null)
        {
            if (_title != null)
            {
                _title.text = item.description;
            }

            if (_price != null)
            {
                _price.text = item.localizedPriceString;
            }

            SetButtonState(item.AvailableToPurchase);
        }
    }

    public void SetButtonState(bool state)
    {
        if (_buyButton != null)
        {
            _buyButton.enabled = state;
        }
    }

    public void SetShowRemoveAdsTag(bool show)
    {
        if (_removeAdsTag != null)
        {
            _removeAdsTag.alpha = show ? 1 : 0;
        }
    }
}
