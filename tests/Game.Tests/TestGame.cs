using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the start does, on a copy of the repository's Assets folder.
public static class TestGame {

    static string assetsCopy;

    public static void Boot() {
        if (assetsCopy == null) {
            string assets = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../Assets"));
            assetsCopy = Path.Combine(Path.GetTempPath(), "GameTests_" + Guid.NewGuid().ToString("N"), "Assets");
            Copy(assets, assetsCopy);
        }
        Host.Boot(assetsCopy);
    }

    static void Copy(string from, string to) {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }
}
