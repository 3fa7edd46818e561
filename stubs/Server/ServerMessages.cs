// Stand-in for the online game server's messages, as the client names them.
namespace Dravetix.Server
{
    public enum LoginResult
    {
        Success,
        AccountNotExist,
        Failed,
    }

    public enum AccountResult
    {
        Success,
        Failed,
    }

    /// <summary>
    /// The server's answer to a login.
    /// </summary>
    public class LoginReplyMessage
    {
    }

    public class AccountArgs
    {
        public string deviceID;
    }

    public enum DevicePlatform
    {
        IOS,
        Android,
    }

    public class PlatformInfo
    {
        public DevicePlatform devicePlatform;
    }
}
