using System.Text;
using Steamworks;

/// <summary>
/// Steam Cloud files. While Steam is not initialized nothing is stored, and Load answers
/// SteamHandler.emptySavefile.
/// </summary>
public static class Steamworks_Cloud {

    // Runs once Steam has started, so the options stored in the cloud replace the local ones.
    public static void Init() {
        Options.Cloud_Load();
    }

    public static bool Save(string fileName, string content) {
        if (!SteamManager.Initialized) {
            return false;
        }
        byte[] data = Encoding.UTF8.GetBytes(content);
        return SteamRemoteStorage.FileWrite(fileName, data, data.Length);
    }

    public static string Load(string fileName) {
        if (!SteamManager.Initialized || !SteamRemoteStorage.FileExists(fileName)) {
            return SteamHandler.emptySavefile;
        }
        byte[] data = new byte[SteamRemoteStorage.GetFileSize(fileName)];
        int read = SteamRemoteStorage.FileRead(fileName, data, data.Length);
        return Encoding.UTF8.GetString(data, 0, read);
    }

    public static void SaveScenarioToCloud(string scenarioName, string compressedText) {
        Save(scenarioName + ".scn", compressedText);
    }
}
