/*
 * Reacts to IAX text events for an outgoing call. The exact message decides the step: ringing
 * updates the screen, answered opens the in-call view, and busy, remote hang-up or timeout stop
 * the dial timer and ring, reset the shared call state and the in-call icon, show a reason and
 * finish the activity.
 */
using System;
using RALMERIO.TelephonyEx.Voip.IAX;

namespace TorbeNix.Droid
{
    public partial class DiallingActivity
    {
        //The IAX texts of the outgoing call: answered -> the in-call screen; busy, rejected, hung up or timed out -> back
        void Iax_TextChnaged(int lineNumber, IAXTTextEventType texttype, string text)
        {
            // Matching is on the full text, which names call 0; lineNumber and texttype are not
            // consulted.
            if (text.Equals("Call 0 ringing"))
            {
                RunOnUiThread(ShowRinging);
            }
            else if (text.Equals("Call 0 answered"))
            {
                RunOnUiThread(CallInprogressCommonMethod);
            }
            else if (text.Equals("Call 0 busy") || text.StartsWith("Call disconnected by remote") || text.StartsWith("Call 0 timed out"))
            {
                // The cause is the part after the first comma, so a text ending in ",21" gives
                // "21" and "Call rejected"; a text with no comma gives an empty cause and the
                // default message.
                var cause = text.Contains(",") ? text.Split(',')[1] : string.Empty;
                if (dialTimer.Enabled)
                {
                    dialTimer.Stop();
                }
                Manager.iaxc.StopRing();
                Manager.JingleSessionInitiated = false;
                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;
                if (BackgroundService.Instance != null)
                {
                    BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Idle, _selectedName);
                }
                switch (cause)
                {
                    case "17":
                        DisplayCauseCodes("User busy");
                        break;
                    case "20":
                        DisplayCauseCodes("Unreachable");
                        break;
                    case "21":
                        DisplayCauseCodes("Call rejected");
                        break;
                    default:
                        // With no known cause, a busy text still reports "User busy" and
                        // everything else "Call disconnected".
                        DisplayCauseCodes(text.Equals("Call 0 busy") ? "User busy" : "Call disconnected");
                        break;
                }
                RunOnUiThread(Finish);
            }
        }
    }
}
