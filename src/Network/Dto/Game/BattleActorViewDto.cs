using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

/// <summary>
/// 单匹 NPC（召唤兽）的全部语音条目视图。
/// 查看弹窗需要把当前形象下所有"场景 → 语音行"推过去，由客户端自己随机/切换。
/// </summary>
public sealed class SummonVoiceViewDto
{
    /// <summary>形象 id。</summary>
    [JsonPropertyName("shape_id")]
    public int ShapeId { get; set; }

    /// <summary>
    /// 场景 kind → 语音行集合。
    /// </summary>
    [JsonPropertyName("scenarios")]
    public Dictionary<string, List<SummonVoiceLineDto>> Scenarios { get; set; } = new();

    /// <summary>
    /// 当前形象动作 → 语音/动作音画配置。
    /// </summary>
    [JsonPropertyName("action_sfx")]
    public Dictionary<string, SummonActionSfxDto> ActionSfx { get; set; } = new();

    /// <summary>
    /// 本形象需要的真实音频文件。
    /// </summary>
    [JsonPropertyName("cues")]
    public Dictionary<string, ResolvedSoundClipDto> Cues { get; set; } = new();
}

/// <summary>战斗动作动画的单帧 SP 引用（<c>MAGIC_SP.txt</c> 1-based <c>sp</c>）。</summary>
public sealed class BattleActorFrameDto
{
    /// <summary>时间轴游标（ms），对应 <c>MAGIC_SP.txt.at</c>。</summary>
    [JsonPropertyName("at")]
    public int At { get; set; }

    /// <summary>SP 帧号（1-based，<c>sp - 1</c> 为数组下标）。</summary>
    [JsonPropertyName("image")]
    public int Image { get; set; }

    /// <summary>该帧停留时长（ms），对应 <c>MAGIC_SP.txt.wait</c>。</summary>
    [JsonPropertyName("wait")]
    public int Wait { get; set; }

    /// <summary>SP 头 <c>ColorProperties</c>。</summary>
    [JsonPropertyName("attributes")]
    public int Attributes { get; set; }
}

/// <summary>召唤兽/NPC 战斗动作动画内的一次音画绑定。</summary>
public sealed class BattleActorActionSoundCueDto
{
    /// <summary>1-based 图片帧号；播放到该图片索引边界时发射。</summary>
    [JsonPropertyName("image_frame")]
    public int ImageFrame { get; set; }

    /// <summary>音效逻辑键，客户端用它在 <c>SummonVoiceViewDto.Cues</c> 或战斗音表中查真实文件。</summary>
    [JsonPropertyName("sound_key")]
    public string SoundKey { get; set; } = string.Empty;

    /// <summary>音量比例（0.0–1.0）。</summary>
    [JsonPropertyName("volume")]
    public float Volume { get; set; } = 1f;
}

/// <summary>
/// 单个 NPC 战斗动作剪辑的纯数据视图。
/// <c>Directions</c> 决定方向数；<c>Frames</c> 对应 <c>MAGIC_SP.txt</c>；
/// <c>Layers</c> 对应召唤兽 <c>magic.db</c>；<c>Sounds</c> 记录音画边界。
/// </summary>
public sealed class BattleActorActionClipViewDto
{
    /// <summary>方向数。</summary>
    [JsonPropertyName("directions")]
    public int Directions { get; set; }

    /// <summary><c>MagicSprite.txt.space</c> 第一位。</summary>
    [JsonPropertyName("attack_space")]
    public int AttackSpace { get; set; }

    /// <summary>动作完成界（ms）。</summary>
    [JsonPropertyName("end")]
    public int End { get; set; }

    /// <summary>动作来源资产。</summary>
    [JsonPropertyName("asset_ref")]
    public OfficialAssetRefDto AssetRef { get; set; } = new();

    /// <summary>
    /// Each frame's At is its timeline cursor in ms and Wait how long it stays, both taken from
    /// MAGIC_SP.txt; Image is 1-based, so index the SP array with Image - 1.
    /// </summary>
    [JsonPropertyName("frames")]
    public List<BattleActorFrameDto> Frames { get; set; } = new();

    /// <summary>
    /// Each cue fires when playback reaches its 1-based ImageFrame, and its SoundKey is looked up
    /// in SummonVoiceViewDto.Cues or the battle sound table.
    /// </summary>
    [JsonPropertyName("sounds")]
    public List<BattleActorActionSoundCueDto> Sounds { get; set; } = new();

    /// <summary>召唤兽 <c>layer*.db</c> 图层。</summary>
    [JsonPropertyName("layers")]
    public List<BattleActorLayerDto> Layers { get; set; } = new();
}

/// <summary>
/// Clip view of one battle actor: the Idle, Cast and Hit properties hold keys into Actions, so each
/// key should have an entry there.
/// </summary>
public sealed class BattleActorClipViewDto
{
    /// <summary>
    /// Serialized as unit_number; this type uses snake_case names throughout, so renaming a
    /// property must keep its JsonPropertyName.
    /// </summary>
    [JsonPropertyName("unit_number")]
    public int UnitNumber { get; set; }

    /// <summary>
    /// Same shape id as SummonVoiceViewDto.ShapeId, so voice cues and clips for one shape can be
    /// paired.
    /// </summary>
    [JsonPropertyName("shape_id")]
    public int ShapeId { get; set; }

    /// <summary>中心偏移（x, y）。</summary>
    [JsonPropertyName("center_offset")]
    public float[] CenterOffset { get; set; } = new float[2];

    /// <summary>顶部偏移（x, y）。</summary>
    [JsonPropertyName("top_offset")]
    public float[] TopOffset { get; set; } = new float[2];

    /// <summary>初始动作键；默认 <c>guard</c>。</summary>
    [JsonPropertyName("idle")]
    public string Idle { get; set; } = "guard";

    /// <summary>普攻动作键；默认 <c>magic</c>。</summary>
    [JsonPropertyName("cast")]
    public string Cast { get; set; } = "magic";

    /// <summary>受击动作键；默认 <c>hit</c>。</summary>
    [JsonPropertyName("hit")]
    public string Hit { get; set; } = "hit";

    /// <summary>动作键 → 纯数据剪辑视图。</summary>
    [JsonPropertyName("actions")]
    public Dictionary<string, BattleActorActionClipViewDto> Actions { get; set; } = new();
}
