/*
 * Shared enumerations for messaging, file transfer, notifications and call UI state. MessagePolicy
 * and MsgFormat are bit flags that can be combined. The others hold one value at a time and count
 * from zero, except NotifyId.
 */
using System;

namespace TorbeNix.Droid
{
    public enum EncryptMode
    {
        Custom,
        VC,
        AES,
        RC4,
        NONE
    }
    public enum FileType
    {
        Image,
        Video,
        Audio,
        File,
        Folder,
        Location
    }

    /// <summary>
    /// Declaration order gives Unsent=0 through Seen=4.
    /// </summary>
    public enum MessageStatus
    {
        Unsent,
        Sent,
        Delivered,
        Received,
        Seen
    }

    /// <summary>
    /// Evaporate|RestrictCopy is 3. Because Normal is zero, HasFlag(Normal) is always true.
    /// </summary>
    [Flags]
    public enum MessagePolicy
    {
        Normal = 0,
        Evaporate = 1,
        RestrictCopy = 2,
    }
    /// <summary>
    /// A broadcast text message is Broadcast|Text = 6. Evaporate has the value 1 here, the same as
    /// MessagePolicy.Evaporate.
    /// </summary>
    [Flags]
    public enum MsgFormat
    {
        None = 0,
        Evaporate = 1,
        Broadcast = 2,
        Text = 4,
        Image = 8,
        Video = 16,
        Audio = 32,
        File = 64,
        Contact = 128,
        Location = 256,
        Event = 512,
        CallNotifications = 1024,
    }
    public enum TransferStatus
    {
        InProgress,
        Completed,
        Paused,
        Failed,
        Cancelled,
        Waiting
    }
    public enum FileDownloadStatus
    {
        Not_started,
        Started,
        Progress,
        Completed,
        Failed
    }

    public enum FileStatus
    {
        Cloud,
        Local,
        Downloading,
        Uploading,
        UploadQueue,
        DownloadQueue
    }
    /// <summary>
    /// Being internal, this is visible only inside this assembly.
    /// </summary>
    internal enum Iconlevel
    {
        Online,
        Offline
    }
    public enum IncallIconState
    {
        Dial,
        InComing,
        Incall,
        MissedCall,
        Pause,
        Video,
        Idle
    }

    /// <summary>
    /// Values start at 1, so default(NotifyId), which is 0, matches no named member.
    /// </summary>
    public enum NotifyId
    {
        Notify = 1,
        Incall = 2,
        Message = 3,
        Mail = 4,
        Custom = 5,
        MissedCall = 6,
    }
    public enum CallState
    {
        None,
        Dial,
        Incoming,
        Incall,
        MissedCall,
        pushIq
    }
    public enum Platform
    {
        Android,
        iOS
    }
}
