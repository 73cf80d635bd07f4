// Stand-in for the Unity player's Java class com.unity3d.player.UnityPlayer (stubs/Android): the current activity and UnitySendMessage, by which the Java side answers the app.
using UnityEngine;

namespace Android
{
    public static class UnityPlayer
    {
        public static readonly UnityPlayerActivity currentActivity = new UnityPlayerActivity();

        /// <summary>Delivers message to the method of that name on the active GameObject of that name, as SendMessage does.</summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            GameObject receiver = GameObject.Find(gameObjectName);
            if (receiver == null)
            {
                Debug.LogWarning("UnitySendMessage: object " + gameObjectName + " not found");
                return;
            }
            receiver.SendMessage(methodName, message);
        }
    }
}
