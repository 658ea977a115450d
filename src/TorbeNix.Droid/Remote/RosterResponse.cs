/*
 * Plain data holders for a roster reply: an action, a default message, and a list of users, each
 * with a username and a display name.
 */
using System;
using System.Collections.Generic;

namespace TorbeNix.Droid
{
    public class RosterViewModel
    {
        public RosterViewModel()
        {
        }
        public string Action { get; set; }
        public List<ChatBotMessages> RosterUsers { get; set; }
        public string defaultmessage { get; set; }
    }

    public class ChatBotMessages
    {
        public ChatBotMessages()
        {

        }

        public string Username { get; set; }
        public string DisplayName { get; set; }
    }
}
