// Stands in for part of the Unity engine: UnityEngine.SocialPlatforms (only a namespace anchor is needed).
namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }
}
