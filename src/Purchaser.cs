/*
 * Sets up Unity IAP with a set of consumable and non-consumable products and grants rewards when
 * purchases are processed. Start skips setup on some platform builds; otherwise it registers the
 * singleton and calls InitializePurchasing while no store controller exists yet. OnInitialized
 * stores the controller and fills the menu's price labels. BuyProductID starts a purchase and
 * clears is_can_buy until ProcessPurchase or OnPurchaseFailed sets it back, which blocks
 * overlapping purchase requests through this path. ProcessPurchase matches the product id, grants
 * coins, items or saved flags, reports analytics and may trigger a results save.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    //
    public const string donate_pack_1 = "donate_pack_1";
    public const string donate_pack_2 = "donate_pack_2";
    public const string donate_pack_3 = "donate_pack_3";
    public const string donate_pack_4 = "donate_pack_4";
    public const string donate_pack_5 = "donate_pack_5";
    public const string donate_pack_6 = "donate_pack_6";
    public const string donate_pack_7 = "donate_pack_7";
    public const string donate_pack_8 = "donate_pack_8";

    /// <summary>
    /// Store-specific ids mapped to the general ids in InitializePurchasing, shared by the Apple,
    /// Google Play and Windows entries.
    /// </summary>
    private const string store_donate_pack_1 = "com.talrinix.game.zombiederby2_donate_pack_1";
    private const string store_donate_pack_2 = "com.talrinix.game.zombiederby2_donate_pack_2";
    private const string store_donate_pack_3 = "com.talrinix.game.zombiederby2_donate_pack_3";
    private const string store_donate_pack_4 = "com.talrinix.game.zombiederby2_donate_pack_4";
    private const string store_donate_pack_5 = "com.talrinix.game.zombiederby2_donate_pack_5";
    private const string store_donate_pack_6 = "com.talrinix.game.zombiederby2_donate_pack_6";
    private const string store_donate_pack_7 = "com.talrinix.game.zombiederby2_donate_pack_7";
    private const string store_donate_pack_8 = "com.talrinix.game.zombiederby2_donate_pack_8";

    /// <summary>
    /// Separate ids used for the Amazon store entry.
    /// </summary>
    private const string store_amazon_donate_pack_1 = "com.talrinix.game.amazon.zombiederby2_donate_pack_1";
    private const string store_amazon_donate_pack_2 = "com.talrinix.game.amazon.zombiederby2_donate_pack_2";
    private const string store_amazon_donate_pack_3 = "com.talrinix.game.amazon.zombiederby2_donate_pack_3";
    private const string store_amazon_donate_pack_4 = "com.talrinix.game.amazon.zombiederby2_donate_pack_4";
    private const string store_amazon_donate_pack_5 = "com.talrinix.game.amazon.zombiederby2_donate_pack_5";
    private const string store_amazon_donate_pack_6 = "com.talrinix.game.amazon.zombiederby2_donate_pack_6";
    //
    public static Purchaser I;
    public string google_play_signature_key = string.Empty;
    /// <summary>
    /// Static, so a later instance sees an existing controller and Start skips setup.
    /// </summary>
    static private IStoreController m_StoreController; // The Unity Purchasing system.  
    static private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    /// <summary>
    /// Cleared while a purchase is in flight; reset on failure, on an exception, on an unavailable
    /// product, or after a recognized purchase is processed.
    /// </summary>
    public static bool is_can_buy = true;
    /// <summary>
    /// Set only by BuyProductID, so purchases delivered without it, such as restored ones, don't
    /// trigger the save in ProcessPurchase.
    /// </summary>
    private bool is_can_save = false;
    void Start ()
    {
        // On these platforms the component is disabled and no store setup happens.
        if (BridgePHP.sn == SN_PLATFORM.PREMIUM || BridgePHP.sn == SN_PLATFORM.PREMIUM_NO_WWW || BridgePHP.sn == SN_PLATFORM.WEBGL_VK || BridgePHP.sn == SN_PLATFORM.WEBGL_KONG
            || BridgePHP.sn == SN_PLATFORM.IFREE || BridgePHP.sn == SN_PLATFORM.WEBGL_PORTALS  || BridgePHP.sn == SN_PLATFORM.PC_STEAM)
        {
            this.enabled = false;
        }
        else if (m_StoreController == null)
        {
            I = this;
            InitializePurchasing();
        }
    }
    //
    public void InitializePurchasing()
    {
        Main.DebugLog("InitializePurchasing is starting...");
        // Releases the purchase lock even when initialization is already done.
        is_can_buy = true;
        if (IsInitialized())
        {
            return;
        }
        // Create a builder, first passing in a suite of Unity provided stores.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        // If using Unity.Purchasing, ensure you enable In-App Purchasing for each target platform
        // in your game's Unity Services settings.
        builder.AddProduct(donate_pack_1, ProductType.Consumable, new IDs
        {
            { store_donate_pack_1, AppleAppStore.Name },
            { store_donate_pack_1, GooglePlay.Name },
            { store_amazon_donate_pack_1, AmazonApps.Name },
            {"000000597633", TizenStore.Name },
            { store_donate_pack_1, WinRT.Name }
        });

        // Registered as non-consumable, so stores treat it as a one-time, restorable purchase.
        builder.AddProduct(donate_pack_3, ProductType.NonConsumable, new IDs
        {
            { store_donate_pack_3, AppleAppStore.Name },
            { store_donate_pack_3, GooglePlay.Name },
            { store_amazon_donate_pack_3, AmazonApps.Name },
            { "000000597635", TizenStore.Name },
            { store_donate_pack_3, WinRT.Name }
        });
        //
        builder.AddProduct(donate_pack_4, ProductType.NonConsumable, new IDs
        {
            { store_donate_pack_4, AppleAppStore.Name },
            { store_donate_pack_4, GooglePlay.Name },
            { store_amazon_donate_pack_4, AmazonApps.Name },
            {"000000597636", TizenStore.Name},
                { store_donate_pack_4, WinRT.Name }
        });
        //
        builder.AddProduct(donate_pack_5, ProductType.Consumable, new IDs
        {
            { store_donate_pack_5, AppleAppStore.Name },
            { store_donate_pack_5, GooglePlay.Name },
            { store_amazon_donate_pack_5, AmazonApps.Name },
            {"000000597634", TizenStore.Name },
            { store_donate_pack_5, WinRT.Name }
        });
        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
        Main.DebugLog("InitializePurchasing is finish...");
    }
    //
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    //
    public void BuyProductID(string productId)
    {
        Main.DebugLog("BuyProductID: " + productId + ", is_can_buy: " + is_can_buy);
        if (!is_can_buy)
            return;
        // Marks that the ProcessPurchase call for this purchase should save results.
        is_can_save = true;
        try
        {
            if (IsInitialized())
            {   
                // The lock is set before the lookup and released here only on failure; otherwise
                // the store callbacks release it.
                is_can_buy = false;
                Product product = m_StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    //
                    m_StoreController.InitiatePurchase(product);
                    //
                }
                else
                {
                    Main.DebugLogError("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    is_can_buy = true;
                }
            }
            else
            {
                // The lock was never cleared on this path, so the user can simply try again.
                Main.DebugLogError("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Main.DebugLogError("BuyProductID: FAIL. Exception during purchase. " + e);
            is_can_buy = true;
        }
    }
    //
    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Main.DebugLogError("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.tvOS)
        {
            // ... begin restoring purchases
            Main.DebugLog("RestorePurchases started ...");
            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Main.DebugLog("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                // Passes the restore result to the menu for display.
                Menu.I.ShowRestorePurchasesWindow(result);
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Main.DebugLog("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Main.DebugLog("OnInitialized: PASS");
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
        //
        if (Menu.I != null)
        {
            // Fills the price label of each menu donate item that has both a matching product and
            // a label.
            foreach (DonateItem i in Menu.I.donate_items)
            {
                Product product = m_StoreController.products.WithID(i.id);
                if (product != null && i.price != null)
                {
                    // On this platform every label shows zero.
                    if (BridgePHP.sn == SN_PLATFORM.UNDERGROUND)
                        i.price.text = "0.00";
                    else
                    {
                        // If the localized string contains one of these symbols, it is shown as
                        // is. Otherwise the numeric price and ISO code are joined, e.g. 149 and
                        // "RUB" give "149 RUB".
                        string[] monies = new string[] { "$", "€", "£", "¥" };
                        bool is_known_money = false;
                        foreach (string s in monies)
                        {
                            if (product.metadata.localizedPriceString.Contains(s))
                            {
                                is_known_money = true;
                                break;
                            }
                        }
                        if (is_known_money)
                        {
                            i.price.text = product.metadata.localizedPriceString;
                        }
                        else
                            i.price.text = product.metadata.localizedPrice + " " + product.metadata.isoCurrencyCode;
                    }
                    //       
                    Main.DebugLog(product.metadata.localizedTitle + ", " + product.metadata.localizedPriceString + ", price_int" + product.metadata.localizedPrice + ", iso: " + product.metadata.isoCurrencyCode + ", product.transactionID: " + product.transactionID);
                }
            }
        }
    }
    //
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Main.DebugLogError("OnInitializeFailed InitializationFailureReason:" + error);
    }
    //	
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The general product id is matched with Contains, in the order the branches appear.
        string product_id = args.purchasedProduct.definition.id;
        Main.DebugLog("ProcessPurchase is starting... ID: " + product_id + ", iso: " + args.purchasedProduct.metadata.isoCurrencyCode + ", title: " + args.purchasedProduct.metadata.localizedTitle + ", price: " + args.purchasedProduct.metadata.localizedPrice);
        Main.DebugLog("Receipt: " + args.purchasedProduct.receipt);
        // Signature and receipt stay empty and are passed to analytics that way.
        string signature = string.Empty;
        string receipt = string.Empty;
        //
        if (product_id.Contains(donate_pack_1))
        {
            //coins
            //
            Menu.I.AddCoins(1000, "Purchase", Purchaser.donate_pack_1);            
            Main.AnalyticsBusinessEvent(args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.metadata.localizedPrice, Purchaser.donate_pack_1, signature, receipt);
            //
            Main.DebugLog("ProcessPurchase: SUCCESS. Product: '" + product_id + "'");
        }
        else if (product_id.Contains(donate_pack_5))
        {
            //coins
            //
            Menu.I.AddCoins(5000, "Purchase", Purchaser.donate_pack_5);
            Main.AnalyticsBusinessEvent(args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.metadata.localizedPrice, Purchaser.donate_pack_5, signature, receipt);
            //
            Main.DebugLog("ProcessPurchase: SUCCESS. Product: '" + product_id + "'");
        }
        else if (product_id.Contains(donate_pack_2))
        {
            //Remove ads
            //
            Main.AnalyticsBusinessEvent(args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.metadata.localizedPrice, Purchaser.donate_pack_2, signature, receipt);
            //
            Main.SET_SecurePlayersPrefs("d2", 1);//Done buy ... //
            Main.DebugLog("ProcessPurchase: SUCCESS. Product: Remove Ads");
            // Refreshes the donate items after the ownership flag is stored.
            Menu.I.CheckDonateItems();
        }
        else if (product_id.Contains(donate_pack_3))
        {
            //Doubler coins + remove ads
            //
            Main.AnalyticsBusinessEvent(args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.metadata.localizedPrice, Purchaser.donate_pack_3, signature, receipt);
            //           
            Main.SET_SecurePlayersPrefs("d3", 1);//Done buy ... //
            Main.DebugLog("ProcessPurchase: SUCCESS. Product: Coins Doubler + Remove Ads");
            Menu.I.CheckDonateItems();
        }
        else if (product_id.Contains(donate_pack_4))
        {
            //remove fuel + coins doubler + remove ads
            //
            Main.AnalyticsBusinessEvent(args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.metadata.localizedPrice, Purchaser.donate_pack_4, signature, receipt);
            //           
            Main.SET_SecurePlayersPrefs("d4", 1);//Done buy ... //
            Main.DebugLog("ProcessPurchase: SUCCESS. Product: Remove Fuel + Coins Doubler + Remove Ads");
            Menu.I.CheckDonateItems();
        }
        else if (product_id.Contains(donate_pack_6))
        {
            //Starter Pack
            //
            Menu.I.AddCoins(5000, "Purchase", Purchaser.donate_pack_6);
            //
            foreach (ShopItem si in Menu.I.shop_items)
            {
                // Raises every non-decal shop item to its maximum level, with 0 as the second
                // argument.
                if (!si.is_decal)
                    si.Buy(si.MaxLvl(), 0);
            }
            //
            foreach(ShopItem si in Menu.I.decals_items)
            {
                // Buys each decal at maximum level for car indices 0 through cars.Length-2.
                for (int i=0;i<Main.I.cars.Length-1;i++)
                    si.Buy(si.MaxLvl(), i);
            }
            //
            Main.AnalyticsBusinessEvent(args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.metadata.localizedPrice, Purchaser.donate_pack_6, signature, receipt);
            //
            Main.SET_SecurePlayersPrefs("d6", 1);//Done buy ... //
            // Turns off the starter pack offer and its popup.
            Menu.is_starter_pack=Menu.is_starter_pack_show_popup = false;
            //
            if (WindowGUI.current==Menu.I.w_starter_pack)
                Menu.I.w_garage.Show(false);
            //
            Main.DebugLog("ProcessPurchase: SUCCESS. Product: '" + product_id + "'");
        }
        else if (product_id.Contains(donate_pack_7))
        {
            //Special Pack ====Super Speed
            //
            Menu.I.AddCoins(15000, "Purchase", Purchaser.donate_pack_7);
            //
            foreach (ShopItem si in Menu.I.shop_items)
            {
                // Raises every non-decal shop item to its maximum level, with 2 as the second
                // argument.
                if (!si.is_decal)
                    si.Buy(si.MaxLvl(), 2);
            }
            //
            Main.AnalyticsBusinessEvent(args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.metadata.localizedPrice, Purchaser.donate_pack_7, signature, receipt);
            //
            Main.SET_SecurePlayersPrefs("d7", 1);//Done buy ... //
            Menu.is_special_pack_2 = Menu.is_special_pack_2_show_popup = false;
            //
            if (WindowGUI.current == Menu.I.w_special_pack_2)
                Menu.I.w_garage.Show(false);
            //
            Main.DebugLog("ProcessPurchase: SUCCESS. Product: '" + product_id + "'");
            Menu.I.CheckDonateItems();
        }
        else if (product_id.Contains(donate_pack_8))
        {
            //halloween pack
            //1000 coins
            //
            Menu.I.AddCoins(1000, "Purchase", Purchaser.donate_pack_8);            
            Main.AnalyticsBusinessEvent(args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.metadata.localizedPrice, Purchaser.donate_pack_8, signature, receipt);
            //
            Main.SET_SecurePlayersPrefs("d8", 1);//Done buy ... //
            Main.DebugLog("ProcessPurchase: SUCCESS. Product: '" + product_id + "'");
            Menu.I.CheckDonateItems();

            // If the pack's window is open, the menu goes back from it.
            if (WindowGUI.current == Menu.I.w_halloween_pack)
                Menu.I.GoToBackWindow();
        } 
        else
        {
            Main.DebugLogError("ProcessPurchase: FAIL. Unrecognized product: '" + product_id + "'");
            // Unknown ids return Pending, so the store keeps the transaction and delivers it again
            // later; the purchase lock is not released on this path.
            return PurchaseProcessingResult.Pending;
        }
        // Reached only for recognized products.
        SoundScript.PlaySound(SoundScript.Buy);
        //
        if (is_can_save)
        {
            // Saves only when the purchase was started through BuyProductID; the flag is then
            // cleared so the next delivery doesn't save again.
            BridgePHP.I.StartUser(WWW_MODE.SAVE_RESULTS);
            is_can_save = false;
        }
        //
        is_can_buy = true;
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }
    //
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific id and releases the purchase lock.
        Main.DebugLogError("OnPurchaseFailed: FAIL. Product: '" + product.definition.storeSpecificId + "', PurchaseFailureReason: " + failureReason);
        is_can_buy = true;
    }
    //
    private void OnTransactionsRestored(bool success)
    {
        // Only logs.
        Main.DebugLog("Transactions restored.");
    }
}
