/*
 * Drives Purchaser against the test store: price labels on each platform, what each paid pack
 * grants, refused purchases, and restore. The constructor clears the static store controller
 * through reflection, selects the store platform and gives the store prices for packs 1 and 3,
 * which are also the only donate items on the menu. The Purchaser added last connects during the
 * first frame, so tests run Frames before they expect prices or purchases to work.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaserTests : Scene
{
	Purchaser purchaser;

	public PurchaserTests ()
	{
		// The store connection outlives scenes; each test starts without one.
		typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		BridgePHP.sn = SN_PLATFORM.STORES;
		// One label already carries a currency sign; the ruble label is expected to be rebuilt
		// from the number and the ISO code as "149 RUB".
		UnityPurchasing.prices[Purchaser.donate_pack_1] = new ProductMetadata { localizedPriceString = "$0.99", localizedPrice = 0.99m, isoCurrencyCode = "USD" };
		UnityPurchasing.prices[Purchaser.donate_pack_3] = new ProductMetadata { localizedPriceString = "149,00 p.", localizedPrice = 149, isoCurrencyCode = "RUB" };
		menu.donate_items = new[] { Donate(Purchaser.donate_pack_1), Donate(Purchaser.donate_pack_3) };
		purchaser = Add<Purchaser>();
	}

	static DonateItem Donate (string id)
	{
		DonateItem item = Add<DonateItem>();
		item.id = id;
		item.price = Add<TextMesh>();
		return item;
	}

	/// <summary>
	/// Current coin balance read through the secure prefs.
	/// </summary>
	static int Coins { get { return Main.GET_SecurePlayersPrefs("coins"); } }

	[Fact]
	public void StoreStartShowsPrices_KnownSignAsIs_ElseWithIsoCode ()
	{
		Frames(1, 0.1f);
		Assert.Equal("$0.99", menu.donate_items[0].price.text);
		Assert.Equal("149 RUB", menu.donate_items[1].price.text);
	}

	[Fact]
	public void UndergroundShowsZeroPrices_SteamDisablesPurchaser ()
	{
		// With the platform switched before the first frame, the labels show zero prices.
		BridgePHP.sn = SN_PLATFORM.UNDERGROUND;
		Frames(1, 0.1f);
		Assert.Equal("0.00", menu.donate_items[0].price.text);

		// A second Purchaser added under Steam disables itself on its first frame.
		BridgePHP.sn = SN_PLATFORM.PC_STEAM;
		Purchaser steam = Add<Purchaser>();
		Frames(1, 0.1f);
		Assert.False(steam.enabled);
	}

	[Fact]
	public void UnpaidPurchaseGrantsNothing_PaidPacksGrantCoinsFlagsAndItems ()
	{
		// An engine with max level 5 and one decal give pack 6 something to max out and unlock,
		// and the starter-pack flags let the test see them cleared.
		ShopItem engine = Add<ShopItem>();
		engine.id = "engine";
		engine.max_lvl = 5;
		ShopItem decal = Add<ShopItem>();
		decal.id = "decal";
		decal.is_decal = true;
		menu.shop_items = new[] { engine, decal };
		menu.decals_items = new[] { decal };
		menu.w_garage = Add<WindowGUI>();
		menu.w_starter_pack = Add<WindowGUI>();
		menu.w_starter_pack.Show(false);
		Menu.is_starter_pack = Menu.is_starter_pack_show_popup = true;
		Frames(1, 0.1f);
		int coins = Coins;

		// Without payment the purchase fails, no coins change, and is_can_buy is back to true.
		purchaser.BuyProductID(Purchaser.donate_pack_1);
		Assert.Contains("OnPurchaseFailed", Log);
		Assert.Equal(coins, Coins);
		Assert.True(Purchaser.is_can_buy);

		// PayForTest completes a paid purchase: pack 1 adds 1000 coins and saves the results.
		Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.PayForTest(Purchaser.donate_pack_1));
		Assert.Equal(coins + 1000, Coins);
		Assert.Contains("StartUser SAVE_RESULTS", Log);

		// Pack 3 sets its d3 flag and hides its own donate item, leaving pack 1 on offer.
		UnityPurchasing.PayForTest(Purchaser.donate_pack_3);
		Assert.Equal(1, Main.GET_SecurePlayersPrefs("d3"));
		Assert.True(menu.donate_items[0].gameObject.activeSelf);
		Assert.False(menu.donate_items[1].gameObject.activeSelf);

		// Pack 6 leaves the balance 6000 above the start, maxes the first engine slot, unlocks the
		// first decal, ends the starter pack and returns to the garage window. The three paid
		// purchases played three Buy sounds.
		UnityPurchasing.PayForTest(Purchaser.donate_pack_6);
		Assert.Equal(coins + 6000, Coins);
		Assert.Equal(5, Main.GET_SecurePlayersPrefs("engine_0"));
		Assert.Equal(0, Main.GET_SecurePlayersPrefs("engine_1"));
		Assert.Equal(1, Main.GET_SecurePlayersPrefs("decal_1"));
		Assert.Equal(0, Main.GET_SecurePlayersPrefs("decal_2"));
		Assert.Equal(1, Main.GET_SecurePlayersPrefs("d6"));
		Assert.False(Menu.is_starter_pack || Menu.is_starter_pack_show_popup);
		Assert.Same(menu.w_garage, WindowGUI.current);
		Assert.Equal(3, sound.played.FindAll(c => c == SoundScript.Buy).Count);
	}

	[Fact]
	public void HalloweenPackGoesBackFromItsWindow_UnknownProductStaysPending ()
	{
		menu.w_garage = Add<WindowGUI>();
		menu.w_halloween_pack = Add<WindowGUI>();
		menu.w_garage.Show(false);
		menu.w_halloween_pack.Show(true);
		Frames(1, 0.1f);
		// Pack 8, bought from the Halloween window, sets d8 and goes back to the garage.
		UnityPurchasing.PayForTest(Purchaser.donate_pack_8);
		Assert.Equal(1, Main.GET_SecurePlayersPrefs("d8"));
		Assert.Same(menu.w_garage, WindowGUI.current);

		// A product id the purchaser does not handle is left Pending.
		Assert.Equal(PurchaseProcessingResult.Pending, UnityPurchasing.PayForTest("donate_pack_9"));
	}

	[Fact]
	public void BuyingBeforeTheStoreAnswersOrAPackNotOffered_BuysNothing ()
	{
		// Before the first frame the store is not initialised; after it, pack 2 has no store
		// price, so it is not found and no purchase failure is raised.
		purchaser.BuyProductID(Purchaser.donate_pack_1);
		Assert.Contains("Not initialized", Log);

		Frames(1, 0.1f);
		purchaser.BuyProductID(Purchaser.donate_pack_2);
		Assert.Contains("either is not found", Log);
		Assert.DoesNotContain("OnPurchaseFailed", Log);
		Assert.True(Purchaser.is_can_buy);
	}

	[Fact]
	public void RestoreOnAppleShowsTheAnswer_ElsewhereNotSupported ()
	{
		menu.w_restore_fail = Add<WindowGUI>();
		menu.w_restore_ok = Add<WindowGUI>();
		Frames(1, 0.1f);
		// On Android restore is refused outright; on iPhone the answer received here opens the
		// failure window.
		Application.platform = RuntimePlatform.Android;
		purchaser.RestorePurchases();
		Assert.Contains("Not supported on this platform", Log);
		Assert.NotSame(menu.w_restore_fail, WindowGUI.current);

		Application.platform = RuntimePlatform.IPhonePlayer;
		purchaser.RestorePurchases();
		Assert.Same(menu.w_restore_fail, WindowGUI.current);
		// Application.platform is static, so it is set back for later tests.
		Application.platform = RuntimePlatform.LinuxPlayer;
	}
}
