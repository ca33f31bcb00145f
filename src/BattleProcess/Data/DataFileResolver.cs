/*
 * Turns a relative data path into an existing file path by trying locations in a fixed order and
 * returning the first one that exists. When one is found, callers such as the JSON loaders get
 * that full path. When none exists, they get the input back unchanged.
 */
using Lordemex.SharedLogic.BattleProcess.Diagnostics;
namespace Lordemex.SharedLogic.BattleProcess.Data;

/// <summary>
/// 数据文件路径解析。
/// </summary>
public static class DataFileResolver
{
    /// <summary>
    /// 解析数据文件相对路径 · 先取 env MXY_CONFIG_ROOT 的父目录;
    /// 再从 AppContext.BaseDirectory 与当前目录向上最多 12 层搜 server/ 下的文件;
    /// 再试 AppContext.BaseDirectory 下的路径;都不存在则原样返回。
    /// </summary>
    public static string Resolve(string relative)
    {
        string? envRoot = Environment.GetEnvironmentVariable("MXY_CONFIG_ROOT");
        if (!string.IsNullOrWhiteSpace(envRoot))
        {
            // Trailing separators are trimmed first so the parent is taken of the root itself: a
            // root of /srv/app/config/ becomes /srv/app/config, its parent is /srv/app, and the
            // candidate is /srv/app/<relative>.
            string? parentDir = Directory.GetParent(envRoot.TrimEnd('/', '\\'))?.FullName;
            if (parentDir != null)
            {
                string candidate = Path.Combine(parentDir, relative);
                if (File.Exists(candidate)) return candidate;
            }
        }

        foreach (string starting in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            string? dir = starting;
            // Each starting directory is checked first, then up to eleven of its ancestors; the
            // walk also stops early at the filesystem root, where GetParent returns null.
            for (int i = 0; i < 12 && !string.IsNullOrEmpty(dir); i++) // 12 = search depth
            {
                string candidate2 = Path.Combine(dir, "server", relative);
                if (File.Exists(candidate2)) return candidate2;
                dir = Directory.GetParent(dir)?.FullName;
            }
        }
        // 回退 AppContext.BaseDirectory 下的路径 · 仍不存在则原样返回
        string baseDir = Path.Combine(AppContext.BaseDirectory, relative);
        if (File.Exists(baseDir)) return baseDir;

        return relative;
    }
}
