// Stand-in for the maker's wallet, PriveLio.Wallet, and InventoryItem: item counts kept in
// PlayerPrefs ("wallet_<item>"), changed with Gain, written with Save.
using System;
using UnityEngine;

public class InventoryItem
{
  public readonly string id;
  public InventoryItem(string id) { this.id = id; }
}

namespace PriveLio
{
  public static class Wallet
  {
    public static Action<InventoryItem, int> itemChangedCallback;

    public static int GetItemCount(string itemId) { return PlayerPrefs.GetInt("wallet_" + itemId, 0); }

    public static void Gain(string itemId, int amount)
    {
      int count = GetItemCount(itemId) + amount;
      PlayerPrefs.SetInt("wallet_" + itemId, count);
      if (itemChangedCallback != null) itemChangedCallback(new InventoryItem(itemId), count);
    }

    public static void Save() { PlayerPrefs.Save(); }

    /// <summary>Moves the old single balance ("wallet_balance") into the item's count.</summary>
    public static void MigrationFromBalanceToInventory(string itemId)
    {
      int balance = PlayerPrefs.GetInt("wallet_balance", 0);
      if (balance == 0) return;
      PlayerPrefs.DeleteKey("wallet_balance");
      Gain(itemId, balance);
      Save();
    }
  }
}
