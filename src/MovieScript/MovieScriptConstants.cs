/*
 * Static conversion helpers and lookup tables that turn raw movie-script values into values the
 * renderer can use. They convert frame counts into milliseconds at the 30 fps source rate and
 * 20-pixel cell coordinates into pixels, with a bottom-up Y flip. They fold nine script directions
 * into an 8-direction index, and map shape, photo, ride, scene, emote, color and alpha codes to
 * the ids or numbers the player uses. Shape resolution chains several rules in turn: verified
 * sets, range folds, explicit substitute tables, actor-name keywords and finally a modulo choice.
 * Asset-key builders for word backgrounds, overlays and audio all pass their inputs through
 * NormalizeSlashSegments first, and audio keys also go through StripOfficialAudioRootPrefix; the
 * static tables are only read here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lordemex.SharedLogic.MovieScript
{
    /// <summary>
    /// Centralized, code-first constants for official-editor-compatible rendering.
    ///
    /// Important note:
    /// - The legacy project stores coordinates in a top-left pixel world.
    /// - We are introducing official-style cell/field parsing first.
    /// - These constants are the single source of truth for future migration steps.
    /// </summary>
    public static class MovieScriptConstants
    {
        public const int TargetRenderFps = 60;

        /// <summary>
        /// 官方编辑器源脚本逻辑帧率；txt 中偏移量按该帧序折算为毫秒（round）。
        /// </summary>
        public const double OfficialSourceFps = 30.0;

        /// <summary>
        /// 官方编辑器单格分辨率（px）。
        /// </summary>
        public const int OfficialCellSizePx = 20;

        public const int UpCurtainHeight = 60;
        public const int DownCurtainHeight = 120;
        public const int CurtainWidth = 640;

        /// <summary>
        /// Passed through OfficialFrameToMs, 250 frames become 8333 ms (250 × 1000 / 30 = 8333.3,
        /// rounded).
        /// </summary>
        public const int DefaultChatLifeFrames = 250;

        /// <summary>
        /// Official editor default origin anchor.
        /// x: default 400 pixels; y: default 300 pixels (300 = 15 cells * 20px).
        /// </summary>
        public const int DefaultScriptStartX = 400;
        public const int DefaultScriptStartY = 300;

        public const int SkipInitialSceneJumpId = 9999;

        /// <summary>
        /// Used as the divisor in NormalizeOfficialAlpha, so a raw alpha of 256 maps to fully
        /// opaque 1.0 and 128 maps to 0.5.
        /// </summary>
        public const int DefaultAlphaRaw = 256;
        public const int DefaultGreyToValue = 0;
        public const int DefaultWordColor = 0;
        public const int DefaultWordFontSize = 14;
        /// <summary>
        /// Through OfficialFrameToMs this default comes to exactly 1000 ms (30 × 1000 / 30).
        /// </summary>
        public const int DefaultWordHideTimeFrames = 30;

        /// <summary>韩文 bck 与原版 zi=5 / bck=jinyuye 对齐（见 原版电影_SL_Analysis.md §16.2）。</summary>
        public const string OfficialWordBckJinyuye1Key = "wdf/补充资源/电影UI/wzife/qitan/jinyuye/jinyuye1.png";
        public const string OfficialWordBckJinyuye2Key = "wdf/补充资源/电影UI/wzife/qitan/jinyuye/jinyuye2.png";

        /// <summary>
        /// TryResolveHeroVariantFallback indexes this by base shape minus one (0..11), so both the
        /// order and the count of 12 must match base shapes 1..12.
        /// </summary>
        public static readonly string[] ClassicHeroNames12 =
        {
            "逍遥生", "剑侠客", "飞燕女", "英女侠",
            "巨魔王", "虎头怪", "狐美人", "骨精灵",
            "神天兵", "龙太子", "舞天姬", "玄彩娥",
        };

        /// <summary>
        /// 光标精灵的官方 WDF 路径（与 InventoryPage ClassicCursorSpriteWdfPath 一致）。
        /// FSM： IST_CursorA 引用 men/FE.itfs 中该 wdf 下偏移 0。
        /// </summary>
        public const string OfficialCursor01Key = "wdf/补充资源/电影UI/wzife/cursor/01.tcp";

        /// <summary>
        /// 鼠标点击动画 WDF（与 arrow.itfs 中 Ani9 对齐）。
        /// </summary>
        public const string OfficialMouseClickKey = "wdf/补充资源/电影动画/addon/click.tcp";

        /// <summary>
        /// 遮罩相关资源（PmMask / 特效遮罩贴图）。
        /// </summary>
        public const string OfficialShadowMaskKey = "wdf/补充资源/电影动画/addon/shadow_mask.tcp";

        /// <summary>
        /// Zero or negative frames yield 0. Otherwise the result is frame × 1000 / 30, rounded away
        /// from zero: frame 1 gives 33.3 → 33, frame 2 gives 66.7 → 67, frame 3 gives exactly 100.
        /// </summary>
        public static int OfficialFrameToMs(int frame)
        {
            return frame <= 0 ? 0 : (int)Math.Round(frame * 1000.0 / OfficialSourceFps, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Same conversion for fractional frames, e.g. 1.5 frames gives 50 ms. NaN and infinities
        /// also return 0; NaN fails the "&lt;= 0" test, so it needs the IsFinite check.
        /// </summary>
        public static int OfficialFrameToMs(double frame)
        {
            return frame <= 0d || !double.IsFinite(frame)
                ? 0
                : (int)Math.Round(frame * 1000.0 / OfficialSourceFps, MidpointRounding.AwayFromZero);
        }

        /// <summary>V1 像素 → 官方格坐标。mapHeightPx=768（官方地图高度）。</summary>
        public static (int tileX, int tileY) V1PixelToOfficialTile(int px, int py, int mapHeightPx)
        {
            // Integer division truncates toward zero, so all pixels within one cell share a tile.
            // With mapHeightPx 768, (45, 100) gives tileX 2 and tileY (768 − 100) / 20 = 33.
            // Negative inputs truncate toward zero rather than flooring.
            int tileX = px / OfficialCellSizePx;
            // Y is flipped: tile rows count upward from the map bottom, while pixels count down
            // from the top.
            int tileY = (mapHeightPx - py) / OfficialCellSizePx;
            return (tileX, tileY);
        }

        /// <summary>
        /// Inverse of V1PixelToOfficialTile, except for the remainder that was dropped: tile (2,
        /// 33) on a 768-pixel map gives (40, 108), not the (45, 100) that produced it.
        /// </summary>
        public static (int topLeftX, int topLeftY) OfficialTileToTopLeftPixel(int tileX, int tileY, int mapHeightPx)
        {
            int x = tileX * OfficialCellSizePx;
            int y = mapHeightPx - (tileY * OfficialCellSizePx);
            return (x, y);
        }

        /// <summary>
        /// Converts official tile coordinates to the official destination-rectangle top-left point.
        ///
        /// Official evidence:
        /// - RTNPC / ABPlayer set <c>dr.X = MapX × 20</c> and <c>dr.Y = MapHeight - MapY × 20</c>.
        /// - <c>dr</c> is <c>65536.0</c> for NPC and <c>65537.0</c> for Player, so the set is a floor-like
        ///   integer range operation rather than a nearest-rounded rendering coordinate.
        ///
        /// The result is still returned as integer WorldX/WorldY because the current Web renderer consumes
        /// integer top-left pixels.
        /// </summary>
        public static (int worldX, int worldY) OfficialTileToWorldPixel(int tileX, int tileY)
        {
            // No Y flip here; both axes are just scaled by 20, so tile (3, 5) becomes (60, 100).
            return (tileX * OfficialCellSizePx, tileY * OfficialCellSizePx);
        }

        /// <summary>
        /// Flipped variant. A zero or negative map height falls back to the unflipped scaling of
        /// the two-argument overload.
        /// </summary>
        public static (int worldX, int worldY) OfficialTileToWorldPixel(int tileX, int tileY, float mapHeightPx)
        {
            int x = tileX * OfficialCellSizePx;
            if (mapHeightPx <= 0f)
                return (x, tileY * OfficialCellSizePx);

            // The flipped Y is clamped at 0 before rounding, so tiles above the map top pin to the
            // top edge: height 768 with tileY 40 gives 768 − 800 = −32, clamped to 0. MathF.Round
            // rounds halves to even, so a height of 768.5 with tileY 0 gives 768.
            int y = (int)MathF.Round(MathF.Max(0f, mapHeightPx - tileY * (float)OfficialCellSizePx));
            return (x, y);
        }

        /// <summary>
        /// Each of the three direction tables has nine entries, one per script direction 0..8,
        /// which is why ResolveWasDirection8 clamps its input to that range.
        /// </summary>
        public static readonly int[] NpcDirectionToSector = { 1, 3, 8, 13, 26, 3, 8, 13, 26 };

        /// <summary>
        /// Entries 1..4 are turned into sectors by a formula, entries of 16 or more by subtracting
        /// 16, and the 0 at index 0 takes the fixed sector 1.
        /// </summary>
        public static readonly int[] NpcDirectionMap2 = { 0, 1, 2, 3, 4, 17, 25, 33, 41 };

        public static readonly int[] PlayerDirectionToSector = { 1, 3, 8, 13, 15, 19, 24, 28, 31 };

        /// <summary>32 sector → 旧版 Web 游戏 8 方向索引。
        /// 这里按世界方向归并到旧版 base-8 方向集。</summary>
        public static readonly byte[] Sector32ToWasDir8 =
        {
            0, 0, 0, 4,
            4, 4, 4, 1, 1, 1, 1, 1,
            5, 5, 2, 2, 2, 2, 2, 6, 6,
            6, 6, 3, 3,
            3, 3, 3, 7, 7, 0, 0
        };
        /// <summary>
        /// Maps a script direction to an 8-direction index in two steps: choose a sector 0..31,
        /// then look it up in Sector32ToWasDir8. Players and characters use
        /// PlayerDirectionToSector. NPCs use NpcDirectionMap2 when directionVersion is 1 or more,
        /// and NpcDirectionToSector otherwise.
        /// </summary>
        public static int ResolveWasDirection8(int officialDir, bool isPlayerOrChar, int directionVersion = 1)
        {
            // Out-of-range directions are clamped rather than rejected, so −3 acts as 0 and 12
            // acts as 8.
            int dir = Math.Clamp(officialDir, 0, 8);
            // Player example: direction 4 → sector 15 → index 2.
            if (isPlayerOrChar)
                return Sector32ToWasDir8[PlayerDirectionToSector[dir] & 31];
            if (directionVersion >= 1)
            {
                int d = NpcDirectionMap2[dir];
                // For d 1..4 the sector is ((d − 1) × 8 + 28) mod 32, giving 28, 4, 12, 20; for d
                // 17, 25, 33, 41 it is d − 16, giving 1, 9, 17, 25. So direction 2 (d = 2) reaches
                // sector 4 and index 4, and direction 5 (d = 17) reaches sector 1 and index 0.
                int sector = (d is >= 1 and < 9)
                    ? ((d - 1) * 8 + 28) % 32
                    : (d >= 16 ? d - 16 : 1);
                // The "& 31" keeps every lookup inside the 32-entry table.
                return Sector32ToWasDir8[sector & 31];
            }
            // Older NPC table example: direction 4 → sector 26 → index 3.
            return Sector32ToWasDir8[NpcDirectionToSector[dir] & 31];
        }

        /// <summary>
        /// Official 角色库“基础形象 + 高级形象”变体回退。
        /// 返回 true 表示 shapeId 为 25..72 的变体，此时 baseShapeId 为对应的基础形象 1..12，
        /// baseHeroName 为其英雄名；其余 shapeId 不触发回退。
        /// </summary>
        public static bool TryResolveHeroVariantFallback(int shapeId, out int baseShapeId, out string baseHeroName)
        {
            if (shapeId is >= 25 and <= 72)
            {
                // Folds the variant back to a base shape 1..12: shape 30 → (29 mod 12) + 1 = 6,
                // whose name is ClassicHeroNames12[5].
                baseShapeId = ((shapeId - 1) % 12) + 1;
                baseHeroName = ClassicHeroNames12[baseShapeId - 1];
                return true;
            }

            // On failure callers get 0 and an empty name rather than unassigned values.
            baseShapeId = 0;
            baseHeroName = string.Empty;
            return false;
        }

        /// <summary>基础形象编号 +24 得到高级形象编号；≤0 返回 0。</summary>
        public static int ResolveHeroHighShapeId(int baseShape) =>
            baseShape > 0 ? baseShape + 24 : 0;

        /// <summary>将形象编号映射为头像编号（1..36 / 201..236）；无法映射时返回零。</summary>
        public static int ResolveHeroPhotoId(int shape)
        {
            // Each block of 24 shapes folds to 12 photo ids, and each later block adds 12. Shape
            // 30 lies in 25..48, so it gives (29 mod 12) + 1 + 12 = 18. Shapes 1..12 and 13..24
            // both land on 1..12.
            if (shape >= 1 && shape <= 24)
                return ((shape - 1) % 12) + 1;

            if (shape >= 25 && shape <= 48)
                return ((shape - 1) % 12) + 1 + 12;

            if (shape >= 49 && shape <= 72)
                return ((shape - 1) % 12) + 1 + 12 + 12;

            // The 201-based ranges repeat the same pattern, offset from 201: 201..224 give
            // 201..212, and shape 230 gives (29 mod 12) + 201 + 12 = 218.
            if (shape >= 201 && shape <= 224)
                return ((shape - 201) % 12) + 201;

            if (shape >= 225 && shape <= 248)
                return ((shape - 201) % 12) + 201 + 12;

            if (shape >= 249 && shape <= 272)
                return ((shape - 201) % 12) + 201 + 24;

            // Shapes outside the six ranges, including 0, negatives and 73..200, return 0.
            return 0;
        }

        /// <summary>将角色库icon值转为PhotoId（≤0表示无效）。</summary>
        public static int ResolveHeroPhotoByIcon(int icon)
        {
            // Unlike ResolveHeroPhotoId, icons get no per-block offset: all of 1..96 fold to 1..12
            // and all of 201..296 to 201..212, so icon 30 gives 6 and icon 230 gives 206.
            if (icon >= 1 && icon <= 96)
                return ((icon - 1) % 12) + 1;

            if (icon >= 201 && icon <= 296)
                return ((icon - 201) % 12) + 201;

            return 0;
        }

        /// <summary>
        /// Picks a shape with full action data by trying rules in a fixed order; the first rule
        /// that applies wins. The order is: the verified hero set, hero-variant folds, the two
        /// "minus 500" ranges, the explicit substitute table, pass-through ids, the actor name, and
        /// finally bucket or modulo choices. Every branch returns a positive shape id.
        /// </summary>
        public static int ResolveSubstituteFullActionShape(int shapeId, string actorName = null)
        {
            if (VerifiedFullActionHeroShapes.Contains(shapeId))
                return shapeId;

            // Variant shapes 25..72 fold to their base shape 1..12, all of which are in the
            // verified set; for example 50 → 2.
            if (shapeId is >= 25 and <= 72)
                return ((Math.Abs(shapeId - 1)) % 12) + 1;

            // Shapes 225..272 first fold to 201..212. 233 → 209, which is verified and returned.
            // 226 → 202, which is not verified, so the explicit table gives 2. A folded shape
            // absent from both falls back to (shape − 201) mod 12 + 1.
            if (shapeId is >= 225 and <= 272)
            {
                int lowerShape = (Math.Abs(shapeId - 201) % 12) + 201;
                if (VerifiedFullActionHeroShapes.Contains(lowerShape))
                    return lowerShape;
                return ExplicitSparseShapeSubstitutes.TryGetValue(lowerShape, out int lowerSubstitute)
                    ? lowerSubstitute
                    : ((Math.Abs(shapeId - 201) % 12) + 1);
            }

            // Ids 2501..2999 step down by 500 (2600 → 2100). The exception is 2508, which
            // continues down the chain, and 2500 itself is outside this range.
            if (shapeId is > 2500 and < 3000 and not 2508)
                return shapeId - 500;
            // In 12000..16999 only ids whose last three digits are 500 or more step down: 13620 →
            // 13120, while 13120 is left for later rules.
            if (shapeId is >= 12000 and < 17000 && shapeId % 1000 >= 500)
                return shapeId - 500;
            // Checked before the actor name, so a listed id keeps its substitute whatever the name
            // says.
            if (ExplicitSparseShapeSubstitutes.TryGetValue(shapeId, out int explicitShapeId))
                return explicitShapeId;
            // Ids 101..106 pass through unchanged; several substitutes (101, 102, 105) point into
            // this range.
            if (shapeId is >= 101 and <= 106)
                return shapeId;
            if (Array.IndexOf(VerifiedFullActionBeastShapes, shapeId) >= 0)
                return shapeId;

            // 服务端库里大量 NPC 脚本 ID 在当前 WDF/动作覆盖中没有完整 16 方向数据。
            // 播放层必须继续打开角色、摆设与技能脚本，并使用同一类已实测完整的安全替代体；
            // 只有确无替代时才降级为站立。
            // 优先按角色名分类选替代（孩童→小正太、女童→丫鬟、军官→天兵……），
            // 仅对名称无法分类的 ID 走取模兜底。
            if (!string.IsNullOrWhiteSpace(actorName))
            {
                // Only shapes that no earlier rule claimed reach the name match. A name that
                // matches no keyword returns 0 and falls through to the rules below.
                var byName = ResolveSubstituteByActorName(actorName);
                if (byName > 0) return byName;
            }

            // Unclaimed ids 2000..2500 pick one of the first four beast shapes by id mod 4: 2010 →
            // index 2 → 2038.
            if (shapeId is >= 2000 and <= 2500)
                return VerifiedFullActionBeastShapes[Math.Abs(shapeId) % 4];
            // Zero and negative ids end here, which also keeps the Math.Abs below away from
            // int.MinValue.
            if (shapeId <= 0)
                return 1;

            // The last resort spreads all remaining ids over three shapes by id mod 3: 3500 leaves
            // 2 → 11, and 150 leaves 0 → 1.
            return (Math.Abs(shapeId) % 3) switch
            {
                0 => 1,
                1 => 2,
                _ => 11,
            };
        }

        /// <summary>
        /// 按角色名对 NPC 替代体做分类解析（优先于取模兜底）。
        /// 返回 ≤0 表示名称无法分类。
        /// 取模兜底作为 name 不命中的最后保险。
        /// </summary>
        private static int ResolveSubstituteByActorName(string actorName)
        {
            // Keyword groups are checked in order and the first match wins, so specific words must
            // stay above broader ones. "狐仙女" hits the "仙女" group (11) before the "狐" group (7),
            // and "龙太子" hits "太子" (10) before "龙" (2038).
            var n = actorName.Trim();
            // Whitespace-only names return 0 here even when a caller has not filtered them out.
            if (n.Length == 0) return 0;

            // 1. 孩童 / 童子 / 幼年
            if (ContainsAny(n, "女童", "丫鬟", "丫头", "小妹", "女娃")) return 102; // 丫鬟
            // "小妹" has already been caught as 102 by the line above, before the broader "妹" in the
            // female group below can match it.
            if (ContainsAny(n, "孩童", "娃娃", "小童", "童子", "幼童", "儿童", "孩子", "宝宝", "童儿")) return 101; // 小正太

            // 2. 仙 / 神（含仙女、花灵等）
            if (ContainsAny(n, "仙女", "仙子", "娘娘", "菩萨", "圣女", "嫦娥", "玉女", "织女", "花仙", "神女")) return 11; // 仙女
            if (ContainsAny(n, "彩娥", "精灵", "蝶", "花灵", "灵女", "桃夭")) return 12;

            // 3. 妖 / 狐 / 魅
            if (ContainsAny(n, "魔女", "妖女", "狐", "魅", "妖姬")) return 7;

            // 4. 女性角色
            if (ContainsAny(n, "侠女", "女将", "女弟子", "女侠")) return 4; // 侠女
            // Single characters such as "女", "姐" and "母" make this a wide net. Any unmatched name
            // containing them stops here, so the groups below never see such names.
            if (ContainsAny(n, "姑娘", "女子", "少女", "小姐", "夫人", "大娘", "婆婆", "妇人", "妹", "姐", "萍", "母", "姨", "女")) return 3;

            // 5. 军官 / 武将 / 守卫 / 护卫
            if (ContainsAny(n, "天将", "将军", "副将", "天兵", "守卫", "护卫", "侍卫", "门神", "武官", "天王", "元帅", "战神")) return 9; // 天兵
            if (ContainsAny(n, "壮汉", "大汉", "大叔", "魔王", "猛将", "屠夫", "铁匠", "山贼", "强盗", "大力", "恶霸", "头领")) return 5;
            if (ContainsAny(n, "虎", "熊", "巨汉", "豪杰")) return 6;

            // 6. 书童 / 童生 / 和尚 / 太子 / 公子
            if (ContainsAny(n, "小和尚", "和尚", "沙弥", "少年", "学徒", "书童", "太子", "公子", "童生")) return 10;

            // 7. 剑客 / 侠客 / 道士 / 捕快 / 镖师
            if (ContainsAny(n, "剑客", "侠客", "少侠", "道士", "刀客", "捕快", "镖师", "弟子")) return 2; // 剑侠客

            // 8. 猴 / 大圣
            if (ContainsAny(n, "大圣", "猴", "悟空", "灵明")) return 3128; // 猴

            // 9. 瑞兽 / 神龙
            if (ContainsAny(n, "瑞兽", "麒麟", "神兽")) return 3259; // 瑞兽
            // Any name containing 龙, 凤 or 蛟 that no earlier group matched ends here.
            if (ContainsAny(n, "龙", "凤", "蛟")) return 2038; // 神龙

            // 10. 妖怪
            if (ContainsAny(n, "妖", "魔", "精", "怪")) return 2061; // 妖怪

            // 11. 野兽
            if (ContainsAny(n, "兽", "灵", "狼", "蛇", "鸟", "鼠", "马", "鹿", "鹤", "龟", "鱼", "犬", "猫")) return 2001; // 小怪

            // 12. 普通人 / NPC 官员
            if (ContainsAny(n, "书生", "先生", "老板", "掌柜", "皇帝", "李世民", "老爷", "员外", "大夫", "郎中", "百姓", "村民", "看客", "游客", "路人", "长老", "大师", "官")) return 1; // 书生

            // A return of 0 tells ResolveSubstituteFullActionShape to continue with its id-based
            // fallbacks.
            return 0;
        }

        /// <summary>
        /// Ordinal substring test over the keywords in order, returning on the first hit; an empty
        /// keyword list gives false.
        /// </summary>
        private static bool ContainsAny(string text, params string[] keywords)
        {
            for (int i = 0; i < keywords.Length; i++)
            {
                if (text.Contains(keywords[i], StringComparison.Ordinal))
                    return true;
            }

            return false;
        }

        // ─────────────────────────────────────────────────────────
        // Official magic graph fallback (Magic_s.txt 对齐)
        //
        // Evidence: Program/magicpic/Magic_s.txt
        //   514=1,回合计时准备,0,0,0,DELAY 116
        //   1091=1,回合计时准备,0,0,0,DELAY 116
        //   5041=1,回合计时准备,0,0,0,DELAY 116
        //
        // Our resources exist under package 01 (dir=34 shape=1001):
        //   png key kalamita_extract_img_pkg01.wdf:0700000020060001001AAA.../00000
        //   sp  key kalamita_extract_sp_pkg01.wdf:0700000020060001001AAA.../00010
        // Therefore fallback (514/1091/5041) -> magicId 1001.
        // ─────────────────────────────────────────────────────────

        /// <summary>
        /// Official fallback mapping for magic graphs that are missing in the current extracted WDFs.
        ///
        /// Important: this mapping is derived from official/3.9.7 `ini/Magic_s.txt` and
        /// must not be hardcoded per action id.
        /// </summary>
        public static readonly System.Collections.Generic.IReadOnlyDictionary<int, int> OfficialMagicFallbackMap =
            new System.Collections.Generic.Dictionary<int, int>
            {
                // From 小提示: Skill_s.txt / magicpic/Magic_s.txt
                [514] = 1001,
                [1091] = 1001,
                [5041] = 1001,
            };

        /// <summary>
        /// Only the three listed magic ids have a fallback. Any other id returns false with
        /// fallbackMagicId set to 0.
        /// </summary>
        public static bool TryResolveOfficialMagicFallback(int magicId, out int fallbackMagicId) =>
            OfficialMagicFallbackMap.TryGetValue(magicId, out fallbackMagicId);

        /// <summary>
        /// String form: the raw id is trimmed and parsed as an invariant integer, so " 514 " yields
        /// "1001". Blank, non-numeric or unmapped input returns false with an empty string.
        /// </summary>
        public static bool TryResolveOfficialMagicFallback(string rawMagicId, out string fallbackMagicId)
        {
            if (!string.IsNullOrWhiteSpace(rawMagicId) &&
                int.TryParse(rawMagicId.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed) &&
                OfficialMagicFallbackMap.TryGetValue(parsed, out var mapped))
            {
                fallbackMagicId = mapped.ToString(CultureInfo.InvariantCulture);
                return true;
            }

            fallbackMagicId = string.Empty;
            return false;
        }

        // ─────────────────────────────────────────────────────────
        // Official Emote variant mapping (RTEmote.java 对齐)
        //
        // Evidence: original_imgmagic/.../dudu_cnd_s.jar RTEmote.ctor
        //   type=0 (NPC):
        //     0->10 空 | 1->3 血 | 2->0 防 | 3->3 蓝 | 4->3 怒/道
        //     5->0 毒 | 6->0 躲 | 7->3 药 | 8->0 护 | 9->2 咒
        //     10->0 闪 | 11->2 慢 | 12->4 乱 | 13-20->3
        //     617-618->3
        //   type=1 (Player):
        //     0->10 | 1->3 | 2->2 | 3+ 未覆盖（仍用原值，数据驱动由上层补格子）
        // Source shared mapping: test/tools/legacy_map_shape_tools/common.cjs `NPC_EMOTE_ATTR_MAP`.
        // ─────────────────────────────────────────────────────────
        public static readonly System.Collections.Generic.IReadOnlyDictionary<int, int> NpcEmoteAttrMap =
            new System.Collections.Generic.Dictionary<int, int>
            {
                [0] = 10, [1] = 3, [2] = 0, [3] = 3, [4] = 3,
                [5] = 0, [6] = 0, [7] = 3, [8] = 0, [9] = 2,
                [10] = 0, [11] = 2, [12] = 4, [13] = 3, [14] = 3,
                [15] = 3, [16] = 3, [17] = 3, [18] = 3, [19] = 3, [20] = 3,
                [617] = 3, [618] = 3,
            };

        /// <summary>
        /// Identical to the NPC map except that raw 2 maps to 2 instead of 0.
        /// </summary>
        public static readonly System.Collections.Generic.IReadOnlyDictionary<int, int> CharEmoteAttrMap =
            new System.Collections.Generic.Dictionary<int, int>
            {
                [0] = 10, [1] = 3, [2] = 2, [3] = 3, [4] = 3,
                [5] = 0, [6] = 0, [7] = 3, [8] = 0, [9] = 2,
                [10] = 0, [11] = 2, [12] = 4, [13] = 3, [14] = 3,
                [15] = 3, [16] = 3, [17] = 3, [18] = 3, [19] = 3, [20] = 3,
                [617] = 3, [618] = 3,
            };

        /// <summary>
        /// Covers only raw values 0..2; higher values pass through unchanged in
        /// ResolveOfficialEmoteAttr.
        /// </summary>
        public static readonly System.Collections.Generic.IReadOnlyDictionary<int, int> PlayerEmoteAttrMap =
            new System.Collections.Generic.Dictionary<int, int>
            {
                [0] = 10, [1] = 3, [2] = 2,
            };

        /// <summary>
        /// Player takes precedence over character, and character over NPC; when neither player nor
        /// character is set, the NPC map is used. A raw value absent from the chosen map is
        /// returned as is. Raw 2 gives 2 for a player or character and 0 for an NPC, and raw 5
        /// stays 5 for a player but becomes 0 for a character.
        /// </summary>
        public static int ResolveOfficialEmoteAttr(bool isNpc, bool isChar, bool isPlayer, int rawAttr)
        {
            if (isPlayer)
                return PlayerEmoteAttrMap.TryGetValue(rawAttr, out var playerAttr) ? playerAttr : rawAttr;
            if (isChar)
                return CharEmoteAttrMap.TryGetValue(rawAttr, out var charAttr) ? charAttr : rawAttr;
            return NpcEmoteAttrMap.TryGetValue(rawAttr, out var npcAttr) ? npcAttr : rawAttr;
        }

        // ─────────────────────────────────────────────────────────
        // Official Word color mapping (LyricBar / word command)
        //
        // Evidence:
        // - Java lyricBar.showWord():
        //   - n < 0 -> red text; else red text + blue outline
        // - Effect_Word.ts: EffectWord.SetColor1(int) hardcodes:
        //     switch (color) { 0..4 RGB }
        //   so "#W/#V/#R/#Y/#B" are *named aliases* to color numbers, not WDF palette ids.
        //
        // We map these named aliases into an RGB int so both middle-end scripts and
        // downstream Web UI can stay deterministic and React-friendly.
        // ─────────────────────────────────────────────────────────
        // 键不区分大小写，对齐官方 EffectWord.SetColor1 的 switch 语义。
        // 未知色名（如 "#z"）返回 false、rgb 置 0，由调用方启用默认白色。
        public static readonly string[] OfficialFontList =
        {
            "宋体",
            "黑体",
            "楷书",
            "幼圆",
            "汉仪柏青体简",
            "汉仪魏碑简"
        };
        /// <summary>
        /// The comparer makes keys match case-insensitively, so "#w" finds "#W". Values are six hex
        /// digits that are parsed later as RGB.
        /// </summary>
        public static readonly System.Collections.Generic.IReadOnlyDictionary<string, string> OfficialWordColorMap =
            new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["#W"] = "ffffff",
                ["#V"] = "ff9900",
                ["#R"] = "ff0000",
                ["#Y"] = "ffff00",
                ["#B"] = "00ccff",
                ["#G"] = "00ff00",
                ["#K"] = "000000",
            };

        /// <summary>
        /// Tries formats in this order: named alias, "#c" plus six hex digits, "#RRGGBB", "0x" hex,
        /// then plain decimal. rgb starts at 0 and stays 0 on failure, because TryParse also writes
        /// 0 when it fails.
        /// </summary>
        public static bool TryResolveOfficialWordColorRgb(string rawColor, out int rgb)
        {
            rgb = 0;
            if (string.IsNullOrWhiteSpace(rawColor)) return false;
            var trimmed = rawColor.Trim();
            // "#Y" → "ffff00" → 16776960. The "#c" form needs at least 8 characters, so "#cafe12"
            // (7) is read by the "#RRGGBB" branch as hex cafe12, while "#c00ff00x" reads only
            // 00ff00 and ignores the tail.
            if (OfficialWordColorMap.TryGetValue(trimmed, out var hex))
                return int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb);
            // 规范化 #c000000（8 字符色码）→ RGB
            if (trimmed.StartsWith("#c", StringComparison.OrdinalIgnoreCase) && trimmed.Length >= 8)
                return int.TryParse(trimmed.AsSpan(2, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb);
            // 7 字符色码 #RRGGBB
            if (trimmed.StartsWith("#", StringComparison.Ordinal) && trimmed.Length == 7)
                return int.TryParse(trimmed.AsSpan(1, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb);
            // 0x 前缀的十六进制色码
            if (trimmed.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return int.TryParse(trimmed.AsSpan(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb);
            // Reached only when no prefix matched, so "65280" parses as decimal 65280, which is
            // green.
            return int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out rgb);
        }

        /// <summary>
        /// 复制官方编剧工具 CMD_RE_* ActionCode / Smgr：未填 oper 的角色、场景与重复实例必须补官方默认。
        /// 依据 大试剑冲院二_007_Smgr.txt：NPC/CHAR/PLAYER/GROUP_NPC=MOVE；SCENE=MOVE_TO；LVJING=REMOVE。
        /// </summary>
        public static string ResolveDefaultOper(MovieScriptCommandKind kind, string oper)
        {
            // A non-blank oper always wins and is normalized to trimmed upper case (" move " →
            // "MOVE"). Only blank ones get the kind's default, and kinds without a default get an
            // empty string.
            if (!string.IsNullOrWhiteSpace(oper))
                return oper.Trim().ToUpperInvariant();
            return kind switch
            {
                MovieScriptCommandKind.Npc or MovieScriptCommandKind.Char or MovieScriptCommandKind.Player
                    or MovieScriptCommandKind.GroupNpc => "MOVE",
                MovieScriptCommandKind.Scene => "MOVE_TO",
                MovieScriptCommandKind.SceneLvJing => "REMOVE",
                _ => string.Empty,
            };
        }

        public static float NormalizeOfficialAlpha(int rawAlpha)
        {
            // Examples: 128 → 0.5, 300 → 1 (clamped), −5 → 0.
            return Math.Clamp(rawAlpha / (float)DefaultAlphaRaw, 0f, 1f);
        }

        /// <summary>
        /// Accepts three forms: an integer on the 0..256 scale, a decimal fraction in [0, 1]
        /// written with a dot, or any other number divided by 256. Blank or unparseable input
        /// returns defaultAlpha clamped to [0, 1].
        /// </summary>
        public static float NormalizeOfficialAlpha(string rawAlpha, float defaultAlpha = 1f)
        {
            if (string.IsNullOrWhiteSpace(rawAlpha))
                return Math.Clamp(defaultAlpha, 0f, 1f);

            var trimmed = rawAlpha.Trim();
            // Integers always use the 256 scale, so "1" becomes 1/256, not full opacity, while
            // "1.0" becomes 1.0.
            if (int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v))
                return NormalizeOfficialAlpha(v);

            // Strings such as "NaN" or "Infinity" parse as doubles, but IsFinite rejects them and
            // they fall to the default.
            if (double.TryParse(trimmed, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) && double.IsFinite(d))
            {
                // The dot check decides the scale. "0.5" is used as 0.5; "128.0" is outside [0, 1]
                // and gives 0.5; "1.5" gives about 0.006; "1e2" has no dot and gives 100/256 ≈
                // 0.39.
                if (trimmed.Contains('.', StringComparison.Ordinal) && d is >= 0d and <= 1d)
                    return (float)d;
                return Math.Clamp((float)(d / DefaultAlphaRaw), 0f, 1f);
            }

            return Math.Clamp(defaultAlpha, 0f, 1f);
        }

        /// <summary>
        /// Builds a word background key under the same root as the OfficialWordBck keys above. A
        /// bck that already starts with "wdf/" is returned as is; otherwise bckPath is prepended
        /// unless bck already begins with it. For example, bckPath "wzife\qitan\jinyuye" with bck
        /// "jinyuye1.png" yields OfficialWordBckJinyuye1Key.
        /// </summary>
        public static string NormalizeWordBckAssetKey(string bckPath, string bck)
        {
            var normalizedPath = NormalizeSlashSegments(bckPath);
            var normalizedBck = NormalizeSlashSegments(bck);
            // An empty bck yields an empty key even when bckPath is set.
            if (normalizedBck.Length == 0)
                return string.Empty;
            if (normalizedBck.StartsWith("wdf/", StringComparison.OrdinalIgnoreCase))
                return normalizedBck;

            // The prefix test keeps a bck that already contains its path from getting it twice, so
            // "wzife/qitan/jinyuye/jinyuye1.png" with that same path gives the same key as above.
            var combined = normalizedPath.Length > 0 &&
                           !normalizedBck.StartsWith(normalizedPath + "/", StringComparison.OrdinalIgnoreCase)
                ? $"{normalizedPath}/{normalizedBck}"
                : normalizedBck;
            return $"wdf/补充资源/电影UI/{combined}";
        }

        /// <summary>
        /// Beast shapes that ResolveSubstituteFullActionShape returns unchanged. Only the first
        /// four entries are candidates for the 2000..2500 modulo pick, so their order matters.
        /// </summary>
        private static readonly int[] VerifiedFullActionBeastShapes =
        {
            2001,
            2006,
            2038,
            2061,
            3128,
            3259
        };

        // 仅在长时间录制中验证动作表存在、但仍有动画帧缺失时保留少量显式代换。
        // 所有映射目标均由“有效 GIF/序列 + 玩家立绘 PNG”双向检查过，不再使用裸
        // actionRenderer null 判定固件或伪造动作序列。
        private static readonly IReadOnlyDictionary<int, int> ExplicitSparseShapeSubstitutes =
            new Dictionary<int, int>
            {
                [202] = 2,          // 顽猴
                [204] = 4,          // 雪女
                [206] = 6,          // 黑卫
                [210] = 10,         // 剑侠客男
                [3001] = 1,         // 虫怪
                [3002] = 2,         // 小地鼠
                [3003] = 2,         // 土拨鼠
                [3004] = 3,         // 小老鼠
                [3005] = 1,         // 蜈蚣虫
                [3006] = 3,         // 小天狗
                [3007] = 1,         // 飞飞虫
                [3018] = 5,         // 灵童子
                [3019] = 2,         // 灵女魂
                [3020] = 1,         // 飞天魔女
                [3022] = 1,         // 半人半鱼
                [3028] = 2,         // 孤寡老人
                [3029] = 3,         // 接生婆
                [3030] = 1,         // 胖乞丐
                [3035] = 2,         // 小蜘蛛
                [3037] = 1,         // 飞王
                [3061] = 11,        // 众神
                [3084] = 9,         // 天将官
                [3129] = 4,         // 玄武（性别待确认）
                [3136] = 101,       // 单身儿童
                [5636] = 2001,      // 贝贝兽
                [19058] = 10,       // 当家和尚
                [19059] = 10,       // 当家和尚
                [19060] = 10,       // 当家和尚
                [19061] = 10,       // 当家和尚
                [109] = 105,        // 小学生
                [514] = 2001,       // 风魔灵
                [2630] = 2061,      // 噬心妖魔
                [2652] = 2061,      // 操纵木偶
                [3074] = 2038,      // 黄龙
                [3119] = 2001,      // 珍珠鸡
                [3142] = 2061,      // 玉面猿
                [3170] = 1,         // 天界生灵
                [3175] = 2001,      // 雪雕
                [3319] = 1,         // 牛妖后
                [3341] = 1,         // 京剧大师
                [3807] = 1,         // 铜头铁臂人
                [5041] = 2001,      // 噬灵兽
                [5619] = 2001,      // 蝴蝶精
                [5655] = 2038,      // 黑鳞
                [5658] = 2001,      // 色魔鬼
                [5660] = 2001,      // 金怪鱼
                [5791] = 2001,      // 冰蛛精
                [5877] = 12,        // 海马精
                [7027] = 102,       // 魔界小妹妹
                [18163] = 2001,     // 老狡狐
                [18297] = 2001,     // 伤心的灵魂
                [18412] = 2001,     // 大海龙头
                [18669] = 2001,     // 爬灵球
                [18777] = 2001,     // 熊三怪
                [18850] = 2038,     // 小白燕
            };

        // 本机按 MoCha.toc 实际去重 64 份 dudu_cnd_s.jar 覆盖校验
        // 的方向全集序列。
        private static readonly HashSet<int> VerifiedFullActionHeroShapes =
            new() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 201, 203, 205, 207, 208, 209, 211, 212 };

        /// <summary>
        /// Applies the same two "minus 500" rules as ResolveSubstituteFullActionShape, then a fixed
        /// 4134..4139 range, then a one-step alias lookup; any other shape is returned unchanged.
        /// Examples: 2600 → 2100, 2508 → 2508, 14750 → 14250, 3110 → 3101.
        /// </summary>
        public static int RemapOfficialPhotoShape(int shape)
        {
            if (shape is > 2500 and < 3000)
                return shape == 2508 ? shape : shape - 500;

            if (shape is >= 12000 and < 17000)
                return shape % 1000 >= 500 ? shape - 500 : shape;

            // 4134..4139 统一使用 4136 形象。
            if (shape is >= 4134 and <= 4139)
                return 4136;

            return OfficialPhotoAliasMap.TryGetValue(shape, out var remapped) ? remapped : shape;
        }

        /// <summary>
        /// Looked up only once, so a target that was itself a key would not be followed any
        /// further.
        /// </summary>
        private static readonly IReadOnlyDictionary<int, int> OfficialPhotoAliasMap =
            new Dictionary<int, int>
            {
                [2003] = 2004,
                [3109] = 3101, [3110] = 3101,
                [3114] = 3106,
                [3115] = 3102, [3116] = 3102,
            };

        // ─────────────────────────────────────────────────────────
        // 官方 Event_s.txt 坐骑映射（KalamitaRender.GetRideName 同源）
        //
        // 证据：`databin/Event_s.txt`、`kalamita_render_mod_src/model/kalamita/KalamitaRender.cs`
        // GetRideName / 待处理补丁点标记
        //
        // 调用关系：CartoonLoader.ABDrawItem 对每个角色调
        //   int ride = gr.RTL.GetAD(A.Shape, A.ShapeRide, A.Ride);
        // 这里 A.Ride 是装备/脚本填的 ride 码，A.ShapeRide 是角色自带覆盖。
        // 返回值非 0 则后续播控坐骑贴图；为 0 则按角色自身动作走。
        // ─────────────────────────────────────────────────────────
        public static readonly IReadOnlyDictionary<int, int> CommonRideMap = new Dictionary<int, int>
        {
            [0] = 0, [1] = 500, [2] = 501, [5] = 800, [6] = 556,
            [7] = 804, [8] = 805, [9] = 807, [10] = 808, [11] = 803, [12] = 802,
            [13] = 604, [14] = 538, [15] = 533,
        };

        public static readonly IReadOnlyDictionary<int, int> RenRideMap = new Dictionary<int, int>
        {
            [3] = 504, [4] = 505,
        };

        public static readonly IReadOnlyDictionary<int, int> MoRideMap = new Dictionary<int, int>
        {
            [3] = 506, [4] = 507,
        };

        public static readonly IReadOnlyDictionary<int, int> XianRideMap = new Dictionary<int, int>
        {
            [3] = 502, [4] = 503,
        };

        /// <summary>
        /// Common ride codes win regardless of the actor. Only codes missing from the common table
        /// (3 and 4 here) depend on the actor's category, and any other code is returned unchanged.
        /// Examples: shape 30 → 6 → MoRideMap, ride 3 → 506; shape 210 → 10 → XianRideMap, ride 4 →
        /// 503; ride 16 → 16.
        /// </summary>
        public static int ResolveOfficialRideShape(int actorShape, int rideKey)
        {
            if (CommonRideMap.TryGetValue(rideKey, out var common))
                return common;

            // ShapeSet 归一化：1..72 → 1..12；201..272 → 1..12；其余 >200 的 shape 减 200。
            var normalized = actorShape;
            // Shapes 73..200, 0 and negatives are left as they are and so fall into XianRideMap.
            // Shapes above 272 just drop 200, e.g. 301 → 101.
            if (normalized is >= 1 and <= 72)
                normalized = ((normalized - 1) % 12) + 1;
            else if (normalized is >= 201 and <= 272)
                normalized = ((normalized - 201) % 12) + 1;
            else if (normalized > 200)
                normalized -= 200;

            // Normalized 1..4 use RenRideMap, 5..8 use MoRideMap, and everything else uses
            // XianRideMap.
            IReadOnlyDictionary<int, int> categoryMap =
                normalized is >= 1 and <= 4 ? RenRideMap :
                normalized is >= 5 and <= 8 ? MoRideMap : XianRideMap;

            return categoryMap.TryGetValue(rideKey, out var mapped) ? mapped : rideKey;
        }

        public static readonly IReadOnlyDictionary<int, int> OfficialSceneMapAliases =
            new Dictionary<int, int>
            {
                [1291] = 1259,
                [1292] = 1258,
                [1539] = 1001,
                [2129] = 1580,
                [2131] = 1110,
            };

        /// <summary>
        /// A single lookup; ids not in the alias table, such as 1259 itself, are returned
        /// unchanged.
        /// </summary>
        public static int ResolveOfficialSceneMapAlias(int sceneId)
        {
            return OfficialSceneMapAliases.TryGetValue(sceneId, out var alias) ? alias : sceneId;
        }

        /// <summary>
        /// Combines a path and file name into an extension-free catalog key. With path "music" and
        /// file "music\music\scene\42.ogg", the file becomes "music/music/scene/42" and is stripped
        /// to "music/scene/42". Because that already starts with "music/", the path is not
        /// prepended and the key stays "music/scene/42".
        /// </summary>
        public static string AudioPathToCatalogEventKey(string path, string filename)
        {
            var normalizedPath = NormalizeSlashSegments(path);
            var normalizedFile = NormalizeSlashSegments(filename);
            if (normalizedFile.Length > 0)
            {
                // Only the first matching extension is removed, so "a.ogg.wav" loses ".wav" and
                // keeps ".ogg".
                foreach (var extension in AudioFileExtensions)
                {
                    if (!normalizedFile.EndsWith(extension, StringComparison.OrdinalIgnoreCase)) continue;
                    // TrimEnd drops a slash left behind when the name was a directory plus a bare
                    // extension, e.g. "x/.ogg" → "x".
                    normalizedFile = normalizedFile[..^extension.Length].TrimEnd('/');
                    break;
                }
            }
            // Both parts are stripped before joining, so the duplicate-path test below compares
            // like with like.
            normalizedPath = StripOfficialAudioRootPrefix(normalizedPath);
            normalizedFile = StripOfficialAudioRootPrefix(normalizedFile);
            string joined;
            // When either part is empty, the other part alone is the key.
            if (normalizedPath.Length == 0)
            {
                joined = normalizedFile;
            }
            else if (normalizedFile.Length == 0)
            {
                joined = normalizedPath;
            }
            else if (normalizedFile.Equals(normalizedPath, StringComparison.OrdinalIgnoreCase)
                     || normalizedFile.StartsWith(normalizedPath + "/", StringComparison.OrdinalIgnoreCase))
            {
                // A file that already repeats the path is used on its own, so the path is not
                // doubled.
                joined = normalizedFile;
            }
            else
            {
                joined = normalizedPath + "/" + normalizedFile;
            }
            // 路径与文件名都可能个别带 sound/ 或 music/music 前缀；再剥一次得到 catalog 键（如 music/scene/42）。
            joined = StripOfficialAudioRootPrefix(NormalizeSlashSegments(joined));
            return joined;
        }

        /// <summary>
        /// Resolution order: an explicit AudioEventKey, then a key built from Path and Filename,
        /// then, for MUSIC commands, a positive SceneID as "music/scene/{id}"; otherwise an empty
        /// string. Null args also give an empty string.
        /// </summary>
        public static string ResolveAudioCatalogEventKey(MovieScriptCommandKind kind, IReadOnlyDictionary<string, string> args)
        {
            if (args == null) return string.Empty;

            // Prefer movie-cue CAT key when present.
            if (args.TryGetValue("AudioEventKey", out var catKey) && !string.IsNullOrWhiteSpace(catKey))
                return StripOfficialAudioRootPrefix(NormalizeSlashSegments(catKey));

            // A missing key leaves path or filename null, which NormalizeSlashSegments treats as
            // empty.
            args.TryGetValue("Path", out var path);
            args.TryGetValue("Filename", out var filename);

            var fromPath = AudioPathToCatalogEventKey(path, filename);
            if (!string.IsNullOrEmpty(fromPath))
                return fromPath;

            // Package 档含 music\music\scene\42.ogg 等；部分脚本只给 MUSIC SceneID 不给 Path（如 108 序列 34）。
            if (kind == MovieScriptCommandKind.Music &&
                args.TryGetValue("SceneID", out var sidRaw) &&
                int.TryParse(sidRaw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var sid) &&
                sid > 0)
            {
                // SceneID "42" yields "music/scene/42", the same key the Path/Filename route
                // produces for that file. Zero, negative or non-numeric ids fall through to the
                // empty result.
                return $"music/scene/{sid}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds an overlay key and reports its kind: "ogv" for video, "tcp" for everything else.
        /// assetKind stays empty only when the file name is blank, and then the key is empty too.
        /// </summary>
        public static string NormalizeOverlayAssetKey(string path, string filename, out string assetKind)
        {
            assetKind = string.Empty;
            var normalizedPath = NormalizeSlashSegments(path);
            var normalizedFile = NormalizeSlashSegments(filename);
            if (normalizedFile.Length == 0) return string.Empty;

            // Keys already rooted at "wdf/" are kept verbatim, with the kind taken from the
            // extension alone.
            if (normalizedFile.StartsWith("wdf/", StringComparison.OrdinalIgnoreCase))
            {
                assetKind = normalizedFile.EndsWith(".ogv", StringComparison.OrdinalIgnoreCase) ? "ogv" : "tcp";
                return normalizedFile;
            }

            // Official overlay/top/Matn **.itfs** may use `addon\...\*.ogv` (or plain `*.ogv`); atlas bytes are
            // `wdf/补充资源/电影视频/...`.ogv, not 电影动画/....ogv (404). MP4 in scripts maps to same .ogv basename.
            var composite = normalizedPath.Length > 0 && !normalizedFile.StartsWith(normalizedPath + "/", StringComparison.OrdinalIgnoreCase)
                ? $"{normalizedPath}/{normalizedFile}"
                : normalizedFile;
            if (composite.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase)
                || composite.EndsWith(".ogv", StringComparison.OrdinalIgnoreCase))
            {
                assetKind = "ogv";
                // ".mp4" and ".ogv" are both four characters, so removing four leaves the stem:
                // "addon/intro.mp4" becomes "addon/intro" before ".ogv" is appended under the
                // video root.
                var stem = composite[..^4];
                return "wdf/补充资源/电影视频/" + stem + ".ogv";
            }

            // This branch and the code after it both put the file under the animation root with
            // kind "tcp", so any non-video extension, or none at all, ends the same way.
            if ((composite.EndsWith(".tcp", StringComparison.OrdinalIgnoreCase) || composite.EndsWith(".sp", StringComparison.OrdinalIgnoreCase) || composite.EndsWith(".was", StringComparison.OrdinalIgnoreCase)))
            {
                assetKind = "tcp";
                return "wdf/补充资源/电影动画/" + composite;
            }
            assetKind = "tcp";
            return "wdf/补充资源/电影动画/" + composite;
        }

        /// <summary>
        /// Trims the input, turns backslashes into slashes, collapses runs of slashes and trims
        /// slashes from both ends: " \a\\b\ " → "a/b". Null or whitespace gives "", so callers
        /// always get a non-null string.
        /// </summary>
        private static string NormalizeSlashSegments(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return string.Empty;
            var s = raw.Trim().Replace('\\', '/');
            // One pass of Replace turns "///" into "//", hence the loop until no pair remains.
            while (s.Contains("//", StringComparison.Ordinal))
                s = s.Replace("//", "/", StringComparison.Ordinal);
            return s.Trim('/');
        }

        /// <summary>
        /// AudioPathToCatalogEventKey checks these in this order and stops at the first match.
        /// </summary>
        private static readonly string[] AudioFileExtensions = { ".fsb", ".fev", ".wav", ".mp3", ".ogg" };

        /// <summary>
        /// 与运行时 IStaticAssetCatalogService 的逻辑 key 对齐：剥掉 package 自带的重复前缀。
        ///
        /// 包内 BGM：<c>music\music\scene\42.ogg</c>；Path 常省略第一个 <c>music\</c>，仅文件名带两段前缀。
        /// 合成 key 易出现 <c>music/music/scene/42</c>，目录里只有 <c>music/scene/42.ogg</c>。
        ///
        /// 例行剧场 <c>sound\music\…</c> → 合成后曾得到 <c>music/sound/music/…</c>；必须先剥 SOUND_ROOT 再只把 music 压成 music/music。
        /// </summary>
        private static string StripOfficialAudioRootPrefix(string value)
        {
            // Strips at most one "sound/" and then one doubled "music/music" level, in that order.
            // So "sound/music/music/scene/42" → "music/scene/42", while "music/music/music/x" only
            // becomes "music/music/x". Input must not be null; every caller passes
            // NormalizeSlashSegments output.
            if (value.Length == 0) return string.Empty;
            // A bare "sound" is the root itself and yields an empty key.
            if (value.Equals("sound", StringComparison.OrdinalIgnoreCase)) return string.Empty;
            if (value.StartsWith("sound/", StringComparison.OrdinalIgnoreCase))
                value = value["sound/".Length..];
            // "music/music" alone collapses to "music".
            if (value.Equals("music/music", StringComparison.OrdinalIgnoreCase)) return "music";
            if (value.StartsWith("music/music/", StringComparison.OrdinalIgnoreCase))
                value = "music/" + value["music/music/".Length..];
            return value.Trim('/');
        }
    }
}
