/*
 * Holds one account's saved state: characters, inventory bags, a paged shared storage, treasures,
 * stored pets, three currency balances and keyed activity points. The first PartySize entries of
 * Characters form the party and the rest are reserves. AddItem offers a stackable item to each
 * bag's MergeStackable until its Count is no longer positive, then tries each bag's empty slots.
 * The storage accessors bounds-check page and slot before reaching a page.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Character.Data;

[Serializable]
public class PlayerData
{
    public string AccountId = "";
    // 账号昵称（= 角色名）
    public string PlayerName = "";
    public const int PartySize = 5;
    public const int MaxBagCount = 10;
    public const int BagSlotCount = 20;
    public const int StoragePageCount = 25;
    public const int StoragePageSize = 100;

    public List<CharacterData> Characters = new List<CharacterData>();
    public List<InventoryBag> Bags = new List<InventoryBag>();
    // 账号共享仓库，25个独立页
    public List<InventoryBag> SharedStorage = InitDefaultSharedStorage();
    public List<TreasureEntry> Treasures = new List<TreasureEntry>();
    public List<PetData> PetStorage = new List<PetData>();
    public long Silver = 0;
    public long XianYu = 0;
    public long YuanBao = 0;
    public Dictionary<string, long> ActivityPoints = new Dictionary<string, long>();

    /// <summary>
    /// Unlike the other constructor, this one adds no bag, so Bags stays empty until InitDefaultBag
    /// is called.
    /// </summary>
    public PlayerData() { }

    public PlayerData(string accountId, string playerName)
    {
        AccountId = accountId;
        PlayerName = playerName;
        InitDefaultBag();
    }

    public List<CharacterData> GetParty()
    {
        var list = new List<CharacterData>();
        // With 7 characters, indices 0 to 4 form the party, and GetReserves returns indices 5 and
        // 6.
        for (int i = 0; i < Math.Min(PartySize, Characters.Count); i++) list.Add(Characters[i]);
        return list;
    }

    public List<CharacterData> GetReserves()
    {
        var list = new List<CharacterData>();
        for (int i = PartySize; i < Characters.Count; i++) list.Add(Characters[i]);
        return list;
    }

    public CharacterData GetCharacter(int id)
    {
        // Returns the first character with a matching Id, or null when none matches.
        foreach (var ch in Characters) if (ch.Id == id) return ch;
        return null;
    }

    public void InitDefaultBag()
    {
        // A bag is added only when the list is empty, so repeated calls add nothing.
        if (Bags.Count == 0)
            Bags.Add(new InventoryBag());
    }

    public bool AddItem(ItemEntry item)
    {
        if (item.Stackable)
        {
            foreach (var b in Bags)
            {
                // Checking Count before each bag stops merging once the quantity is used up. An
                // item with Count 0 returns true without touching any bag.
                if (item.Count <= 0) return true;
                b.MergeStackable(item);
            }
        }
        if (item.Count <= 0) return true;
        foreach (var b in Bags)
        {
            // The remaining item goes to the first bag that accepts it. The method returns false
            // when none does, including when Bags is empty.
            if (b.TryAddToEmptySlot(item)) return true;
        }
        return false;
    }

    /// <summary>25页×100格共享仓库的默认空页集合</summary>
    private static List<InventoryBag> InitDefaultSharedStorage()
    {
        var list = new List<InventoryBag>(StoragePageCount);
        for (int p = 0; p < StoragePageCount; p++)
            list.Add(new InventoryBag(StoragePageSize));
        return list;
    }

    /// <summary>读一格共享仓库物品。页/格越界返回 null</summary>
    public ItemEntry GetStorageSlot(int page, int slot)
    {
        if (page < 0 || page >= SharedStorage.Count) return null;
        var bag = SharedStorage[page];
        // The slot range comes from each page's own Capacity, not from StoragePageSize.
        if (slot < 0 || slot >= bag.Capacity) return null;
        return bag.GetSlot(slot);
    }

    /// <summary>写一格共享仓库物品。页/格越界时静默忽略</summary>
    public void SetStorageSlot(int page, int slot, ItemEntry entry)
    {
        if (page < 0 || page >= SharedStorage.Count) return;
        var bag = SharedStorage[page];
        if (slot < 0 || slot >= bag.Capacity) return;
        bag.SetSlot(slot, entry);
    }

    /// <summary>
    /// This is a fixed value equal to StoragePageCount × StoragePageSize and is not computed from
    /// SharedStorage.
    /// </summary>
    public int StorageCapacity => 2500;
}
