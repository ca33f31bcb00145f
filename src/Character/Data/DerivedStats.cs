/*
 * Holds a set of derived combat values as public mutable int fields, each starting at zero.
 * Nothing here computes, combines or limits them, so callers fill them in and read them directly.
 */
namespace Lordemex.SharedLogic.Character.Data;

/// <summary>
/// 角色的派生（战斗）属性。
/// </summary>
public class DerivedStats
{
    public int Hit = 0;
    public int Damage = 0;
    public int Defense = 0;
    public int Speed = 0;
    public int Spirit = 0;
    public int Dodge = 0;
    public int MaxHp = 0;
    public int MaxMp = 0;
    public int MagicDamage = 0;
    public int MagicDefense = 0;
    public int CritRate = 0;
    public int MagicCritRate = 0;
    public int Penetrate = 0;
    public int FixedDamage = 0;
    public int Block = 0;
    public int AntiCrit = 0;
    public int SealHit = 0;
    public int AntiSeal = 0;
    public int HpRegen = 0;
    public int Heal = 0;
}
