/*
 * Collects bonuses granted by equipment as public int fields that start at zero. It covers base
 * attributes such as Constitution and Strength, flat Hp and Mp, and the same combat values that
 * DerivedStats holds. Reset returns every field to zero so one instance can be reused for a fresh
 * total.
 */
namespace Lordemex.SharedLogic.Character.Data;

/// <summary>
/// 装备提供的属性加成汇总。
/// </summary>
public class EquipBonus
{
    public int Hp = 0;
    public int Mp = 0;
    public int Hit = 0;
    public int Damage = 0;
    public int Defense = 0;
    public int Speed = 0;
    public int Dodge = 0;
    public int Spirit = 0;
    public int Constitution = 0;
    public int Mana = 0;
    public int Strength = 0;
    public int Endurance = 0;
    public int Agility = 0;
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

    /// <summary>所有加成清零</summary>
    public void Reset()
    {
        // These chained assignments zero all 25 fields. A field added to the class must also be
        // added here, or it keeps its old value after a reset.
        Hp = Mp = Hit = Damage = Defense = Speed = Dodge = Spirit = 0;
        Constitution = Mana = Strength = Endurance = Agility = 0;
        MagicDamage = MagicDefense = CritRate = MagicCritRate = Penetrate = 0;
        FixedDamage = Block = AntiCrit = SealHit = AntiSeal = HpRegen = Heal = 0;
    }
}
