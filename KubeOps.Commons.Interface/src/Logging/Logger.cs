/*
 * Defines single-bit logging levels and a channel-based logging contract: callers register named
 * channels with a level, attach or remove observers per channel, and then log string or ITree
 * messages at one of six levels. Observers are called through Trigger with the message as an ITree
 * and its level.
 */
using KubeOps.Commons.Interface.Fio;

namespace KubeOps.Commons.Interface.Logging;

/// Each LoggingLevel is a single bit; use 'OR' to combine levels
public enum LoggingLevel : ushort
{
    /// <summary>
    /// Each level is a distinct power of two, so Error | Warning | Info gives 0x0007, and a level
    /// is tested in a mask with a bitwise AND.
    /// </summary>
    Error = 0x0001,
    Warning = 0x0002,
    Info = 0x0004,
    Debug1 = 0x0008,
    Debug2 = 0x0010,
    Debug3 = 0x0020
}

public interface ILogging
{
    static readonly string channelDefault = "default";

    static ILogging Instance { get; }

    void AddChannel(string channelName);
    void AddChannel(string channelName, LoggingLevel loglevel);
    void AddChannelObserver(string channelName, IChannelObserver observer);
    void RemoveChannelObserver(string channelName, IChannelObserver observer);
    /// <summary>
    /// The level is a LoggingLevel, so a combined mask of several bits can be passed here.
    /// </summary>
    void SetLogLevel(string channelName, LoggingLevel logLevel);

    void Error(string channel, string message, bool stacktrace = false);
    void Error(string channel, ITree message, bool stacktrace = false);
    void Warning(string channel, string message, bool stacktrace = false);
    void Warning(string channel, ITree message, bool stacktrace = false);
    void Info(string channel, string message, bool stacktrace = false);
    void Info(string channel, ITree message, bool stacktrace = false);
    void Debug1(string channel, string message, bool stacktrace = false);
    void Debug1(string channel, ITree message, bool stacktrace = false);
    void Debug2(string channel, string message, bool stacktrace = false);
    void Debug2(string channel, ITree message, bool stacktrace = false);
    void Debug3(string channel, string message, bool stacktrace = false);
    void Debug3(string channel, ITree message, bool stacktrace = false);
}

public interface IChannelObserver
{
    string GetName();

    void Trigger(ITree message, LoggingLevel level);
}
