// Sign-in service stand-in: the local user always signs in.
using System;

namespace UnityEngine
{
    public class LocalUser
    {
        public bool authenticated;
        public string id;
        public string userName;

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            id = "local_" + Environment.UserName;
            userName = Environment.UserName;
            callback(true);
        }
    }

    public static class Social
    {
        /// <summary>
        /// This stub makes localUser a settable field; Unity's Social.localUser is a get-only
        /// property.
        /// </summary>
        public static LocalUser localUser = new LocalUser();
    }
}
