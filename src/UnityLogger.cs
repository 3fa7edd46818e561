/*
 * Logs through Unity's console at three levels and prefixes each line with the logging type's name
 * in brackets.
 */
using System;

/// <summary>
/// Writes leveled log lines tagged with the type that logs.
/// </summary>
public interface ILogger
{
    void Info(string format, params object[] args);

    void Warn(string format, params object[] args);

    void Error(string format, params object[] args);
}

/// <summary>
/// ILogger over UnityEngine.Debug.
/// </summary>
public class UnityLogger : ILogger
{
    private readonly string tag;

    public UnityLogger(Type type)
    {
        tag = type.Name;
    }

    public void Info(string format, params object[] args)
    {
        UnityEngine.Debug.Log(Format(format, args));
    }

    public void Warn(string format, params object[] args)
    {
        UnityEngine.Debug.LogWarning(Format(format, args));
    }

    public void Error(string format, params object[] args)
    {
        UnityEngine.Debug.LogError(Format(format, args));
    }

    private string Format(string format, object[] args)
    {
        // With no arguments the format is printed as it is, so braces in a plain message cause no
        // format error; for example, Warn("cost {x}") from a type Shop logs "[Shop] cost {x}".
        return string.Format("[{0}] {1}", tag, args.Length == 0 ? format : string.Format(format, args));
    }
}
