/*
 * Describes reward tables and settlement receipts, and settles a reward once per activation,
 * beneficiary and payload. Settle parses the reward document's payload into grants and derives a
 * receipt id from the activation, the beneficiary and a short hash of the payload text. When the
 * caller's receipt map already holds that id, it returns the stored receipt unchanged. Otherwise
 * it builds a fresh receipt and hands it with the grants to the sink, which reports what changed.
 * It then stores the sink's result under the receipt id, so later calls replay it.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>奖励表定义:一组授予项。</summary>
public sealed class RewardDef
{
    public List<Grant> Grants { get; set; } = new();

    public sealed class Grant
    {
        public string Type { get; set; } = "";
        public long Value { get; set; }
        public string? ItemRef { get; set; }
        /// <summary>
        /// Absent expressions, equipment and notice options are left out when written, so a
        /// serialized grant carries only the fields it uses.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("value_expr")]
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public ValueExpr? ValueExpression { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("item_id_expr")]
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public ValueExpr? ItemIdExpression { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("equipment")]
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public EquipmentRecipe? Equipment { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("notice")]
        [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
        public RewardNoticeOptions? Notice { get; set; }
    }
}

public sealed class RewardNoticeOptions
{
    [System.Text.Json.Serialization.JsonPropertyName("log")]
    public bool Log { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("tip")]
    public bool Tip { get; set; }
}

public sealed class EquipmentRecipe
{
    [System.Text.Json.Serialization.JsonPropertyName("level")]
    public int Level { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("character")]
    public ValueExpr Character { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("item_by_model")]
    public Dictionary<string, string> ItemByModel { get; set; } = new();
}

/// <summary>奖励发放口。实现必须幂等：同一 receipt 重复授予不得二次发放。</summary>
public interface IRewardSink
{
    SettlementReceipt Grant(SettlementReceipt receipt,
                            IReadOnlyList<RewardDef.Grant> grants);

    /// <summary>授予前先调用 prepare（如有），再走同一授予逻辑。</summary>
    SettlementReceipt Grant(SettlementReceipt receipt,
                            IReadOnlyList<RewardDef.Grant> grants,
                            Action<IReadOnlyList<RewardDef.Grant>>? prepare)
    {
        // This default runs the optional preparation on the same grant list before the plain
        // Grant, so an implementation that defines only the two-argument form still supports a
        // preparation step.
        prepare?.Invoke(grants);
        return Grant(receipt, grants);
    }
}

/// <summary>结算回执:实际发生了什么。</summary>
public sealed class SettlementReceipt
{
    public long AccountId { get; set; }
    public string RunId { get; set; } = "";
    public string ActivationId { get; set; } = "";
    public string NodeId { get; set; } = "";
    public string ReceiptId { get; set; } = "";
    public bool WalletChanged { get; set; }
    public bool InventoryChanged { get; set; }
    public bool PetChanged { get; set; }
    /// <summary>
    /// Written only when true, so receipts that did not handle completion omit the field.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("completion_handled")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
    public bool CompletionHandled { get; set; }
    public List<long> ChangedCharacters { get; set; } = new();
    public string RewardDigest { get; set; } = "";
    public string Beneficiary { get; set; } = "";
    public List<string> GrantReceipts { get; set; } = new();
    [System.Text.Json.Serialization.JsonPropertyName("item_notices")]
    [System.Text.Json.Serialization.JsonIgnore(Condition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public List<RewardItemNotice>? ItemNotices { get; set; }
    public string SettledAt { get; set; } = "";
}

/// <summary>
/// 结算适配器:解析奖励表,按收益方授予,生成结算回执。
/// 无状态包装 + 持久化结果缓存口。
/// </summary>
public static class RewardAdapter
{
    /// <summary>执行一次结算。幂等:已有收益方结算记录则直接回放。</summary>
    public static (string Status, SettlementReceipt Receipt) Settle(
        FlowIntent intent,
        ContentDocument rewardDoc,
        string beneficiary,
        IRewardSink sink,
        IDictionary<string, SettlementReceipt> receipts,  // 持久化的已结算回执
        DateTimeOffset now,
        Action<IReadOnlyList<RewardDef.Grant>>? prepareGrants = null,
        bool completionHandled = false)
    {
        // A payload that is missing or not a JSON object throws instead of being treated as an
        // empty reward.
        if (rewardDoc.Payload is not { ValueKind: JsonValueKind.Object } payload)
            throw new InvalidOperationException($"奖励表 {rewardDoc.Id} 缺 payload");
        // Case-insensitive matching lets keys such as "grants" or "type" bind to the PascalCase
        // properties; the attributed fields match their snake_case names.
        var def = JsonSerializer.Deserialize<RewardDef>(
            payload.GetRawText(), new JsonSerializerOptions
            { PropertyNameCaseInsensitive = true })!;

        // Keeps only the first 16 uppercase hex characters of the SHA-256 of the raw payload text;
        // any textual change, even in whitespace, gives a new digest and therefore a new receipt
        // id.
        var digest = Convert.ToHexString(
            SHA256.HashData(Encoding.UTF8.GetBytes(payload.GetRawText())))[..16];
        // For example, activation "a1", beneficiary "acc7" and digest "0123456789ABCDEF" give
        // "a1|acc7|0123456789ABCDEF", so one activation settles separately for each beneficiary.
        var receiptId = $"{intent.ActivationId}|{beneficiary}|{digest}";
        if (receipts.TryGetValue(receiptId, out var existing))
            return ("already_settled", existing);

        var receipt = new SettlementReceipt
        {
            RunId = intent.RunId,
            ActivationId = intent.ActivationId,
            NodeId = intent.NodeId,
            ReceiptId = receiptId,
            RewardDigest = digest,
            Beneficiary = beneficiary,
            CompletionHandled = completionHandled,
            SettledAt = now.ToString("O")
        };
        // The receipt the sink returns replaces the local one, so whatever the sink records on it
        // is what later replays return.
        receipt = sink.Grant(receipt, def.Grants, prepareGrants);
        // The receipt is stored only after Grant returns; if Grant throws, nothing is recorded and
        // a later call grants again.
        receipts[receiptId] = receipt;
        return ("settled", receipt);
    }
}
