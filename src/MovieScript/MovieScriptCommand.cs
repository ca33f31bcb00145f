/*
 * Defines the command kinds of movie scripts and battle scripts, plus emote types. Both command
 * enums serialize as member names, while emote types keep explicit numbers.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.MovieScript;

/// <summary>
/// JsonStringEnumConverter writes member names, so renaming a member changes the JSON; Unknown is
/// the implicit zero and the default.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum MovieScriptCommandKind
{
    Unknown,
    ScriptStart,
    ScriptEnd,
    Scene,
    Chat,
    Curtain,
    Animation,
    Animation2,
    Npc,
    Char,
    Player,
    Sound,
    Music,
    Effect,
    Mask,
    MapMask,
    Word,
    Vibration,
    WarScript,
    Mouse,
    ParticleSystem,
    Zoomquilt,
    Addon,
    SceneDark,
    SceneLvJing,
    SceneDiscolor,
    GlobalDiscolor,
    Blur,
    CancelBlur,
    WaterEffect,
    NullCommand,
    MapName,
    CustomEffect,
    GroupNpc,
    ChapterAni,
    NightEmu,
}

/// <summary>
/// Values follow declaration order, so inserting a member renumbers every member after it when read
/// as integers.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum WarScriptCommandKind
{
    Unknown,
    Start,
    End,
    QuickAdd,
    Add,
    Turn,
    Attack,
    Magic,
    Chat,
    Wait,
    Escape,
    Mouse,
    Animation,
    Del,
    Defend,
    Protect,
    Item,
    Talk,
    Change,
    SetStatus,
}

/// <summary>
/// This enum has no converter attribute, so System.Text.Json writes the explicit integer values,
/// not names.
/// </summary>
public enum MovieEmoteType
{
    Stand = 0,
    Greet = 1,
    Bow = 2,
    Dance = 3,
    Run = 4,
    Surprise = 5,
    Faint = 6,
    Sad = 7,
    Attack = 8,
    Angry = 9,
    Cast = 10,
    Rest = 11,
    Appear = 12,
    Embrace = 13,
}
