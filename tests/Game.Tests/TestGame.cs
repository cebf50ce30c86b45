using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the start does, on a copy of the repository's Assets folder.
public static partial class TestGame {

    static string assetsCopy;

    public static void Boot() {
        if (assetsCopy == null) {
            string assets = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../Assets"));
            assetsCopy = Path.Combine(Path.GetTempPath(), "GameTests_" + Guid.NewGuid().ToString("N"), "Assets");
            Copy(assets, assetsCopy);
        }
        // Each boot starts as a new process would: the game's once-a-process setup runs again.
        Dont_Destroy_Creator.created = false;
        Host.Boot(assetsCopy);
    }

    // Runs frames until done answers true, at most maxFrames; answers whether it did.
    public static bool RunUntil(Func<bool> done, int maxFrames) {
        for (int i = 0; i < maxFrames; i++) {
            if (done()) return true;
            Host.Run("frames 1");
        }
        return done();
    }

    static void Copy(string from, string to) {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }
}
