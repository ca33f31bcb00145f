/*
 * Pairs a pet data record with an integer index in one value type.
 */
using Lordemex.SharedLogic.BattleProcess.Entities;
using Lordemex.SharedLogic.BattleProcess.Skills.Modules;
using Lordemex.SharedLogic.Character.Data;
using Lordemex.SharedLogic.Character.Providers;
using Lordemex.SharedLogic.Outbound.Repositories;

namespace Lordemex.SharedLogic.Character.Data;

/// <summary>
/// 已激活的宠物信息
/// </summary>
public struct ActivePetInfo
{
    /// <summary>
    /// Fields are public and mutable, so changing a copied struct leaves the original's fields
    /// unchanged.
    /// </summary>
    public PetData Pet;
    public int Index;
}
