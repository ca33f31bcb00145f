/*
 * Asset keys as lowercase snake_case strings. Being const, they are compiled into any code that
 * reads them, and it is the key text, not the member name, that gets compared.
 */
namespace Lordemex.SharedLogic.EconomyProcess;

public static class SankeyAssetKeys
{
    public const string Silver = "silver";
    public const string ReserveSilver = "reserve_silver";
    public const string Merit = "merit";
    public const string Xianyu = "xianyu";
    public const string RefinedIron = "refined_iron";
    public const string CoreGem8 = "core_gem_8";
    public const string JingpoStone = "jingpo_stone";
    public const string QihunCrystal = "qihun_crystal";
    public const string PetBook = "pet_book";
}
