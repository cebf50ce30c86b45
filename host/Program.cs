using System;
using System.IO;
using UnityEngine;

public static class Program {

    // Starts at the first scene with the repository's Assets folder, then reads one command a line
    // until the game asks to quit or the input ends.
    public static void Main(string[] args) {
        string dataPath = args.Length > 0 ? args[0] : Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../Assets"));
        Host.Boot(dataPath);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
            Console.Write(Host.Run(line));
        }
    }
}
