/*
 * Holds pixel, frame and timing constants for dialogue windows, face portraits and balloon
 * sprites, plus pure functions that derive rectangles, nine-patch margins, animation frames and
 * durations from them. No state is kept, and every method depends only on its arguments and these
 * constants. Time is counted in frames at a fixed 60 per second.
 */
using System;

namespace Lordemex.SharedLogic.ContentProcess
{
    /// <summary>内容视觉/演示的基底常量与公式；消费端皆引用此类、不自写数值。</summary>
    public static class ContentPresentationConstants
    {
        // ---- 对白底框 ----------------------------------------------------------
        public const int MovieBackW = 100;
        public const int MovieBackH = 200;
        public const int MovieBackStretchRow = 80;

        // ---- 常规窗口 ----------------------------------------------------------
        public const int WindowBackW = 71;
        public const int WindowBackH = 68;
        public const int WindowBackStretch = 33;

        // ---- 消息框 ------------------------------------------------------------
        public const int MessagePadding = 12;
        public const int MessageLinesHeight = 144;
        public const int MessageWindowMinH = 168;
        public const int MessageBackOffsetY = 12;

        public const int MovieWindowFromBottom = 100;
        public const int MessageNameOverlap = 6;

        // ---- 头像入场 ----------------------------------------------------------
        public const int FaceSlideFrom = 20;
        public const int FaceSlideFrames = 15;
        public const int FaceOpaque = 255;

        // ---- 气泡 --------------------------------------------------------------
        public const int BalloonCell = 32;
        public const int BalloonSpeed = 8;
        public const int BalloonWait = 12;
        public const int BalloonFramesPerRow = 8;
        public const int BalloonRows = 10;
        public const int BalloonOriginX = 16;
        public const int BalloonOriginY = 32;

        // ---- 节拍：统一 60Hz ---------------------------------------------------
        public const int FramesPerSecond = 60;

        /// <summary>由拉伸区范围求九宫格四边距。</summary>
        public static (int Left, int Top, int Right, int Bottom) NinePatchFromRanges(int w, int h, int xf, int xl, int yf, int yl)
        {
            // Each stretch range is at least one pixel long, so equal first and last values still
            // stretch a single column or row. For MovieBack (100×200, x 50..50, y 80..80) this
            // gives margins (50, 80, 49, 119). For WindowBack (71×68, 33..33) it gives (33, 33,
            // 37, 34).
            int colLen = Math.Max(1, xl - xf);
            int rowLen = Math.Max(1, yl - yf);
            return (xf, yf, w - xf - colLen, h - yf - rowLen);
        }

        public static (int L, int T, int R, int B) MovieBackMargins =>
            NinePatchFromRanges(MovieBackW, MovieBackH, 50, 50, MovieBackStretchRow, MovieBackStretchRow);
        public static (int L, int T, int R, int B) WindowBackMargins =>
            NinePatchFromRanges(WindowBackW, WindowBackH,
                WindowBackStretch, WindowBackStretch, WindowBackStretch, WindowBackStretch);
        /// <summary>宽取屏宽的 68%。</summary>
        public static int MessageWindowWidth(int screenW) => (int)(screenW * 0.68);
        public static (int X, int Y, int W, int H) MessageWindowRect(int screenW, int screenH,
            string pos, int faceH, int contentH)
        {
            int w = MessageWindowWidth(screenW);
            // Height never drops below 168; content 100 gives 100 + 24 = 124, which is then raised
            // to 168.
            int h = Math.Max(MessageWindowMinH, contentH + MessagePadding * 2);
            // Centres the window horizontally.
            int x = (screenW - w) / 2;
            // "top" offsets the window by faceH so the portrait above it stays on screen. Any
            // other value, null included, falls to the bottom case. That case lifts the window by
            // screenH/100 (integer division first) times 10: for screenH 720, y = 720 − 168 − 70 =
            // 482.
            int y = pos switch
            {
                "top" => faceH,
                "middle" => (screenH - faceH - h) / 2 + faceH / 2,
                _ => screenH - h - screenH / 100 * BalloonRows,
            };
            return (x, y, w, h);
        }
        public static int MovieWindowY(int screenH) => screenH - MovieWindowFromBottom;
        /// <summary>文字原点：距左缘 12、距对白窗口上缘 12。</summary>
        public static (int X, int Y) MovieTextOrigin(int screenH) =>
            (MessagePadding, MovieWindowY(screenH) + MessageBackOffsetY);
        /// <summary>头像入场：X_target − 20 + 20·frame/15；frame==15 即完全不透明。</summary>
        public static (double X, double Y, int Opacity) FaceFrame(int windowX, int windowY, int faceH, int frame)
        {
            // Frames are clamped to 0..15. At frame 0, x = windowX − 20 and opacity is 0. At frame
            // 6, x = windowX − 12 and opacity is 255·6/15 = 102 by integer division. Frame 15
            // lands at windowX with opacity 255.
            int f = Math.Clamp(frame, 0, FaceSlideFrames);
            double x = windowX - FaceSlideFrom + FaceSlideFrom * (double)f / FaceSlideFrames;
            return (x, windowY - faceH, FaceOpaque * f / FaceSlideFrames);
        }
        /// <summary>气泡：DURATION = 8*8+12。</summary>
        public static int BalloonDuration => BalloonSpeed * BalloonFramesPerRow + BalloonWait;
        /// <summary>
        /// The duration is 8·8 + 12 = 76, so the balloon is visible for 75 frames.
        /// </summary>
        public static int BalloonVisibleFrames => BalloonDuration - 1;
        /// <summary>7 − ((duration−12) div 8，下限 0)。</summary>
        public static int BalloonFrameIndex(int duration) => 7 - Math.Max((duration - BalloonWait) / BalloonFramesPerRow, 0);
        /// <summary>
        /// The column comes from the remaining duration and the row from id − 1. Duration 75 gives
        /// (75 − 12)/8 = 7, so column 0. Duration 20 gives column 6. Duration 12 or less gives
        /// column 7. With id 3 the row starts at y = 64.
        /// </summary>
        public static (int X, int Y, int W, int H) BalloonSrcRect(int id, int duration) =>
            (BalloonFrameIndex(duration) * BalloonCell, (id - 1) * BalloonCell, BalloonCell, BalloonCell);
        /// <summary>
        /// Ids 1 through 10 map onto the ten sprite rows.
        /// </summary>
        public static bool IsBalloonId(int id) => id >= 1 && id <= BalloonRows;
        public static double FramesToSeconds(int frames) => frames / (double)FramesPerSecond;
        /// <summary>
        /// One character is revealed per frame, so 0.5 seconds reveals 30 characters.
        /// </summary>
        public static int TypewriterChars(double seconds) => seconds <= 0 ? 0 : (int)Math.Floor(seconds * FramesPerSecond);
        /// <summary>每 5 units 计 0.5 秒，下限 0.5 秒。</summary>
        public static double BubbleSeconds(int visibleUnits) => Math.Max(0.5, Math.Ceiling(Math.Max(0, visibleUnits) / 5.0) * 0.5);

        // total <=0 瞬跳 target，否则按进度线性过渡。
        public static double ToneOverlayAlpha(int d, int total, bool targetIsZero)
        {
            // A non-positive total jumps straight to the target: 0 or 255.
            if (total <= 0) return targetIsZero ? 0 : FaceOpaque;
            // When d reaches 0, both branches give the same value as the instant jump above. With
            // total 30 and d 15, either branch gives 127.5.
            return targetIsZero ? (double)d / total * FaceOpaque : (1 - (double)d / total) * FaceOpaque;
        }
    }
}
