/*
 * Writes an error to the Unity log, prefixed with "[tag] " unless the tag is null or empty.
 */
using UnityEngine;

/// <summary>
/// 日志：带标签的错误输出
/// </summary>
public static class Logger
{
    public static void Error(string msg, string tag)
    {
        Debug.LogError(string.IsNullOrEmpty(tag) ? msg : "[" + tag + "] " + msg);
    }
}
