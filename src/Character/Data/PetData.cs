/*
 * Serializable pet record holding identity, level, experience and model key, five base attributes
 * that each start at 10, unspent points, and a list of skill entries.
 */
using System;
using System.Collections.Generic;

namespace Lordemex.SharedLogic.Character.Data;

[Serializable]
public class PetData
{
    public string PetId = "";
    public string Name = "";
    public int Level = 1;
    public long Exp = 0;
    public string ModelKey = "";
    public int Constitution = 10;
    public int Mana = 10;
    public int Strength = 10;
    public int Endurance = 10;
    public int Agility = 10;
    public int FreePoints = 0;
    public List<SkillEntry> Skills = new List<SkillEntry>();
}
