/*
 * Routes log calls to named channels kept in a dictionary, with a lazily created shared instance.
 * Each string overload wraps its text in a new tree under "message" and calls the tree overload,
 * which hands it to the resolved channel at a fixed level. With stacktrace set, a second tree
 * holding the current stack follows at the same level. A channel with no observers throws on every
 * Log call, even for levels it would filter, so observers must be attached first.
 */
using System;
using System.Collections.Generic;
using KubeOps.Commons.Fio;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;

namespace KubeOps.Commons.Logging;

////<summary> 
/// Class that manages all Channels and contains static functions to log into a channel.
/// It Implements a Singleton Pattern. Channels need to be added before usage.
///<summary>
public class LoggingManager : ILogging
{
    /// <summary>
    /// Public alias for the default channel name, which unknown channel names fall back to.
    /// </summary>
    public static readonly string STANDARDREALM = ILogging.channelDefault;

    private Dictionary<string, Channel> channels;
    /// <summary>
    /// Lazy&lt;T&gt; builds the manager on first access to Instance; in its default mode only one
    /// thread runs the factory.
    /// </summary>
    private static readonly Lazy<ILogging> lazy = new(() => new LoggingManager());

    public static ILogging Instance
    { get { return lazy.Value; } }

    /// <summary>
    /// Registers the default channel at Info, so the fallback in GetChannel finds an entry.
    /// </summary>
    public LoggingManager()
    {
        channels = new Dictionary<string, Channel>();
        AddChannel(ILogging.channelDefault);
    }

    /// <summary>
    /// Adding a name that already exists does nothing, and the existing channel keeps its level and
    /// observers.
    /// </summary>
    public void AddChannel(string channelName)
    {
        if (!channels.ContainsKey(channelName))
        {
            channels.Add(channelName, new Channel(channelName, LoggingLevel.Info));
        }
    }

    /// <summary>
    /// A duplicate name keeps its original level rather than taking loglevel; SetLogLevel changes
    /// it.
    /// </summary>
    public void AddChannel(string channelName, LoggingLevel loglevel)
    {
        if (!channels.ContainsKey(channelName))
        {
            channels.Add(channelName, new Channel(channelName, loglevel));
        }
    }

    /// <summary>
    /// An unknown channelName resolves to the default channel, so the observer is attached there;
    /// the channel ignores an observer whose name matches one already present.
    /// </summary>
    public void AddChannelObserver(string channelName, IChannelObserver observer)
    {
        GetChannel(channelName).AddHandler(observer);
    }

    /// <summary>
    /// Removal matches by GetName, not by reference, so any instance with the same name removes the
    /// attached one.
    /// </summary>
    public void RemoveChannelObserver(string channelName, IChannelObserver observer)
    {
        GetChannel(channelName).RemoveHandler(observer);
    }

    public void SetLogLevel(string channelName, LoggingLevel logLevel)
    {
        GetChannel(channelName).SetLogLevel(logLevel);
    }

    /// <summary>
    /// Both branches call the tree overload; the split only passes the stacktrace flag explicitly.
    /// </summary>
    public void Error(string channel, string message, bool stacktrace = false)
    {
        var tree = new Tree();
        tree.SetElement("message", message);
        if (stacktrace)
        {
            Error(channel, tree, true);
        }
        else
        {
            Error(channel, tree);
        }
    }

    public void Error(string channel, ITree message, bool stacktrace = false)
    {
        // The channel forwards only if Error compares less than or equal to its level.
        GetChannel(channel).Log(LoggingLevel.Error, message);
        if (stacktrace)
        {
            var tree = new Tree();
            // Environment.StackTrace is taken here, so its frames include this method and, for
            // string-overload calls, that caller too.
            tree.SetElement("message", Environment.StackTrace);
            GetChannel(channel).Log(LoggingLevel.Error, tree);
        }
    }

    public void Warning(string channel, string message, bool stacktrace = false)
    {
        var tree = new Tree();
        tree.SetElement("message", message);
        if (stacktrace)
        {
            Warning(channel, tree, true);
        }
        else
        {
            Warning(channel, tree);
        }
    }

    public void Warning(string channel, ITree message, bool stacktrace = false)
    {
        GetChannel(channel).Log(LoggingLevel.Warning, message);
        if (stacktrace)
        {
            var tree = new Tree();
            tree.SetElement("message", Environment.StackTrace);
            GetChannel(channel).Log(LoggingLevel.Warning, tree);
        }
    }

    public void Info(string channel, string message, bool stacktrace = false)
    {
        var tree = new Tree();
        tree.SetElement("message", message);
        if (stacktrace)
        {
            Info(channel, tree, true);
        }
        else
        {
            Info(channel, tree);
        }
    }

    /// <summary>
    /// The stack-trace tree goes through the same level filter, so it appears only where the
    /// message does.
    /// </summary>
    public void Info(string channel, ITree message, bool stacktrace = false)
    {
        GetChannel(channel).Log(LoggingLevel.Info, message);
        if (stacktrace)
        {
            var tree = new Tree();
            tree.SetElement("message", Environment.StackTrace);
            GetChannel(channel).Log(LoggingLevel.Info, tree);
        }
    }

    public void Debug1(string channel, string message, bool stacktrace = false)
    {
        var tree = new Tree();
        tree.SetElement("message", message);
        if (stacktrace)
        {
            Debug1(channel, tree, true);
        }
        else
        {
            Debug1(channel, tree);
        }
    }

    public void Debug1(string channel, ITree message, bool stacktrace = false)
    {
        GetChannel(channel).Log(LoggingLevel.Debug1, message);
        if (stacktrace)
        {
            var tree = new Tree();
            tree.SetElement("message", Environment.StackTrace);
            GetChannel(channel).Log(LoggingLevel.Debug1, tree);
        }
    }

    public void Debug2(string channel, string message, bool stacktrace = false)
    {
        var tree = new Tree();
        tree.SetElement("message", message);
        if (stacktrace)
        {
            Debug2(channel, tree, true);
        }
        else
        {
            Debug2(channel, tree);
        }
    }

    public void Debug2(string channel, ITree message, bool stacktrace = false)
    {
        GetChannel(channel).Log(LoggingLevel.Debug2, message);
        if (stacktrace)
        {
            var tree = new Tree();
            tree.SetElement("message", Environment.StackTrace);
            GetChannel(channel).Log(LoggingLevel.Debug2, tree);
        }
    }

    public void Debug3(string channel, string message, bool stacktrace = false)
    {
        var tree = new Tree();
        tree.SetElement("message", message);
        if (stacktrace)
        {
            Debug3(channel, tree, true);
        }
        else
        {
            Debug3(channel, tree);
        }
    }

    public void Debug3(string channel, ITree message, bool stacktrace = false)
    {
        // Whether Debug3 passes depends on the channel level set via AddChannel or SetLogLevel.
        GetChannel(channel).Log(LoggingLevel.Debug3, message);
        if (stacktrace)
        {
            var tree = new Tree();
            tree.SetElement("message", Environment.StackTrace);
            GetChannel(channel).Log(LoggingLevel.Debug3, tree);
        }
    }

    /// <summary>
    /// TryGetValue leaves log null on a miss, and the recursive call then looks up the default
    /// channel registered by the constructor.
    /// </summary>
    private Channel GetChannel(string channelName)
    {
        channels.TryGetValue(channelName, out var log);
        return log ?? GetChannel(ILogging.channelDefault);
    }
}
