/// <summary>
/// What Steamworks_Cloud.Load answers when there is no cloud file to read.
/// </summary>
public static class SteamHandler {
    public const string emptySavefile = "";
}
