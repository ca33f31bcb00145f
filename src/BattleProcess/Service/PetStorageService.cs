/*
 * Keeps an in-memory record of each character's carried pets, each character's single active pet,
 * and a paged pet storage, all keyed by long ids. Store and Withdraw move pets between a
 * character's carry list and a storage page. SwitchActive picks the active pet from the carry
 * list, and AddPetToCarry adds new pets straight to carry. Pages are numbered from 1, and every
 * number from 1 to OwnedPageCount has a list in _storagePages; BuyExtraPage grows that range by
 * one. Rule failures throw before any state changes, so a rejected call leaves everything as it
 * was.
 */
using Lordemex.SharedLogic.BattleProcess.Diagnostics;

namespace Lordemex.SharedLogic.BattleProcess.Service;

/// <summary>
/// 召唤兽仓库系统服务
///
/// 数据结构:
/// - CarryLimitPerCharacter: 角色携带上限 = 10
/// - StoragePageCapacity: 每页容量 = 20
/// - 初始页数 3 · 最大页数 50
/// - 扩页银两: 1000万
/// - 参战常量: 1
/// </summary>
public class PetStorageService
{
    /// <summary>角色携带上限</summary>
    public const int CarryLimitPerCharacter = 10;

    /// <summary>页容量</summary>
    public const int StoragePageCapacity = 20;

    /// <summary>最大页数 · 3 + 47 扩页额度</summary>
    public const int MaxStoragePages = 50;

    /// <summary>初始页数 · 服务器感知仓库页数</summary>
    public const int InitialStoragePages = 3;

    /// <summary>扩页银两 · SB124</summary>
    public const long ExtraPageCostSilver = 10_000_000L;

    /// <summary>每角色同时参战上限</summary>
    public const int ActivePerCharacter = 1;

    /// <summary>当前账号拥有页数 · 动态扩页</summary>
    public int OwnedPageCount { get; private set; }

    // 仓库 page → petId 列表映射 · 初始 N 页空 · 扩页动态追加
    private readonly Dictionary<int, List<long>> _storagePages = new();

    // 角色 → 携带召唤兽 petId 列表 · ≤ 10
    private readonly Dictionary<long, List<long>> _characterCarry = new();

    // 角色 → 参战召唤兽 petId 映射 · 0/1
    private readonly Dictionary<long, long?> _characterActive = new();

    /// <summary>构造 · 初始化 InitialStoragePages 空页</summary>
    public PetStorageService()
    {
        // Starts with pages 1 to 3, each an empty list, giving 3 × 20 = 60 storage slots before
        // any purchase.
        OwnedPageCount = InitialStoragePages;
        for (var i = 1; i <= OwnedPageCount; i++)
        {
            _storagePages[i] = new List<long>();
        }
    }

    /// <summary>获取页内 petId 列表 · pageIndex 沿 [1..OwnedPageCount]</summary>
    public IReadOnlyList<long> GetStoragePage(int pageIndex)
    {
        // Pages are 1-based, so with the initial 3 pages both 0 and 4 throw; this range check
        // guarantees the dictionary lookup below finds its key.
        if (pageIndex < 1 || pageIndex > OwnedPageCount)
            throw new ArgumentOutOfRangeException(nameof(pageIndex),
                $"pageIndex={pageIndex} 越界 · 沿 OwnedPageCount=[1..{OwnedPageCount}]");
        // Returns the live internal list typed as read-only, so later Store or Withdraw calls show
        // through it.
        return _storagePages[pageIndex];
    }

    /// <summary>遍历所有页 petId · 按 page ascending 顺次</summary>
    public IEnumerable<long> GetAllStored()
    {
        // Lazy iterator that reads pages only as the caller enumerates, so storing into or
        // withdrawing from a page during enumeration makes List<T> throw.
        for (var i = 1; i <= OwnedPageCount; i++)
        {
            foreach (var id in _storagePages[i]) yield return id;
        }
    }

    /// <summary>当前仓库总数 · 沿 OwnedPageCount × StoragePageCapacity 上限</summary>
    public int GetStoredCount()
    {
        // Sums page sizes on every call; the result never exceeds OwnedPageCount × 20, e.g. 60
        // with three pages.
        var total = 0;
        for (var i = 1; i <= OwnedPageCount; i++) total += _storagePages[i].Count;
        return total;
    }

    /// <summary>获取角色携带召唤兽 · 沿 ≤ CarryLimitPerCharacter</summary>
    public IReadOnlyList<long> GetCarried(long characterId)
    {
        // An unknown character gets a fresh empty list that is not stored in the dictionary; a
        // known one gets the internal list itself.
        return _characterCarry.TryGetValue(characterId, out var list) ? list : new List<long>();
    }

    /// <summary>获取角色参战召唤兽 · null = 无参战</summary>
    public long? GetActive(long characterId)
    {
        // Null both for a character never seen and for one cleared by SwitchActive(characterId,
        // null).
        return _characterActive.TryGetValue(characterId, out var id) ? id : null;
    }

    /// <summary>
    /// 存入仓库 · esper slot 8 存取 · 入 targetPage
    /// </summary>
    public void Store(long characterId, long petId, int pageIndex)
    {
        // Checks run in the order page range, active pet, carry membership, page capacity, and all
        // come before any change.
        if (pageIndex < 1 || pageIndex > OwnedPageCount)
            throw new ArgumentOutOfRangeException(nameof(pageIndex),
                $"pageIndex={pageIndex} 越界 · OwnedPageCount=[1..{OwnedPageCount}]");
        // 不允许参战召唤兽直接存入仓库 · 保参战 pet 活跃
        if (_characterActive.TryGetValue(characterId, out var active) && active == petId)
            throw new InvalidOperationException($"[#B1·Store] 参战召唤兽无法存入仓库 · character={characterId} pet={petId}");
        // 携带召唤兽之一 · 沿 _characterCarry · 上限 10
        if (!_characterCarry.TryGetValue(characterId, out var carry) || !carry.Contains(petId))
            throw new InvalidOperationException($"[#B1·Store] pet={petId} 0 在 character={characterId} 携带列表");
        // 目标页未满 (上限 20)
        if (_storagePages[pageIndex].Count >= StoragePageCapacity)
            throw new InvalidOperationException(
                $"[#B1·Store] 第 {pageIndex} 页满({StoragePageCapacity})· 换页 OR 扩页");

        // Moves the id: it is removed from carry and appended to the end of the page, e.g. carry
        // 5/10 and page 19/20 become 4/10 and 20/20.
        carry.Remove(petId);
        _storagePages[pageIndex].Add(petId);
        BattleDiag.V($"[#B1·Store] 完工 · character={characterId} pet={petId} → page={pageIndex} · 携带={carry.Count}/{CarryLimitPerCharacter} · 页={_storagePages[pageIndex].Count}/{StoragePageCapacity}");
    }

    /// <summary>
    /// 取出仓库 · esper slot 8 存取 · 出 sourcePage
    /// </summary>
    public void Withdraw(long characterId, long petId, int pageIndex)
    {
        // The pet must already be on this exact page, not merely somewhere in storage.
        if (pageIndex < 1 || pageIndex > OwnedPageCount)
            throw new ArgumentOutOfRangeException(nameof(pageIndex),
                $"pageIndex={pageIndex} 越界 · OwnedPageCount=[1..{OwnedPageCount}]");
        // 仓库页包含此召唤兽
        if (!_storagePages[pageIndex].Contains(petId))
            throw new InvalidOperationException($"[#B1·Withdraw] pet={petId} 0 在 page={pageIndex}");
        // 携带召唤兽之一 · 上限 10
        if (!_characterCarry.TryGetValue(characterId, out var carry))
        {
            // A character seen for the first time gets an empty carry list registered here, which
            // cannot trip the limit check that follows.
            carry = new List<long>();
            _characterCarry[characterId] = carry;
        }
        // The limit is checked before the page removal, so a character already carrying 10 pets
        // leaves the stored pet where it is.
        if (carry.Count >= CarryLimitPerCharacter)
            throw new InvalidOperationException(
                $"[#B1·Withdraw] 携带召唤兽数量达到上限({CarryLimitPerCharacter})· character={characterId}");
        _storagePages[pageIndex].Remove(petId);
        carry.Add(petId);
        BattleDiag.V($"[#B1·Withdraw] 完工 · character={characterId} pet={petId} ← page={pageIndex} · 携带={carry.Count}/{CarryLimitPerCharacter}");
    }

    /// <summary>切换参战 · esper slot 31 SetActive</summary>
    public void SwitchActive(long characterId, long? petId)
    {
        // A null petId clears the active slot by storing null rather than removing the key;
        // GetActive reports null either way.
        if (petId is null)
        {
            _characterActive[characterId] = null;
            BattleDiag.V($"[#B1·SwitchActive] character={characterId} 取消参战");
            return;
        }
        // 参战召唤兽沿携带列表之一 · 携带 ≤ 10 · 但 ActivePerCharacter=1 唯一真理
        if (!_characterCarry.TryGetValue(characterId, out var carry) || !carry.Contains(petId.Value))
            throw new InvalidOperationException($"[#B1·SwitchActive] pet={petId} 0 在 character={characterId} 携带列表");
        // Overwrites any previous active pet, so each character has at most one; the previous pet
        // stays in the carry list.
        _characterActive[characterId] = petId;
        BattleDiag.V($"[#B1·SwitchActive] character={characterId} → 参战 pet={petId}");
    }

    /// <summary>购买扩页 · esper slot 40 扩页 · 动态追加 1000万/页 · SB124 仓库上限 50</summary>
    public int BuyExtraPage(long currentSilver, out long cost)
    {
        // cost is assigned before the checks, so the caller's variable holds 10,000,000 even when
        // the call throws.
        cost = ExtraPageCostSilver;
        if (OwnedPageCount >= MaxStoragePages)
            throw new InvalidOperationException($"[#B1·BuyExtraPage] 仓库已达上限 {MaxStoragePages} 页");
        // Only compares the balance; currentSilver is a value parameter and is not changed here,
        // and the price is reported through cost.
        if (currentSilver < ExtraPageCostSilver)
            throw new InvalidOperationException($"[#B1·BuyExtraPage] 银两不足 · current={currentSilver} cost={ExtraPageCostSilver}");
        // The new page number is the old count plus one, e.g. 3 → 4, keeping keys contiguous from
        // 1; at 50 pages the check above stops growth.
        OwnedPageCount++;
        _storagePages[OwnedPageCount] = new List<long>();
        BattleDiag.V($"[#B1·BuyExtraPage] 完工 · 第 {OwnedPageCount} 页 · 扣 {ExtraPageCostSilver} 银两");
        // Returns the newly created page number, which equals the new OwnedPageCount.
        return OwnedPageCount;
    }

    /// <summary>购买包体之后调用 · 召唤兽入携带</summary>
    public void AddPetToCarry(long characterId, long petId)
    {
        if (!_characterCarry.TryGetValue(characterId, out var carry))
        {
            carry = new List<long>();
            _characterCarry[characterId] = carry;
        }
        // The limit is tested before the duplicate check, so a full list reports the limit even
        // when petId is already in it.
        if (carry.Count >= CarryLimitPerCharacter)
            throw new InvalidOperationException(
                $"[#B1·AddPetToCarry] 携带召唤兽数量达到上限({CarryLimitPerCharacter})· character={characterId}");
        // 排除已在携带列表的重复添加
        if (carry.Contains(petId))
            throw new InvalidOperationException(
                $"[#B1·AddPetToCarry] pet={petId} 已在 character={characterId} 携带列表");
        carry.Add(petId);
    }
}
