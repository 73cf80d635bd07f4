// Stand-in for Firebase Cloud Messaging (stubs/Firebase): nothing arrives until a test plays the service (stand-in-only: ReceiveToken, ReceiveMessage).
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public sealed class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; private set; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Stand-in-only: the service hands the app a registration token.</summary>
        public static void ReceiveToken(string token)
        {
            Console.WriteLine("[Firebase Messaging] token received");
            TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
        }

        /// <summary>Stand-in-only: a cloud message arrives.</summary>
        public static void ReceiveMessage(FirebaseMessage message)
        {
            Console.WriteLine("[Firebase Messaging] message received");
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));
        }
    }
}
