/*
 * Fills one store tile from a StoreItem and handles its purchase. SetData rebinds the click and
 * picks a path. A rewarded-video item shows a free 5-credit offer that plays an ad, and it is
 * disabled when no ad is ready. A credit item takes its title and price from the app store product
 * through SetStoreProductData, or shows an offline overlay when the product can't be bought. A
 * click either plays the ad, whose finished result grants credits and closes the store popup, or
 * starts the in-app purchase through TransactionManager.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace MIVATOR
{
  public class UIStoreButton : MonoBehaviour
  {
    public TextMeshProUGUI buttonText;
    public TextMeshProUGUI valueText;
    public Image image;
    public GameObject borderImage;
    public GameObject offlineOverlay;
    public TextMeshProUGUI offlineText;
    public Sprite CreditsIcon;
    public Sprite RewardVideoIcon;
    public TextMeshProUGUI debugText;
    Button button;

    public StoreItem storeItem;

    [System.Serializable]
    public class StoreItem
    {
      public string description;
      public string appStoreID;
      public int credits;
      public float price;
      public bool isRewardedVideo;
      public bool isHighlighted;
      public TransactionManager.StoreItemsCat itemCat;
    }

    public void SetData(StoreItem storeItemVar)
    {
      offlineOverlay.SetActive(false);
      button = GetComponent<Button>();

      button.onClick.RemoveAllListeners();
      button.onClick.AddListener(OnClick);

      storeItem = storeItemVar;

      // The "#.00" format drops a zero whole part, so 4.99 gives "$4.99" and 0.5 gives "$.50".
      // Rewarded items replace this label below, and credit items replace it when their product is
      // available.
      buttonText.text = string.Format("${0:#.00}", storeItem.price);
      valueText.text = storeItem.credits.ToString();

      if (storeItem.isRewardedVideo)
      {
        image.sprite = RewardVideoIcon;

        buttonText.text = LocalizationManager.LookUpString("free", LocalizationManager.AvailableLanguages.None, true);
        // Writes into the passed StoreItem itself, so the caller's object also reads 5 credits
        // afterwards.
        storeItem.credits = 5;
        valueText.text = storeItem.credits.ToString();

        if ( !Advertisement.IsReady() ){
          buttonText.text = LocalizationManager.LookUpString("dailyVideoAdLimit", LocalizationManager.AvailableLanguages.None, true);
          // With its listeners removed, the tile stays visible but clicks do nothing until SetData
          // runs again.
          button.onClick.RemoveAllListeners();
        }

      }
      else
      {
        image.sprite = CreditsIcon;
        SetStoreProductData();
      }

      borderImage.SetActive(storeItem.isHighlighted ? true : false);
      debugText.gameObject.SetActive(false);
    }

    public void SetStoreProductData()
    {
      string productID = TransactionManager.Instance.getProductIDforType(storeItem.itemCat);
      Product product = TransactionManager.Instance.AppStore.GetProduct(productID);

      // Checked before the null case, so a known but unavailable product shows the offline overlay
      // and keeps the default texts.
      if (product != null && !product.availableToPurchase)
      {
        offlineText.text = LocalizationManager.LookUpString("offline", LocalizationManager.AvailableLanguages.None, true);
        offlineOverlay.SetActive(true);
        return;
      }

      if (product == null)
      {
        debugText.text = "null";
        return;
      }

      string valueString = storeItem.credits.ToString();
      string buttonString = "Get";

      // Always true here, since unavailable and null products returned above.
      if (product.availableToPurchase)
      {
        if (product.metadata.localizedTitle.Contains("250") || product.metadata.localizedTitle.Contains("750") || product.metadata.localizedTitle.Contains("2000"))
        {
          valueString = product.metadata.localizedTitle;
        }
        else
        {
          Debug.Log("Localized title has returned blank");
        }
        // The price label comes from the store's localized string and replaces the dollar text.
        buttonString = product.metadata.localizedPriceString;
      }

      valueText.text = valueString;
      buttonText.text = buttonString;
    }

    public void OnClick()
    {
      if (storeItem.isRewardedVideo)
      {
        ShowRewardedVideo();
      }
      else
      {
        TransactionManager.OnClickIAP(storeItem.itemCat);
      }
    }

    private void ShowRewardedVideo()
    {
      ShowOptions options = new ShowOptions();
      options.resultCallback = HandleShowResult;

      Advertisement.Show("rewardedVideo", options);
    }

    /// <summary>
    /// Shared by all store buttons; it is created on the first finished ad and then reused.
    /// </summary>
    private static UnityAction closeStorePopupAction = null;

    private void HandleShowResult(ShowResult result)
    {
      // Only a finished video grants credits, and skipped or failed results are just logged.
      if (result == ShowResult.Finished)
      {
        Debug.Log("Video completed - Offer a reward to the player");

        int credits = 5;
        if (closeStorePopupAction == null)
          closeStorePopupAction = new UnityAction(StorePopup.Close);

        TransactionManager.inAppPurchaseCreditsSuccess(credits, closeStorePopupAction);
      }
      else if (result == ShowResult.Skipped)
      {
        Debug.LogWarning("Video was skipped - Do NOT reward the player");
      }
      else if (result == ShowResult.Failed)
      {
        Debug.LogError("Video failed to show");
      }
    }
  }
}
