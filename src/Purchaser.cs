/*
 * Wraps Unity IAP for the game's store. It registers the product catalog, fills the store's price
 * labels once the store is ready, starts purchases and grants what was bought. Awake publishes the
 * component as a static singleton that survives scene loads. Start calls InitializePurchasing,
 * which builds the catalog and passes this object to UnityPurchasing as its listener. The store
 * then calls back OnInitialized or OnInitializeFailed, and ProcessPurchase or OnPurchaseFailed
 * after InitiatePurchase is called from BuyProductID. Pack ownership and the membership flag live
 * in PlayerPrefs.
 */
#pragma warning disable 0414
using System;
using System.Collections.Generic;
using EasyMobile;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Purchaser : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Set only in OnInitialized, so it stays null until the store is ready. Being static, it is
	/// shared by every Purchaser instance. IsInitialized needs both this and the extension
	/// provider.
	/// </summary>
	private static IStoreController m_StoreController;

	/// <summary>
	/// Read only by RestorePurchases, to reach the Apple extensions.
	/// </summary>
	private static IExtensionProvider m_StoreExtensionProvider;

	public Text coins1Text;
	public Text beastPackPrice;
	public Text heroPackPrice;
	public Text noAdsPrice;

	/// <summary>
	/// OnInitialized writes indexes 0 and 1 with the same price, so the array needs at least two
	/// labels.
	/// </summary>
	public Text[] noAdsHeroPrice;
	public GameObject noAdsHeroStoreButton;
	public GameObject noAdsHeroOfferWindow;
    public GameObject noAdsStoreButton;
    [SerializeField]
    private Text diamondMemPriceMonthly; 
    [SerializeField]
    private Text diamondMemPriceYearly;

    [SerializeField]
    private GameObject diamondWindow;
    [SerializeField]
    private GameObject diamondCoinsWindow;
    [SerializeField]
    private GameObject canvas;
    [SerializeField]
    private GameObject coinGroup;
    [SerializeField]
    private SettingsMenu settingsMenu;
    [SerializeField]
    private CharacterWheel characterWheel;

	/// <summary>
	/// Holds the last Purchaser whose Awake ran, and Instance returns it.
	/// </summary>
	public static Purchaser purchaser;
	private int specialOfferAvailable;
    /// <summary>
    /// Created only when the membership product has a receipt. It is used once to compute the
    /// diamondMember flag.
    /// </summary>
    private SubscriptionManager subscriptionManager;

	public static Purchaser Instance()
	{
		return purchaser;
	}

	/// <summary>
	/// ProcessPurchase compares these IDs ordinally against purchased product IDs. Only the ones
	/// passed to AddProduct in InitializePurchasing are part of the catalog.
	/// </summary>
	public static string kProductIDNoAds = "torrinex_dinosroyale_noads1";

	public static string kProductIDGemsPack = "torrinex_dinosroyale_gemspack";

	public static string kProductID_cowgirl = "torrinex_dinosroyale_cowgirl";

	public static string kProductID_cyborg = "torrinex_dinosroyale_cyborg";

	public static string kProductID_gonch = "torrinex_dinosroyale_gonch";

	public static string kProductID_jetjockey = "torrinex_dinosroyale_jetjockey";

	public static string kProductID_kitten = "torrinex_dinosroyale_kitten";

	public static string kProductID_koman = "torrinex_dinosroyale_koman";

	public static string kProductID_vic = "torrinex_dinosroyale_vic";

	public static string kProductID_raggenbone = "torrinex_dinosroyale_raggenbone";

	public static string kProductID_oldman = "torrinex_dinosroyale_oldman";

	public static string kProductID_soldier = "torrinex_dinosroyale_soldier";

	public static string kProductID_francine = "torrinex_dinosroyale_francine";

	public static string kProductID_cowboy = "torrinex_dinosroyale_cowboy";

	public static string kProductID_ritchie = "torrinex_dinosroyale_ritchie";

	public static string kProductID_grimesse = "torrinex_dinosroyale_grimesse";

	public static string kProductID_beastpack = "torrinex_dinosroyale_beastpack";

	public static string kProductID_survivorpack = "torrinex_dinosroyale_survivorpack";

	public static string kProductID_noads_heropack = "torrinex_dinosroyale_noads_heropack";

    public static string kProductID_diamond_membership = "torrinex_dinosroyale_diamond_mem";

	/// <summary>
	/// Keeps the store object alive across scenes. The static reference is overwritten by whichever
	/// instance wakes last.
	/// </summary>
	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		purchaser = this;
	}

    public void ShowCoins()
    {
        coinGroup.SetActive(true);
        SoundManager.PlaySound2D(GameSound.Menu_gunLoad, 1.0f);
        ShowCanvas();
    }
    
    public void ShowCanvas()
    {
        canvas.SetActive(true);
    }

	/// <summary>
	/// Closes the store canvas and saves game state. ProcessPurchase also calls this, so a finished
	/// purchase closes the store.
	/// </summary>
	public void Dismiss()
	{
		canvas.SetActive(false);
		SoundManager.PlayMenuSoundStatic(false);
		GameController.Save();
	}

	private void Start()
	{
        // Because the controller is static, a reloaded or duplicate Purchaser skips initialization
        // once a store exists.
        if (Purchaser.m_StoreController == null) {
            InitializePurchasing ();
        }
	}

	public void InitializePurchasing()
	{
        // Stops a second catalog build after success. A call made while initialization is still
        // pending passes this check, because the controller is set only in OnInitialized.
        if (IsInitialized ()) {
            return;
        }
        // Gems are consumable so they can be bought again and again. Characters and packs are
        // non-consumable, and diamond membership is a subscription.
        var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
        builder.AddProduct (Purchaser.kProductIDGemsPack, ProductType.Consumable);
        builder.AddProduct (Purchaser.kProductID_cowgirl, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_cyborg, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_gonch, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_jetjockey, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_kitten, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_koman, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_raggenbone, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_oldman, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_soldier, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_francine, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_cowboy, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_ritchie, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_grimesse, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_beastpack, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_survivorpack, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_noads_heropack, ProductType.NonConsumable);
        builder.AddProduct (Purchaser.kProductID_diamond_membership, ProductType.Subscription);
        builder.AddProduct (Purchaser.kProductIDNoAds, ProductType.NonConsumable);
        // Returns at once. The result arrives later through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize (this, builder);
	}

	public bool IsInitialized()
	{
        return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// Returns "-.--" before the store is ready. This line dereferences WithID's result directly,
	/// while BuyProductID null-checks it, so callers should pass a registered ID.
	/// </summary>
	public string GetProductPrice(string productID) {
		if (IsInitialized ()) {
			return m_StoreController.products.WithID (productID).metadata.localizedPriceString;
		}
		return "-.--";
	}

	public void BuyGemsPack()
	{
        this.BuyProductID(Purchaser.kProductIDGemsPack);
	}

	public void BuyBeastPack()
	{
        // ProcessPurchase sets this flag to 1. After that, this method does nothing, so the
        // non-consumable pack is not offered twice.
        if (PlayerPrefs.GetInt("beastPackPurchased", 0) == 0)
        {
            this.BuyProductID(Purchaser.kProductID_beastpack);
        }
	}
	public void BuySurvivorPack()
	{
        // The no-ads hero pack sets the same flag, so owning either product blocks this purchase.
        if (PlayerPrefs.GetInt("heroPackPurchased", 0) == 0)
        {
            this.BuyProductID(Purchaser.kProductID_survivorpack);
        }
	}


	/// <summary>
	/// ProcessPurchase grants both the no-ads effect and the survivor pack unlock for this one
	/// product.
	/// </summary>
	public void BuyNoAdsAndHeroPack()
	{
        this.BuyProductID(Purchaser.kProductID_noads_heropack);
	}

	public void BuyNoAds()
	{
        // A noAds value of 0 means ads are still on. Any other value skips the purchase.
        if (AdController.noAds == 0)
        {
            this.BuyProductID(Purchaser.kProductIDNoAds);
        }
	}

    public void BuySubscription() {
        this.BuyProductID(Purchaser.kProductID_diamond_membership);
    }
    
	/// <summary>
	/// The attempt event is logged before any check, so it also counts calls that then fail. Both
	/// failure paths only log; the UI gets no callback.
	/// </summary>
	public void BuyProductID(string productId)
	{
        Dictionary<string, object> properties = new Dictionary<string, object> {
                {"IAP_ID", productId}
            };
        AnalyticsManager.CustomEvent ("AttemptedIAPPurchase", properties);

        if (IsInitialized()) {
            Product product = m_StoreController.products.WithID(productId);
            // Products the store did not return are not available to purchase, so they are
            // filtered out here along with unknown IDs.
            if (product != null && product.availableToPurchase) {
                Util.Log($"Purchasing product asychronously: '{product.definition.id}'");
                m_StoreController.InitiatePurchase (product);
            }
            else {
                Util.Log ($"BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else {
            Util.Log("BuyProductID FAIL. Not initialized.");
        }
	}

	public void RestorePurchases()
	{

        if (!IsInitialized()) {
            Util.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restore works only on iOS and macOS players, through IAppleExtensions. Restored
        // transactions come back through ProcessPurchase, and the callback only logs the success
        // flag.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            Util.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions ((result) => {
                Util.Log ("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        } else {
            Util.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
	}

	/// <summary>
	/// Storing both objects makes IsInitialized true. After that, the membership flag is refreshed
	/// and the price labels are filled.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
        Util.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        var product = m_StoreController.products.WithID (kProductID_diamond_membership);
        // With no receipt, diamondMember is set to 0. With a receipt, SubscriptionManager decides.
        // For example, an expired subscription does not report Result.True, so the flag becomes 0.
        if (product.receipt != null) {
            subscriptionManager = new SubscriptionManager (product, null);
            PlayerPrefs.SetInt ("diamondMember", subscriptionManager.getSubscriptionInfo ().isSubscribed () == Result.True ? 1 : 0); 
        } else {
            PlayerPrefs.SetInt ("diamondMember", 0);
        }
		coins1Text.text = controller.products.WithID(kProductIDGemsPack).metadata.localizedPriceString;
        // An owned pack shows the localized gr_469 string instead of its price, so a repurchase is
        // not advertised.
        beastPackPrice.text = PlayerPrefs.GetInt("beastPackPurchased", 0) == 0 ? controller.products.WithID(kProductID_beastpack).metadata.localizedPriceString : Localizer.String("gr_469");
        heroPackPrice.text = PlayerPrefs.GetInt ("heroPackPurchased", 0) == 0 ? controller.products.WithID (kProductID_survivorpack).metadata.localizedPriceString : Localizer.String ("gr_469");
        
		noAdsPrice.text = AdController.noAds == 0 ? controller.products.WithID(kProductIDNoAds).metadata.localizedPriceString : Localizer.String("gr_469");
        noAdsHeroPrice[0].text = noAdsHeroPrice[1].text = controller.products.WithID(kProductID_noads_heropack).metadata.localizedPriceString;
        // The combo button is shown only while the hero pack is unowned and AdController reports
        // that interstitials are in use.
        noAdsHeroStoreButton.SetActive(PlayerPrefs.GetInt("heroPackPurchased", 0) == 0 && AdController.Instance().UsingInterstitials());

        // Visibility depends only on the server setting, not on whether no-ads is already owned.
        noAdsStoreButton.SetActive (ServerSideSettings.CurrentSettings ().UsePopupAds ());
	}

    /// <summary>
    /// Like GetProductPrice, but it checks only the controller and returns an empty string before
    /// initialization.
    /// </summary>
    public string GetPrice(string id) {
        if (m_StoreController != null) {
            return m_StoreController.products.WithID (id).metadata.localizedPriceString;
        } else {
            return string.Empty;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Util.Log("OnInitializeFailed InitializationFailureReason:" + error);
        // Only these four labels are reset. The no-ads hero price labels keep their earlier text.
        noAdsPrice.text = coins1Text.text = heroPackPrice.text = beastPackPrice.text = "---";
    }

	/// <summary>
	/// Chooses the reward by product ID, using ordinal comparison. Any ID that matches no branch,
	/// such as a single character, goes to CharacterWheel.ProcessIAP. Every branch then ends the
	/// same way: save, play a sound, close the store, refresh the currency UI and log analytics.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDGemsPack, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // Each consumable gems pack adds 300 gems. The same number is passed into the
            // confirmation text.
            GameController.GetGems(300);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, "300"));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNoAds, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            AdController.Instance().NoAdsPurchased();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_192", false));
            noAdsPrice.text = Localizer.String("gr_469");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_noads_heropack, StringComparison.Ordinal))
        {
            Util.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            AdController.Instance().NoAdsPurchased();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_192", false));
            // Unlocks the combo pack's characters by passing the survivor pack's ID, so the wheel
            // treats it exactly like a survivor pack purchase.
            characterWheel.ProcessIAP(kProductID_survivorpack);
            noAdsHeroStoreButton.SetActive(false);
            noAdsHeroOfferWindow.SetActive(false);
            heroPackPrice.text = Localizer.String("gr_469");
            noAdsPrice.text = Localizer.String("gr_469");
            PlayerPrefs.SetInt("heroPackPurchased", 1);
            // Selects the pack's head before the snap coroutine starts, so the wheel rotates to
            // the new character.
            PlayerPrefs.SetString("selectedHead", "vincent_head");
            StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter());
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductID_survivorpack, StringComparison.Ordinal))
        {
            // Gives the same unlock and selection as the combo pack, without the no-ads changes or
            // a confirmation window.
            characterWheel.ProcessIAP(kProductID_survivorpack);
            heroPackPrice.text = Localizer.String("gr_469");
            PlayerPrefs.SetInt("heroPackPurchased", 1);
            PlayerPrefs.SetString("selectedHead", "vincent_head");
            StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter());
        } else if (String.Equals(args.purchasedProduct.definition.id, kProductID_beastpack, StringComparison.Ordinal))
        {
            characterWheel.ProcessIAP(kProductID_beastpack);
            beastPackPrice.text = Localizer.String("gr_469");
            PlayerPrefs.SetInt("beastPackPurchased", 1);
            // The beast pack selects a different head, then snaps the wheel the same way.
            PlayerPrefs.SetString("selectedHead", "churchill_head");
            StartCoroutine(CharacterWheel.Instance.SnapToSelectedCharacter());
        } 
        else
        {
            characterWheel.ProcessIAP(args.purchasedProduct.definition.id);
        }

		// Saves only after the reward has been granted and before Complete is returned, so the
		// grant is persisted first.
		GameController.Save();
		SoundManager.PlaySound2D (GameSound.Menu_Coin_ChaChing, 1.0f);
		Dismiss();
        CurrencyUI.Instance().UpdateUI();
        Dictionary<string, object> properties = new Dictionary<string, object> {
                {"IAP_ID", args.purchasedProduct.definition.id}
            };
        AnalyticsManager.CustomEvent ("MadeIAPPurchase", properties);
        // Complete tells Unity IAP that the purchase has been handled, so the store stops
        // redelivering this transaction.
        return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Only logs the store-specific ID and reason. The store canvas stays open and no state
	/// changes.
	/// </summary>
	public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
	{
        Util.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	}
}
