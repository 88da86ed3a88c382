using System;
using Zensator.Network;

namespace Zensator.DinoBlock
{
    public static class NetworkManager
    {
        public static bool isLogin;

        /// <summary>
        /// Not awaited by callers: isLogin turns true once the server answers "Success"; any failure
        /// is logged and isLogin stays false.
        /// </summary>
        public static async void Login()
        {
            try
            {
                var (message, _) = await JWebRequest.SendWebMessage<DbNetData_User>(eWebRequestMethod.Post, "Login", DbNetDataCenter.User);
                if (message == "Success")
                {
                    isLogin = true;
                    JLogger.Write("Login: Success");
                }
                else
                {
                    JLogger.WriteError($"Login failed: {message}");
                }
            }
            catch (Exception e)
            {
                JLogger.WriteError($"Login failed: {e.Message}");
            }
        }
    }
}
