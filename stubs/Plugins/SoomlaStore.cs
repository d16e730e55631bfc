// Stand-in for the Soomla store plug-in (in-app billing). There is no market here: the inventory is kept in memory,
// a purchase with market money is never paid (it is cancelled and nothing is given) unless a test marks it paid
// with SoomlaStore.testMarkPurchasePaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string Name;
		public string Description;
		public string ItemId;

		protected VirtualItem(string pName, string pDescription, string pItemId)
		{
			Name = pName;
			Description = pDescription;
			ItemId = pItemId;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string pName, string pDescription, string pItemId) : base(pName, pDescription, pItemId) {}
	}

	public class PurchaseWithMarket
	{
		public string ProductId;
		public double Price;

		public PurchaseWithMarket(string pProductId, double pPrice)
		{
			ProductId = pProductId;
			Price = pPrice;
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseWithMarket PurchaseType;

		protected PurchasableVirtualItem(string pName, string pDescription, string pItemId, PurchaseWithMarket pPurchaseType) : base(pName, pDescription, pItemId)
		{
			PurchaseType = pPurchaseType;
		}

		// The balance after giving pAmount to pBalance.
		internal virtual int addTo(int pBalance, int pAmount) { return pBalance + pAmount; }

		// Whether one more can be bought with pBalance in the inventory.
		internal virtual bool canBuy(int pBalance) { return true; }
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string pName, string pDescription, string pItemId, PurchaseWithMarket pPurchaseType) : base(pName, pDescription, pItemId, pPurchaseType) {}
	}

	// Used up as it is spent: each purchase adds one.
	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string pName, string pDescription, string pItemId, PurchaseWithMarket pPurchaseType) : base(pName, pDescription, pItemId, pPurchaseType) {}
	}

	// Owned once and for ever: the balance is 0 or 1.
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string pName, string pDescription, string pItemId, PurchaseWithMarket pPurchaseType) : base(pName, pDescription, pItemId, pPurchaseType) {}

		internal override int addTo(int pBalance, int pAmount) { return Math.Min(1, pBalance + pAmount); }
		internal override bool canBuy(int pBalance) { return pBalance < 1; }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public VirtualCurrencyPack(string pName, string pDescription, string pItemId, PurchaseWithMarket pPurchaseType) : base(pName, pDescription, pItemId, pPurchaseType) {}
	}

	public class VirtualCategory
	{
		public string Name;
		public List<string> GoodItemIds;

		public VirtualCategory(string pName, List<string> pGoodItemIds)
		{
			Name = pName;
			GoodItemIds = pGoodItemIds;
		}
	}

	public static class StoreEvents
	{
		public static Action OnSoomlaStoreInitialized = delegate {};
		public static Action<PurchasableVirtualItem> OnItemPurchaseStarted = delegate {};
		public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate {};
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate {};
	}

	// The store's items by id, as the store assets define them.
	public static class StoreInfo
	{
		private static Dictionary<string, VirtualItem> _items = new Dictionary<string, VirtualItem>();

		internal static VirtualItem getItem(string pItemId)
		{
			VirtualItem item;
			return _items.TryGetValue(pItemId, out item) ? item : null;
		}

		internal static void addItem(VirtualItem pItem) { _items[pItem.ItemId] = pItem; }

		// The items are kept in memory only; there is nothing to write.
		public static void Save() {}
	}

	public static class SoomlaStore
	{
		private static bool _initialized;

		public static bool Initialize(IStoreAssets pAssets)
		{
			if (_initialized) return false;
			_initialized = true;

			foreach (VirtualCurrency c in pAssets.GetCurrencies()) StoreInfo.addItem(c);
			foreach (VirtualGood g in pAssets.GetGoods()) StoreInfo.addItem(g);
			foreach (VirtualCurrencyPack p in pAssets.GetCurrencyPacks()) StoreInfo.addItem(p);

			StoreEvents.OnSoomlaStoreInitialized();
			return true;
		}

		// The billing service of a phone; this stand-in has none to start or stop.
		public static void StartIabServiceInBg() {}
		public static void StopIabServiceInBg() {}

		// The market holds no purchases here, so there is nothing to restore or refresh.
		public static void RestoreTransactions() { Debug.Log("[SoomlaStore] restore transactions: no purchases to restore"); }
		public static void RefreshInventory() {}

		// TEST HOOK: the market reports a purchase of pItemId paid; the item is given and OnItemPurchased raised.
		// Answers false for an unknown item or a lifetime item already owned.
		public static bool testMarkPurchasePaid(string pItemId)
		{
			PurchasableVirtualItem item = StoreInfo.getItem(pItemId) as PurchasableVirtualItem;
			if (item == null || !item.canBuy(StoreInventory.GetItemBalance(pItemId))) return false;

			StoreInventory.GiveItem(pItemId, 1);
			StoreEvents.OnItemPurchased(item, string.Empty);
			return true;
		}
	}

	public static class StoreInventory
	{
		private static Dictionary<string, int> _balances = new Dictionary<string, int>();

		public static int GetItemBalance(string pItemId)
		{
			int balance;
			return _balances.TryGetValue(pItemId, out balance) ? balance : 0;
		}

		// Every item of this store is bought with market money, and the market here never takes payment.
		public static void BuyItem(string pItemId)
		{
			PurchasableVirtualItem item = StoreInfo.getItem(pItemId) as PurchasableVirtualItem;
			if (item == null)
			{
				Debug.Log("[SoomlaStore] no item '" + pItemId + "' to buy");
				return;
			}
			if (!item.canBuy(GetItemBalance(pItemId))) return;

			StoreEvents.OnItemPurchaseStarted(item);
			Debug.Log("[SoomlaStore] market purchase of '" + item.PurchaseType.ProductId + "' not paid: cancelled");
		}

		public static void GiveItem(string pItemId, int pAmount)
		{
			_changeBalance(pItemId, pAmount);
		}

		public static void TakeItem(string pItemId, int pAmount)
		{
			_changeBalance(pItemId, -pAmount);
		}

		private static void _changeBalance(string pItemId, int pAmount)
		{
			VirtualItem item = StoreInfo.getItem(pItemId);
			if (item == null)
			{
				Debug.Log("[SoomlaStore] no item '" + pItemId + "' in the inventory");
				return;
			}

			int before = GetItemBalance(pItemId);
			PurchasableVirtualItem purchasable = item as PurchasableVirtualItem;
			int balance = Math.Max(0, purchasable != null ? purchasable.addTo(before, pAmount) : before + pAmount);
			_balances[pItemId] = balance;

			VirtualGood good = item as VirtualGood;
			if (good != null) StoreEvents.OnGoodBalanceChanged(good, balance, balance - before);
		}
	}
}
