/*
 * DispelCategory and StatusBehavior are bit flags, so their values combine with the | operator.
 * For example, 毒 | 封印 is 2 + 4 = 6, and ForbidAttack | ForbidCast is 3. DispelResist is a plain
 * three-way choice.
 */
using System;

namespace Lordemex.SharedLogic.BattleProcess.SchemaV4.StatusVisual;

[Flags]
public enum DispelCategory
{
    None = 0,
    普通 = 1,
    毒 = 2,
    封印 = 4,
    控制 = 8,
    异常 = 16,
    经脉异常 = 32
}

public enum DispelResist
{
    Dispellable,
    StrongOnly,
    Undispellable
}

[Flags]
public enum StatusBehavior
{
    None = 0,
    ForbidAttack = 1,
    ForbidCast = 2,
    ForbidSpecial = 4,
    ForbidActiveSkills = 8,
    ForbidItem = 16,
    SkipAction = 32,
    Taunt = 64,
    ImmuneToSeal = 128,
    BlocksRevive = 256,
    ForbidSummon = 512,
    /// <summary>
    /// The bit values count, not the order of declaration: Untargetable is 2048 even though it is
    /// declared before ForbidFabao, which is 1024.
    /// </summary>
    Untargetable = 2048,
    ForbidFabao = 1024,
    RedirectIncomingSpellToApplier = 4096
}
