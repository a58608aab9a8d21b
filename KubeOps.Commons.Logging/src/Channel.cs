using System;
using System.Collections.Generic;
using KubeOps.Commons.Interface.Fio;
using KubeOps.Commons.Interface.Logging;

namespace KubeOps.Commons.Logging;

////<summary>
/// Channel is a Virtual Channelend with all observers conntected.
///<summary>
public class Channel
{
    /// <summary>
    /// Observers are kept in insertion order and are triggered in that order.
    /// </summary>
    private List<IChannelObserver> observers;
    private string name;
    private LoggingLevel level;

    ////<summary>
    /// Initializes a Channel.
    ///<summary>
    public Channel(string name, LoggingLevel level)
    {
        this.name = name;
        this.level = level;
        observers = new List<IChannelObserver>();
    }

    ////<summary>
    /// Set Loglevel of Channel.
    ///<summary>
    public void SetLogLevel(LoggingLevel level)
    {
        this.level = level;
    }

    ////<summary>
    /// Log a ITree Element to the Channel.
    ///<summary>
    public void Log(LoggingLevel level, ITree message)
    {
        // This check runs before the level filter, so a channel with no observers throws even for
        // a message its threshold would drop.
        if (observers.Count is 0)
        {
            throw new Exception($"there is no observer active in channel {name}");
        }
        // A message passes when its level value is at or below the channel's threshold.
        if (level <= this.level)
        {
            foreach (IChannelObserver o in observers)
            {
                // Every observer gets the same tree instance, so fields one observer adds are seen
                // by the later ones.
                o.Trigger(message, level);
            }
        }
    }

    ////<summary>
    /// Add a IChannelObserver with a Handler to the Channel.
    ///<summary>
    public void AddHandler(IChannelObserver handler)
    {
        // The name is the identity here: a second observer with a name already registered is
        // ignored.
        foreach (IChannelObserver o in observers)
        {
            if (o.GetName() == handler.GetName())
            {
                return;
            }
        }
        observers.Add(handler);
    }

    ////<summary>
    /// Remove a IChannelObserver with a Handler to the Channel.
    ///<summary>
    public void RemoveHandler(IChannelObserver handler)
    {
        foreach (IChannelObserver o in observers)
        {
            if (o.GetName() == handler.GetName())
            {
                observers.Remove(o);
                // Returning right after Remove stops the foreach from going on over the changed
                // list, which would throw.
                return;
            }
        }
    }
}
