// Stand-in for the IGAWorks ad and push SDK: the Android plugin keeps what it was told, the iOS plugins do nothing.
using System;

namespace IgaworksUnityAOS
{
    public static class IgaworksUnityPluginAOS
    {
        public static event Action<bool> OnRequestPopupResource;

        public static void InitPlugin() { }

        public static class Common
        {
            public static string userId;
            public static bool sessionOpen;
            public static void startApplication() { }
            public static void setUserId(string id) => userId = id;
            public static void startSession() => sessionOpen = true;
            public static void endSession() => sessionOpen = false;
        }

        public static class LiveOps
        {
            public static bool pushEnabled;
            public static string popupShown;
            public static void initialize() { }
            public static void setNotificationIconName(string name) { }
            public static void enableService(bool enable) => pushEnabled = enable;
            public static void resume() { }
            public static void requestPopupResource() => OnRequestPopupResource?.Invoke(true);
            public static void showPopUp(string spaceKey) => popupShown = spaceKey;
        }
    }
}

namespace AdPopcornSDK
{
    public static class IgaworksCorePluginIOS
    {
        public static void IgaworksCoreWithAppKey(string mediaId, string appKey) { }
        public static void SetCallbackHandler(string handler) { }
        public static void SetLogLevel(int level) { }
        public static void SetIgaworksCoreDelegate() { }
        public static void SetUserId(string userId) { }
    }

    public static class LiveOpsPluginIOS
    {
        public static void LiveOpsSetCallbackHandler(string handler) { }
        public static void LiveOpsInitPush() { }
        public static void LiveOpsSetRemotePushEnable(bool enable) { }
        public static void LiveOpsPopupGetPopups() { }
        public static void LiveOpsPopupShowPopups(string spaceKey) { }
    }
}
