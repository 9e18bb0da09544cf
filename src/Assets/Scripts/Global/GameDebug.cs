using UnityEngine;

/// <summary>
/// 
/// UnityEngine.Debug のかわり
/// 各メソッドは何も出力しない
/// 
/// </summary>
public static class Debug
{
    /// <summary>
    /// This global-namespace Debug is found before types brought in by using UnityEngine, so
    /// unqualified Debug calls land here and print nothing. Callers still evaluate their arguments,
    /// so any string building still costs time.
    /// </summary>
    public static void Log(object message)
    {
        // do nothing
    }

    public static void Log(object message, Object context)
    {
        // do nothing
    }

    public static void LogFormat(string format, params object[] args)
    {
        // do nothing
    }

    public static void LogFormat(Object context, string format, params object[] args)
    {
        // do nothing
    }

    public static void LogWarning(object message)
    {
        // do nothing
    }

    public static void LogWarning(object message, Object context)
    {
        // do nothing
    }

    public static void LogWarningFormat(string format, params object[] args)
    {
        // do nothing
    }

    public static void LogWarningFormat(Object context, string format, params object[] args)
    {
        // do nothing
    }

    public static void LogError(object message)
    {
        // do nothing
    }

    public static void LogError(object message, Object context)
    {
        // do nothing
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        // do nothing
    }

    public static void LogErrorFormat(Object context, string format, params object[] args)
    {
        // do nothing
    }
}
