/*
 * Event data carrying an HTTP status and a message. The constructors default the status to OK and
 * the message to an empty string, so neither field starts null.
 */
using System;
using System.Net;

namespace TorbeNix.Droid
{
    public class ServiceResponseEventArgs : EventArgs
    {
        public HttpStatusCode StatusCode;
        public string Message;
        public ServiceResponseEventArgs()
        {
            StatusCode = HttpStatusCode.OK;
            Message = string.Empty;
        }

        public ServiceResponseEventArgs(HttpStatusCode code)
        {
            StatusCode = code;
            Message = string.Empty;
        }

        public ServiceResponseEventArgs(HttpStatusCode code, string message)
        {
            StatusCode = code;
            Message = message;
        }
    }
}
