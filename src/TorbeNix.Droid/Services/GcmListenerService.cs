/*
 * Receives push messages, unwraps each payload into an XMPP chat message and records it in the
 * local database. OnMessageReceived takes the "XMLMessage" extra and hands it to
 * CreateNotification. That method Base64-decodes it, reads it as UTF-8 XML and passes any
 * resulting Message to AddMessageToDB. AddMessageToDB splits an optional trailing format number
 * off the body and decrypts or unpacks the text. For a known contact it then stores the
 * conversation entry and the chat-history row, and asks BackgroundService to play a sound or show
 * a notification. A missed-call body goes to the call log instead.
 */
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.OS;
using Android.Util;
using Android.Graphics;
using System;
using Android.Net;
using Android.Media;
using Android.Support.V4.App;
using Matrix.Xml;
using Matrix.Xmpp.Client;
using Newtonsoft.Json;
using static TorbeNix.Droid.SMDatabase;
using Message = Matrix.Xmpp.Client.Message;

namespace TorbeNix.Droid
{
    /// <summary>
    /// The service is not exported, and it is registered for the GCM receive action so that Google
    /// Play services delivers downstream messages to it.
    /// </summary>
    [Service(Exported = false), IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" })]
    public class TorbeNixGcmListenerService : GcmListenerService
    {
        public override void OnMessageReceived(string from, Bundle data)
        {
            string message = data.GetString("XMLMessage");
            Log.Debug("TorbeNixGcmListenerService", "From:    " + from);
			Log.Debug ("TorbeNixGcmListenerService", "Message: " + message);

            // A missing or empty extra is ignored, and nothing is stored.
            if (!string.IsNullOrEmpty(message))
            {
                CreateNotification("GCM Message", message);
            }
           
        }

        void CreateNotification(string title, string desc)
        {
            // Any failure in Base64 decoding, XML parsing or storing lands in the empty catch, so
            // the payload is dropped without a log entry and the service keeps running.
            try
            {
           
                var base64EncodedBytes = System.Convert.FromBase64String(desc);
                var xmlMessage = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
               
                // The as-cast yields null when the XML root is not a client Message, and such
                // payloads are skipped.
                var xmppMessage = XmppXElement.LoadXml(xmlMessage) as Message;

                if (xmppMessage != null)
                {
                    AddMessageToDB(xmppMessage);
                }
            }

            catch (Exception)
            {

            }

        }

        public static void AddMessageToDB(Message msg)
        {
            string oppUserId = msg.From.User;
            string MessageBody = string.Empty;

            int msgFormat = 0;
            // A body of the form payload,format is split at the last comma, so "a,b,7" gives
            // payload "a,b" and format 7. A non-numeric tail, as in "a,b", fails TryParse and
            // leaves MessageBody empty, so the method returns at the empty check below.
            if (msg.Body.Contains(","))
            {
                int index = msg.Body.LastIndexOf(",");
                string originalMsgBody = msg.Body.Substring(0, index);
                string formatNumber = msg.Body.Substring(index + 1);
                bool hasFormat = int.TryParse(formatNumber, out msgFormat);
                if (hasFormat)
                {
                    // Ordinary senders send encrypted text. The chat bot sends JSON, and only the
                    // actions "Default Message" and "Chatbot" yield text; any other action leaves
                    // the body empty, so the message is dropped.
                    if (!oppUserId.Equals(Manager.chatBotuserId))
                    {
                        MessageBody = Util.DecryptMessage(originalMsgBody);
                    }
                    else
                    {
                        RosterViewModel cbdata = JsonConvert.DeserializeObject<RosterViewModel>(originalMsgBody);
                        switch (cbdata.Action)
                        {
                            case "Default Message":
                            case "Chatbot":
                                MessageBody = cbdata.defaultmessage;
                                break;
                        }
                    }
                }
            }
            else
            {
                // A bare "MissedCall" body is logged as call history with the contact's name and
                // the delayed timestamp. The in-call icon is refreshed if the background service
                // is running, and the method returns before any chat handling.
                if (msg.Body.Equals("MissedCall"))
                {
                    var DisplayName = DataAccess.GetContactName(oppUserId);
                    CallHistory chCall = new CallHistory();
                    chCall.UserName = oppUserId;
                    chCall.DisplayName = DisplayName;
                    chCall.CallType = "MissedCall";
                    chCall.CallTime = Util.UpdateReceivedMsgTime(msg.Delay);
                    DataAccess.AddNewCallHistoryLog(chCall);
                    if (BackgroundService.Instance != null)
                        BackgroundService.Instance.RefreshIncallIcon(IncallIconState.MissedCall, DisplayName);
                    return;
                }
                // Without a comma the whole body is decrypted and the format stays 0.
                MessageBody = Util.DecryptMessage (msg.Body);
            }
            if (string.IsNullOrEmpty(MessageBody))
                return;
            var parseMsg = Manager.GetParseMessageBody(MessageBody, msgFormat, oppUserId);

            // Messages from senders who are not in the contacts are not stored at all.
            if (DataAccess.IsContactExists(oppUserId))
            {

                var DisplayName = DataAccess.GetContactName(oppUserId);

                parseMsg.Message = parseMsg.Message;
                parseMsg.OpponentName = oppUserId;
                parseMsg.IsMine = false;
                parseMsg.MessageStatus = MessageStatus.Received;
                parseMsg.MessageTime = Util.UpdateReceivedMsgTime(msg.Delay);
                parseMsg.SenderId = msg.Id;
              
                    // The duplicate check guards only the conversation insert and the alert; the
                    // chat-history row below is still written subject to its own duplicate check.
                    if (!DataAccess.IsDuplicateMessage(parseMsg))
                    {
						// Media and location formats, with or without the Evaporate flag, are
						// inserted with download status Started first, because the returned row Id
						// is what FileManager.DownloadFile receives.
						switch (parseMsg.MessageType) {
						case MsgFormat.Image:
						case MsgFormat.Image |MsgFormat.Evaporate:
						case MsgFormat.Video:
						case MsgFormat.Video | MsgFormat.Evaporate:
						case MsgFormat.Audio:
						case MsgFormat.Audio | MsgFormat.Evaporate:
						case MsgFormat.File:
						case MsgFormat.File | MsgFormat.Evaporate:
						case MsgFormat.Location:
						case MsgFormat.Location | MsgFormat.Evaporate:
						
							{
								parseMsg.FileDownloadStatus = FileDownloadStatus.Started;
								parseMsg.Id = DataAccess.AddNewChatConversation (parseMsg);
								FileManager.DownloadFile (parseMsg.Message, oppUserId, parseMsg.Id);
							}
							break;
						default:
							parseMsg.Id = DataAccess.AddNewChatConversation (parseMsg);
							break;
						}

						// When the chat view is open and its user name equals this contact's
						// display name, only a sound plays; otherwise a notification is shown.
						// Both require a running BackgroundService instance.
						if (Manager.AppinChatView && Manager.ChatUserName.Equals (DisplayName)) {
							if (null != BackgroundService.Instance) {
								BackgroundService.Instance.PlayNotificationSound ();
							}
                        }
                        else
                        {
                            //Display Notification
                            if (null != BackgroundService.Instance)
                            {
                                BackgroundService.Instance.DisplayMessageNotification(DisplayName, parseMsg.Message, parseMsg.MessageType);
                            }
                        }
                    }

                    // The summary row is marked Delivered, carries the sender-supplied message Id
                    // and is timestamped from the message delay.
                    ChatHistory chat = new ChatHistory();
                    chat.UserName = oppUserId;
                    chat.DisplayName = DisplayName;
                    chat.LastMessage = parseMsg.Message;
                    chat.LastSentTime = Util.UpdateReceivedMsgTime(msg.Delay);
                    chat.MessageStatus = MessageStatus.Delivered;
                    chat.MessageId = parseMsg.SenderId;
                    chat.MessageType = parseMsg.MessageType;

                    if (!DataAccess.IsChatHistoryDuplicateMessage(chat))
                    {
                        DataAccess.AddNewChatHistoryLog(chat, true);
                    }
           
            }
        }

        // Builds, but does not post, an auto-cancelling, max-priority notification titled "Message
        // From", with the sender as its text and the contact bitmap scaled to 100 by 100 without
        // filtering.
        public Notification CreateMessageNotification(Context context, string msgSender, Bitmap contactIcon, PendingIntent intent)
        {
            var builder = new NotificationCompat.Builder(context)
                      .SetContentTitle("Message From")
                      .SetContentText(msgSender)
                      .SetSmallIcon(Resource.Drawable.ic_action_Chat)
                      .SetPriority((int)NotificationPriority.Max)
                      .SetAutoCancel(true)
                      .SetContentIntent(intent)
                      .SetLargeIcon(Bitmap.CreateScaledBitmap(contactIcon, 100, 100, false));

            // Before Lollipop the sound plays right here while the notification is being built,
            // not when it is posted.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                builder.SetDefaults(7);
            }
            else
            {
                PlayNotificationSound();
            }

            return builder.Build();
        }

        public void PlayNotificationSound()
        { 
            try
            {
                // Uses the device's default notification tone. If none is set nothing plays, and
                // playback errors are swallowed.
                Android.Net.Uri notification = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                if (notification != null)
                {
                    Ringtone r = RingtoneManager.GetRingtone(this, notification);
                    r.Play();   
                }
            }
            catch (Exception)
            {
            }
        }


    }



}
