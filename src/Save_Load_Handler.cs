using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

/// <summary>
/// Save files and the compressed form of scenarios and saves: GZip, then Base64, so the text stays
/// on one line and holds none of the game's separators.
/// </summary>
public static class Save_Load_Handler {

    public static string lastSaveTime;

    public static string GetCompressedString(string text) {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        using (MemoryStream memoryStream = new MemoryStream()) {
            using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress)) {
                gZipStream.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(memoryStream.ToArray());
        }
    }

    public static string GetUnCompressedString(string text) {
        using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(text)))
        using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
        using (StreamReader streamReader = new StreamReader(gZipStream, Encoding.UTF8)) {
            return streamReader.ReadToEnd();
        }
    }

    private static string GetSavesFolder() {
        return Application.dataPath + "/Saves/";
    }

    private static string GetSavePath(string saveName) {
        return GetSavesFolder() + saveName + ".sav";
    }

    /// <summary>
    /// The names Load takes, in file name order, for the main menu's Load list.
    /// </summary>
    public static string[] GetSaveNames() {
        if (!Directory.Exists(GetSavesFolder())) {
            return new string[0];
        }
        string[] saves = Directory.GetFiles(GetSavesFolder(), "*.sav");
        Array.Sort(saves, StringComparer.Ordinal);
        return Array.ConvertAll(saves, Path.GetFileNameWithoutExtension);
    }

    public static void Save(string saveName, string saveString) {
        Directory.CreateDirectory(GetSavesFolder());
        File.WriteAllText(GetSavePath(saveName), GetCompressedString(saveString));
        lastSaveTime = DateTime.Now.ToString("HH:mm");
        Debug.Log("Saved Game: " + saveName);
    }

    /// <summary>
    /// Reads a save for SaveLoad. The caller then sets GameHandler.load and loads the game scene.
    /// </summary>
    public static void Load(string saveName) {
        SaveLoad.saveString = GetUnCompressedString(File.ReadAllText(GetSavePath(saveName)));
    }

    /// <summary>
    /// Not a 'd' name, so Scenario_Info.Save writes it as a user scenario folder.
    /// </summary>
    public static string GetUniqueSandboxName() {
        string sandboxName;
        do {
            sandboxName = "uSandbox_" + MyUtils.GetIdStringLong(10);
        } while (Directory.Exists(GameHandler.SCENARIOS_LOC + sandboxName));
        return sandboxName;
    }
}
