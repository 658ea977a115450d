using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Builds the notifications of BackgroundService (messages, status, calls) through the support library builder.
    /// </summary>
    public static class NotificationCompatability
    {
        /// <summary>New messages of one chat: the sender, the last message, and how many are unread.</summary>
        public static Notification CreateMessageNotification(Context context, int count, string name, string msg, Bitmap largeIcon, PendingIntent contentIntent)
        {
            // Above one message the text gets a count prefix: count 3 and msg "hi" show "3 new
            // messages: hi". The same count goes to SetNumber.
            var builder = new NotificationCompat.Builder(context)
                .SetSmallIcon(Resource.Drawable.new_logo)
                .SetContentTitle(name)
                .SetContentText(count > 1 ? count + " new messages: " + msg : msg)
                .SetNumber(count)
                .SetAutoCancel(true)
                .SetContentIntent(contentIntent);
            // The large icon is optional; when it is null the builder is left without one.
            if (largeIcon != null)
                builder.SetLargeIcon(largeIcon);
            return builder.Build();
        }

        /// <summary>A status notification; level selects the state of a level-list icon.</summary>
        public static Notification CreateNotification(Context context, string title, string text, int smallIcon, int level, Bitmap largeIcon, PendingIntent contentIntent)
        {
            // level picks the drawable out of a level-list smallIcon, so one resource can show
            // several states.
            var builder = new NotificationCompat.Builder(context)
                .SetSmallIcon(smallIcon, level)
                .SetContentTitle(title)
                .SetContentText(text)
                .SetAutoCancel(true)
                .SetContentIntent(contentIntent);
            if (largeIcon != null)
                builder.SetLargeIcon(largeIcon);
            return builder.Build();
        }

        /// <summary>The call in progress (dialling, incoming, in call) or a missed call, with the other party's name.</summary>
        public static Notification CreateInCallNotification(Context context, string title, string text, int drawable, Bitmap largeIcon, string contact, PendingIntent contentIntent)
        {
            // A missed call is told apart only by this exact text. Any other wording is treated as
            // a call in progress.
            bool missed = text == "Missed Call";
            // A call in progress is ongoing and stays after a tap. A missed call can be swiped
            // away and is cleared when tapped. With a contact the text becomes "text: contact".
            var builder = new NotificationCompat.Builder(context)
                .SetSmallIcon(drawable)
                .SetContentTitle(title)
                .SetContentText(string.IsNullOrEmpty(contact) ? text : text + ": " + contact)
                .SetOngoing(!missed)
                .SetAutoCancel(missed)
                .SetContentIntent(contentIntent);
            if (largeIcon != null)
                builder.SetLargeIcon(largeIcon);
            return builder.Build();
        }
    }
}
