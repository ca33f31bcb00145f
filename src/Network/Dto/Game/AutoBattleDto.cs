/*
 * Auto-battle scripts as JSON: a stage holds an ordered list of actions, and each action is a
 * command with a parameter string and an integer target.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.Network.Dto.Game;

public sealed class AutoBattleActionDto
{
	[JsonPropertyName("cmd")]
	public string Cmd { get; set; } = "attack";

	[JsonPropertyName("param")]
	public string Param { get; set; } = "";

	[JsonPropertyName("target")]
	public int Target { get; set; } = 0;
}

public sealed class AutoBattleStageDto
{
	[JsonPropertyName("actions")]
	public List<AutoBattleActionDto> Actions { get; set; } = [];

	[JsonPropertyName("follow_constant")]
	public bool FollowConstant { get; set; } = false;
}
