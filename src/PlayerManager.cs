/*
 * Coin and gem balances held in the Soomla StoreInventory, reached through currency ids that the
 * SELDELOR StoreManager resolves by name. When that manager has no instance, mInitialized stays
 * false and every add and minus call returns without acting. On first access the instance also
 * grants a starting balance once, guarded by a flag in SecuredPlayerPrefs.
 */
using UnityEngine;

public class PlayerManager
{
    private static PlayerManager sInstance;

    /// <summary>
    /// Starting grant: no coins and 5 gems.
    /// </summary>
    int mInitialBalanceCoin = 0;
    int mInitialBalanceGem = 5;

    string mCoinId = null;
    string mGemId = null;
    bool mInitialized = false;

    private PlayerManager()
    {
        initialize();
    }

    public static PlayerManager instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new PlayerManager();
                // Runs only on the call that creates the instance, after the constructor has
                // resolved the ids.
                sInstance.initialBalance();
            }
            return sInstance;
        }
    }

    public int coin { get { return Soomla.Store.StoreInventory.GetItemBalance(mCoinId); } }
    public int gem { get { return Soomla.Store.StoreInventory.GetItemBalance(mGemId); } }

    private void initialize()
    {
        if (SELDELOR.Store.StoreManager.instance == null) // Called when In-Game Editor
            return;

        mCoinId = SELDELOR.Store.StoreManager.instance.getCurrencyIdByName("coin");
        mGemId = SELDELOR.Store.StoreManager.instance.getCurrencyIdByName("gem");
        mInitialized = true;
    }

    // Because we are currently unable to set the amount of an item's balance, we retrieve and set initial balance based on currency addon configuration
    private void initialBalance()
    {
        // Once the flag is stored, later launches skip the grant.
        if ( SecuredPlayerPrefs.hasKey("InitialBalance") )
        {
            return;
        }

        // Zero amounts are skipped, so with these defaults only addGem(5) runs.
        if (mInitialBalanceCoin != 0)
        {
            addCoin(mInitialBalanceCoin);
        }
        if (mInitialBalanceGem != 0)
        {
            addGem(mInitialBalanceGem);
        }

        SecuredPlayerPrefs.setBool("InitialBalance", true);
        SecuredPlayerPrefs.save();
    }

    public void addCoin(int amount)
    {
        if ( !mInitialized)
            return;

        Soomla.Store.StoreInventory.GiveItem(mCoinId, amount);
    }

    /// <summary>
    /// Takes coins only when the balance covers the amount. With 30 coins, minusCoin(50) logs and
    /// leaves 30, while minusCoin(30) leaves 0. Nothing tells the caller which of these happened.
    /// </summary>
    public void minusCoin(int amount)
    {
        if (!mInitialized)
            return;

        if( coin >= amount )
        {
            Soomla.Store.StoreInventory.TakeItem(mCoinId, amount);
        }
        else
        {
            Debug.Log("Coin not enough!");
        }
    }

    public void addGem(int amount)
    {
        if (!mInitialized)
            return;

        Soomla.Store.StoreInventory.GiveItem(mGemId, amount);
    }

    public void minusGem(int amount)
    {
        if (!mInitialized)
            return;

        if (gem >= amount)
        {
            Soomla.Store.StoreInventory.TakeItem(mGemId, amount);
        }
        else
        {
            Debug.Log("Gem not enough!");
        }
    }

    /// <summary>
    /// Does not check mInitialized; any exception from BuyItem is logged and swallowed.
    /// </summary>
    public void buyItem(string itemId)
    {
        try
        {
            Soomla.Store.StoreInventory.BuyItem(itemId);
        }catch( System.Exception ex ) 
        {
            // For Unrecognized item...
            Debug.LogError( ex.Message );
        }
    }
        
 }
