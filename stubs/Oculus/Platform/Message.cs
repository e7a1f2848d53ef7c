// Stand-in for the Oculus Platform SDK's Message, Message<T> and Error: the answer to a request, an error or data.
namespace Oculus.Platform
{
    public class Message
    {
        public delegate void Callback(Message message);

        public enum MessageType : uint
        {
            Unknown,
            Achievements_GetAllProgress,
            Achievements_Unlock,
            Entitlement_GetIsViewerEntitled,
            Leaderboard_GetEntries,
            Leaderboard_WriteEntry,
            Platform_InitializeWindowsAsynchronous,
            User_GetLoggedInUser,
        }

        readonly Error error;

        internal Message(MessageType type, Error error)
        {
            Type = type;
            this.error = error;
        }

        public MessageType Type { get; }
        public bool IsError => error != null;
        public ulong RequestID { get; internal set; }

        public Error GetError() => error;
        public virtual Models.User GetUser() => null;
    }

    public class Message<T> : Message
    {
        public new delegate void Callback(Message<T> message);

        internal Message(MessageType type, T data, Error error = null) : base(type, error) { Data = data; }

        public T Data { get; }

        public override Models.User GetUser() => Data as Models.User;
    }

    public class Error
    {
        public Error(int code, string message, int httpCode)
        {
            Code = code;
            Message = message;
            HttpCode = httpCode;
        }

        public readonly int Code;
        public readonly int HttpCode;
        public readonly string Message;
    }
}
