// Stands in for Java com.unity3d.player.UnityPlayer (its static currentActivity, a plain stand-in android.app.Activity).
namespace StubsAndroid
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public static class UnityPlayerStub
    {
        public sealed class Activity
        {
        }

        public static readonly object currentActivity = new Activity();
    }
}
