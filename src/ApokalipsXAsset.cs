/*
 * Collects Soomla store definitions in four lists that callers fill through the add methods. The
 * getters required by IStoreAssets hand back array snapshots of those lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

public class ApokalipsXAsset: IStoreAssets {
	/// <summary>
	/// Nothing in this class assigns this field after it is initialized, so GetVersion returns 0.
	/// </summary>
	private int mVersion = 0;
	
	private List<VirtualCurrency> mVirtualCurrencies = new List<VirtualCurrency>();
	private List<VirtualGood> mVirtualGoods = new List<VirtualGood>();
	private List<VirtualCurrencyPack> mVirtualCurrencyPacks = new List<VirtualCurrencyPack>();
	private List<VirtualCategory> mVirtualCategories = new List<VirtualCategory>();
	
	public int GetVersion() {
		return mVersion;
	}
	
	public VirtualCurrency[] GetCurrencies() {
		// ToArray builds a new array on each call, so editing the returned array leaves the list
		// unchanged.
		return mVirtualCurrencies.ToArray();
	}
	
	public VirtualGood[] GetGoods() {
		return mVirtualGoods.ToArray();
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return mVirtualCurrencyPacks.ToArray();
	}
	
	public VirtualCategory[] GetCategories() {
		return mVirtualCategories.ToArray();
	}
	
	public void addVirtualCurrency(VirtualCurrency item) {
		mVirtualCurrencies.Add(item);
	}
	
	public void addVirtualGood(VirtualGood item) {
		mVirtualGoods.Add(item);
	}
	
	public void addVirtualCurrencyPack(VirtualCurrencyPack item) {
		mVirtualCurrencyPacks.Add(item);
	}
	
	public void addVirtualCategory(VirtualCategory item) {
		mVirtualCategories.Add(item);
	}
}
