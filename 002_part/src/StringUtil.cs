/// <summary>
/// 字符串工具
/// </summary>
public static class StringUtil
{
    public static string Format(string format, params object[] args)
    {
        // The call goes straight through, so string.Format's exceptions on a bad format reach the
        // caller.
        return string.Format(format, args);
    }
}
