/*
 * Validates the speaker and the named text parameters of a node's JSON parameters, appending
 * issues rather than stopping at the first error. Each text_params entry takes one of four forms:
 * a single scene_name, fact or value member, or a character plus part pair. When a flow is
 * supplied, character and value expressions are checked against its inputs and locals through
 * FlowValues. Without one, only expression shape, type, unit and literal values are checked. Read
 * deserializes the same object into CharacterTextParameter records.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordemex.SharedLogic.ContentProcess;

public sealed class CharacterTextParameter
{
    [JsonPropertyName("character"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public ValueExpr? Character { get; set; }
    [JsonPropertyName("value"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public ValueExpr? Value { get; set; }
    [JsonPropertyName("fact"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public string? Fact { get; set; }
    [JsonPropertyName("scene_name"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)] public ValueExpr? SceneName { get; set; }
    [JsonPropertyName("part")] public string Part { get; set; } = "";
}

/// <summary>文字参数是可求值的领域值：角色表达式先求解，再引用项目文本表。没有旁路展示参数会复制真相。</summary>
public static class CharacterTextParameters
{
    /// <summary>
    /// Takes the whole JSON object as a name-to-parameter map. The ! assumes the input is not JSON
    /// null.
    /// </summary>
    public static Dictionary<string, CharacterTextParameter> Read(JsonElement parameters) => JsonSerializer.Deserialize<Dictionary<string, CharacterTextParameter>>(parameters.GetRawText())!;
    public static void Validate(JsonElement parameters, string path, List<ValidationIssue> issues, FlowDefinition? flow = null)
    {
        if(parameters.TryGetProperty("speaker_actor",out var speaker))ValidateCharacter(speaker,path+"/speaker_actor",flow,issues);
        if(!parameters.TryGetProperty("text_params",out var texts))return;
        if(texts.ValueKind!=JsonValueKind.Object)
        {
            issues.Add(new()
            {
                Path=path+"/text_params",
                Message="text_params须为具名参数对象"
            });
            return;
        }
        foreach(var item in texts.EnumerateObject())
        {
            var itemPath=path+"/text_params/"+item.Name;
            // A bad name does not stop the entry, because its value is still checked below, so one
            // entry can yield two issues.
            if(string.IsNullOrWhiteSpace(item.Name)||item.Name.Any(symbol=>char.IsWhiteSpace(symbol)||symbol is '{' or '}'))issues.Add(new()
            {
                Path=itemPath,
                Message="文字参数须为不含空白或花括号的稳定名称"
            });
            var value=item.Value;
            // The single-member forms are tried only when the object has exactly one member. For
            // example, {"fact":"x","part":"full"} has two members, skips this block and fails the
            // character/part check below.
            if(value.ValueKind==JsonValueKind.Object&&value.EnumerateObject().Count()==1)
            {
                if(value.TryGetProperty("scene_name",out var sceneName))
                {
                    FlowValues.ValidateExpression(sceneName,flow,new(){Type="int"},itemPath+"/scene_name",issues);
                    continue;
                }
                if(value.TryGetProperty("fact",out var fact))
                {
                    if(fact.ValueKind!=JsonValueKind.String||string.IsNullOrWhiteSpace(fact.GetString()))issues.Add(new()
                    {
                        Path=itemPath+"/fact",
                        Message="文字事实须为稳定键"
                    });
                    continue;
                }
                if(value.TryGetProperty("value",out var expression))
                {
                    ValidateValue(expression,itemPath+"/value",flow,issues);
                    continue;
                }
            }
            // Reached for non-objects, for objects with two or more members, and for one-member
            // objects with an unrecognized key. Only character and part are allowed and both are
            // required, so a lone character member is rejected.
            if(value.ValueKind!=JsonValueKind.Object||value.EnumerateObject().Any(member=>member.Name is not ("character" or "part"))||!value.TryGetProperty("character",out var character)||!value.TryGetProperty("part",out var part))
            {
                issues.Add(new()
                {
                    Path=itemPath,
                    Message="文字参数须声明character与part、value或fact其中一种"
                });
                continue;
            }
            if(part.ValueKind!=JsonValueKind.String||part.GetString()is not ("full" or "second_half" or "child_name" or "name_shout" or "little_repeat"))issues.Add(new()
            {
                Path=itemPath+"/part",
                Message="part只允许full/second_half/child_name/name_shout/little_repeat"
            });
            ValidateCharacter(character,itemPath+"/character",flow,issues);
        }
    }
    /// <summary>
    /// Checks a text value expression. The shape is checked first; the expression is then
    /// deserialized to derive the target type, unit and, for decimals, precision that it must fit.
    /// </summary>
    private static void ValidateValue(JsonElement value,string path,FlowDefinition? flow,List<ValidationIssue>issues)
    {
        if(value.ValueKind!=JsonValueKind.Object||FlowValues.CheckExpressionShape(value)!=null)
        {
            issues.Add(new()
            {
                Path=path,
                Message="文字value须为合法ValueExpr"
            });
            return;
        }
        var expression=JsonSerializer.Deserialize<ValueExpr>(value.GetRawText())!;
        FlowLocal? local=new(){Type=expression.Type,Unit=expression.Unit};
        // local_ref and input_ref take the declared precision of the matching flow key, or none
        // when no key matches. A registered formula takes its catalog precision. Everything else
        // falls back to 28, including refs when no flow is given.
        if(expression.Type=="decimal")local.Precision=expression.Kind switch
        {
            "local_ref" when flow!=null=>flow.Locals.FirstOrDefault(local=>local.Key==expression.Value!.Value.GetString())?.Precision,
            "input_ref" when flow!=null=>flow.Inputs.FirstOrDefault(input=>input.Key==expression.Value!.Value.GetString())?.Precision,
            "registered_formula"=>ContentFormulaCatalog.Definitions[expression.Value!.Value.GetProperty("id").GetString()!].Precision,_=>28
        };
        if(flow!=null)
        {
            FlowValues.ValidateExpression(value,flow,local,path,issues);
            return;
        }
        // Without a flow only literals can be checked; other kinds pass once their shape is valid.
        var message=expression.Kind=="literal"?FlowValues.CheckValue(local,expression.Value!.Value):null;
        if(message!=null)issues.Add(new()
        {
            Path=path,
            Message=message
        });
    }
    /// <summary>
    /// Requires an int expression in character_id units. With a flow, the whole check is delegated
    /// to FlowValues.ValidateExpression.
    /// </summary>
    internal static void ValidateCharacter(JsonElement character,string path,FlowDefinition? flow,List<ValidationIssue>issues)
    {
        if(flow!=null)
        {
            FlowValues.ValidateExpression(character,flow,new(){Type="int",Unit="character_id"},path,issues);
            return;
        }
        var shapeError=FlowValues.CheckExpressionShape(character);if(shapeError!=null){issues.Add(new(){Path=path,Message=shapeError});return;}
        // GetProperty throws on an absent member, so type, unit and kind are read only after
        // CheckExpressionShape has reported no error.
        if(character.ValueKind!=JsonValueKind.Object||character.GetProperty("type").GetString()!="int"||character.GetProperty("unit").GetString()!="character_id")
        {
            issues.Add(new()
            {
                Path=path,
                Message="角色须为int/character_id的ValueExpr"
            });
            return;
        }
        if(character.GetProperty("kind").GetString()=="literal")
        {
            var message=FlowValues.CheckValue(new(){Type="int"},character.GetProperty("value"));
            if(message!=null)issues.Add(new()
            {
                Path=path,
                Message=message
            });
        }
    }
}
