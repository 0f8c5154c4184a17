// Stand-in for the Bugly crash-reporting plug-in (BuglyAgent): records its settings.
public static class BuglyAgent
{
    public static bool IsDebugMode { get; private set; }
    public static string AppId { get; private set; }

    public static void ConfigDebugMode(bool enable)
    {
        IsDebugMode = enable;
    }

    public static void InitWithAppId(string appId)
    {
        AppId = appId;
    }
}
