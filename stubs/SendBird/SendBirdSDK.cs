// Replacement for the SendBird chat SDK and its service, kept in process: channels deliver to their connected members.
using System;
using System.Collections.Generic;
using SendBird.Model;

namespace SendBird.Model
{
    public class Channel
    {
        public string url;
        public string name;
    }

    public class Sender
    {
        public string name;
    }

    public class MessageModel
    {
        public string message;
    }

    public class Message : MessageModel
    {
        public Sender sender;
        internal string senderId;
        public string GetSenderId() => senderId;
    }

    public class BroadcastMessage : MessageModel { }
    public class SystemMessage : MessageModel { }
}

namespace SendBird
{
    public class OnConnectEventArgs : EventArgs { public Channel Channel; }
    public class OnErrorEventArgs : EventArgs { public Exception Exception; }
    public class ChannelEventArgs : EventArgs { }
    public class MessageModelEventArgs : EventArgs { public MessageModel Message; }
    public class AllDataReceivedEventArgs : EventArgs { }
    public class MessageDeliveryEventArgs : EventArgs { }

    public class SendBirdEventHandler
    {
        public EventHandler<OnConnectEventArgs> OnConnect;
        public EventHandler<OnErrorEventArgs> OnError;
        public EventHandler<ChannelEventArgs> OnChannelLeft;
        public EventHandler<MessageModelEventArgs> OnMessageReceived;
        public EventHandler<MessageModelEventArgs> OnBroadcastMessageReceived;
        public EventHandler<MessageModelEventArgs> OnSystemMessageReceived;
        public EventHandler<AllDataReceivedEventArgs> OnAllDataReceived;
        public EventHandler<MessageDeliveryEventArgs> OnMessageDelivery;
    }

    public static class SendBirdSDK
    {
        static Dictionary<string, List<SendBirdEventHandler>> channels = new Dictionary<string, List<SendBirdEventHandler>>();
        static string userId, nickname, channelUrl;
        static SendBirdEventHandler handler;

        static List<SendBirdEventHandler> members =>
            channels.TryGetValue(channelUrl, out List<SendBirdEventHandler> m) ? m : channels[channelUrl] = new List<SendBirdEventHandler>();

        /// <summary>
        /// appId is ignored here. The SDK uses it to choose the application to connect to.
        /// </summary>
        public static void Init(string appId) { }

        public static void Login(string userId, string nickname)
        {
            SendBirdSDK.userId = userId;
            SendBirdSDK.nickname = nickname;
        }

        public static void Join(string channelUrl) => SendBirdSDK.channelUrl = channelUrl;

        public static void SetEventHandler(SendBirdEventHandler eventHandler)
        {
            Disconnect();
            handler = eventHandler;
        }

        public static void Connect()
        {
            members.Add(handler);
            handler.OnConnect?.Invoke(null, new OnConnectEventArgs { Channel = new Channel { url = channelUrl, name = channelUrl } });
        }

        public static void Disconnect()
        {
            foreach (List<SendBirdEventHandler> m in channels.Values) m.Remove(handler);
        }

        public static void SendMessage(string message)
        {
            if (!members.Contains(handler)) return;
            foreach (SendBirdEventHandler h in members.ToArray())
                h.OnMessageReceived?.Invoke(null, new MessageModelEventArgs
                {
                    Message = new Message { message = message, sender = new Sender { name = nickname }, senderId = userId }
                });
        }
    }
}
