using System;

namespace IAX.Client
{
    /// <summary>
    /// Base of the event arguments the IAX client raises.
    /// </summary>
    public class IAXEventArgs : EventArgs
    {
    }
    /// <summary>
    /// These subclasses carry no data; the type alone tells the event kinds apart.
    /// </summary>
    public class IAXLevelsEventArgs : IAXEventArgs
    {
    }
    public class IAXVideoEventArgs : IAXEventArgs
    {
    }
    public class IAXNetStatsEventArgs : IAXEventArgs
    {
    }
    public class IAXRegistrationEventArgs : IAXEventArgs
    {
    }
}
