namespace Lordemex.SharedLogic.Presentation;

/// <summary>副本键：(unit_id, mode, school_key) —— 注意副本按 unit 隔离，避免红/蓝互相连带污染。</summary>
public readonly record struct Pan11SchoolGaugeKey(int Unit, Pan11SchoolGaugeMode Mode, string SchoolKey, string ResourceId = "");
