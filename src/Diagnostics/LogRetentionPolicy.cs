namespace Lordemex.SharedLogic.Diagnostics;

/// <summary>
/// 日志保留策略（纯静态、便于测试）。从 (path, lastWriteTime) 迭代中筛出过期项。
/// </summary>
public static class LogRetentionPolicy
{
    /// <summary>保留 <paramref name="keepDays"/> 天内的文件；返回早于 now - keepDays 的路径名单。</summary>
    public static IReadOnlyList<string> ExpiredFiles(IEnumerable<(string Path, DateTime LastWriteTime)> files, DateTime now, int keepDays)
    {
        // keepDays = 7 with now at noon on day 10 gives a threshold of noon on day 3. A file
        // written exactly at the threshold is kept because the test is strict. A negative keepDays
        // moves the threshold into the future.
        var threshold = now.AddDays(-keepDays);
        var expired = new List<string>();
        foreach (var (path, lastWriteTime) in files)
        {
            if (lastWriteTime < threshold) expired.Add(path);
        }
        // Empty input gives an empty list. Files are only listed here, never deleted.
        return expired;
    }
}
