/*
 * Supplies the store catalog to the Soomla store by implementing IStoreAssets: no currencies or
 * currency packs, five virtual goods and one category. Each good pairs display text, an in-game
 * item id from ConstantsApp, and a market product id with a price. GetGoods and GetCategories
 * return the static fields below, so adding a good means declaring it and also listing it in
 * GetGoods.
 */
using UnityEngine;
using Soomla;
using Soomla.Store;
using System.Collections.Generic;

public class IAPManager : IStoreAssets
{
	public int GetVersion() { return ConstantsApp.STORE_ID; }

	// we have none
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{  };
	}

	// define the virtual goods in our game
	public VirtualGood[] GetGoods() {
		// Order here sets the order of the goods array handed to the store; all five static goods
		// appear.
		return new VirtualGood[] { WHISKER_GOOD, DARK_LORD_MACE_GOOD, FIVE_BATTALION_ATTACK_PACK, TWELVE_BATTALION_ATTACK_PACK, INFINITE_BATTALION_ATTACK };
	}

	// we have none
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[] { };
	}

	// only using 1 category not mapped
	public VirtualCategory[] GetCategories() {
		// The category lists only the three lifetime items; the two single-use battalion packs are
		// left out of it.
		return new VirtualCategory[] { GENERAL_CATEGORY };
	}

	// Battalion Attack 5 pack
	public const string FIVE_BATTALION_ATTACK_PACK_ID = "manatarms.forgedinbattle.five_battalion_attack_pack";

	// Define our two levels of battalian attacks
	public static VirtualGood FIVE_BATTALION_ATTACK_PACK = new SingleUseVG(
		"5 Battalion Attacks",                         // name
		"Grants User 5 Battalion Attacks",         // description
		ConstantsApp.BATTALION_ATTACKS_5,                      // id
		new PurchaseWithMarket(FIVE_BATTALION_ATTACK_PACK_ID, 0.99));


	// Battalion Attack 12 pack
	public const string TWELVE_BATTALION_ATTACK_PACK_ID = "manatarms.forgedinbattle.twelve_battalion_attack_pack";

	/// <summary>
	/// SingleUseVG goods can be bought again and again and used up, unlike the LifetimeVG goods
	/// below, which are owned once.
	/// </summary>
	public static VirtualGood TWELVE_BATTALION_ATTACK_PACK = new SingleUseVG(
		"12 Battalion Attacks",                         // name
		"Grants User 12 Battalion Attacks",         // description
		ConstantsApp.BATTALION_ATTACKS_12,                      // id
		new PurchaseWithMarket(TWELVE_BATTALION_ATTACK_PACK_ID, 1.99));


	// Battalion Attack Infinite
	public const string INFINITE_BATTALION_ATTACK_ID = "manatarms.forgedinbattle.infinite_battalion_attack";

	/// <summary>
	/// Unlimited battalion attacks are a one-time LifetimeVG purchase rather than a consumable
	/// pack.
	/// </summary>
	public static VirtualGood INFINITE_BATTALION_ATTACK = new LifetimeVG(
		"Infinite Battalian Attacks",                         // name
		"Unlimited Battalion Attacks",         // description
		ConstantsApp.BATTALION_ATTACKS_INFINITE,                      // id
		new PurchaseWithMarket(INFINITE_BATTALION_ATTACK_ID, 3.99));

	//whisker hat
	public const string WHISKER_ITEM_ID = "manatarms.forgedinbattle.whisker";

	/// <summary>
	/// Cosmetic items use LifetimeVG so ownership lasts after one purchase.
	/// </summary>
	public	static VirtualGood WHISKER_GOOD = new LifetimeVG(
				"The Whisker",                         // name
				"Ferociously Feline",         // description
			ConstantsApp.IAP_WHISKER,                      // id
				new PurchaseWithMarket(WHISKER_ITEM_ID, 0.99));

	// Dark Lord's Mace
	public const string DARK_LORD_MACE_ITEM_ID = "manatarms.forgedinbattle.dark_lords_mace";

	public static VirtualGood DARK_LORD_MACE_GOOD = new LifetimeVG(
				"The Dark Lord's Mace",                         // name
				"It Sees All. It Knows All.",         // description
			ConstantsApp.IAP_DARK_LORD,                      // id
				new PurchaseWithMarket(DARK_LORD_MACE_ITEM_ID, 0.99));
	// product categories
	public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
		"General", new List<string>(new string[] { WHISKER_ITEM_ID, DARK_LORD_MACE_ITEM_ID, INFINITE_BATTALION_ATTACK_ID }
	));
}
