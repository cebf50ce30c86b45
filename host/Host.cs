/*
 * Drives the game from typed text. Boot resets the engine loop, sets the data folder, registers
 * the scene builders and loads the first scene. Run then turns each line into a simulated input or
 * a query. Input commands set the mouse or a key and then step frames so game code sees them,
 * while click and show resolve a slash path through Find and show prints the object tree through
 * Show.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start does Unity's part and no more: a builder for each scene the game loads by name (the
// scenes themselves are not written; a builder only creates objects and adds components), the
// frame loop, and typed commands that stand for Unity's input devices and its screen.
public static class Host {

    public static void Boot(string dataPath) {
        EngineLoop.Reset();
        Application.dataPath = dataPath;
        // Builders must be registered before the LoadScene call that names one of them.
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        EngineLoop.RunFrame();
    }

    // Runs one typed command and returns what it printed.
    public static string Run(string line) {
        // Splitting on spaces with empty entries removed lets repeated spaces pass, and a blank or
        // all-space line yields no words and prints nothing.
        string[] args = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0) return "";
        switch (args[0]) {
            case "frames":
                RunFrames(int.Parse(args[1]));
                return "";
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[1], true));
                RunFrames(2);
                return "";
            case "tile":
                // Tiles are 10 world units apart: "tile 3 4" aims at world (30,40), which
                // Building_Ghost rounds back to tile (3,4).
                Vector3 world = new Vector3(int.Parse(args[1]) * 10f, int.Parse(args[2]) * 10f);
                Input.mousePosition = Camera.main.WorldToScreenPoint(world);
                EngineLoop.Hover(null);
                // The optional fourth word picks the mouse button; without it button 0 is pressed.
                Input.PressMouseButton(args.Length > 3 ? int.Parse(args[3]) : 0);
                RunFrames(2);
                return "";
            case "click":
                GameObject clicked = Find(args[1]);
                // A path that resolves to nothing prints a message and runs no frame.
                if (clicked == null) return "no object at " + args[1] + "\n";
                EngineLoop.Click(clicked);
                RunFrames(1);
                return "";
            case "show":
                StringBuilder text = new StringBuilder();
                if (args.Length > 1) {
                    GameObject shown = Find(args[1]);
                    if (shown == null) return "no object at " + args[1] + "\n";
                    Show(shown.transform, 0, text);
                } else {
                    foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects()) Show(root.transform, 0, text);
                }
                return text.ToString();
            case "quit":
                Application.Quit();
                return "";
        }
        return "unknown command: " + args[0] + "\n";
    }

    // Keeps running frames after a quit request: only the start stops on it.
    static void RunFrames(int count) {
        for (int i = 0; i < count; i++) EngineLoop.RunFrame();
    }

    // A path names a root object, then children below it: "Canvas/TopBar/Text".
    public static GameObject Find(string path) {
        string[] names = path.Split('/');
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects()) {
            // Roots may share a name: each match is tried in order, and the first whose whole path
            // resolves wins.
            if (root.name != names[0]) continue;
            Transform found = root.transform;
            for (int i = 1; i < names.Length && found != null; i++) found = FindChild(found, names[i]);
            if (found != null) return found.gameObject;
        }
        return null;
    }

    static Transform FindChild(Transform parent, string name) {
        foreach (Transform child in parent) {
            if (child.name == name) return child;
        }
        return null;
    }

    static void Show(Transform transform, int depth, StringBuilder text) {
        text.Append(' ', depth * 2).Append(transform.name);
        if (!transform.gameObject.activeSelf) text.Append(" [inactive]");
        Vector3 pos = transform.position;
        // Invariant culture keeps the point as decimal separator, and the format drops trailing
        // zeros: (12.34, 5) prints as (12.3,5).
        text.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.#},{1:0.#})", pos.x, pos.y));
        Text uiText;
        // Text and BitmapFontLabel are checked separately, so an object with both prints two
        // quoted strings.
        if (transform.TryGetComponent(out uiText) && !string.IsNullOrEmpty(uiText.text)) text.Append(" \"").Append(uiText.text).Append('"');
        BitmapFontLabel label;
        if (transform.TryGetComponent(out label) && !string.IsNullOrEmpty(label.text)) text.Append(" \"").Append(label.text).Append('"');
        SpriteRenderer spriteRenderer;
        // Sprites made by Scenes.Fill carry their field's name, which is what appears after
        // sprite:.
        if (transform.TryGetComponent(out spriteRenderer) && spriteRenderer.sprite != null) text.Append(" sprite:").Append(spriteRenderer.sprite.name);
        Image image;
        if (transform.TryGetComponent(out image) && image.sprite != null) text.Append(" sprite:").Append(image.sprite.name);
        text.Append('\n');
        // Children follow their parent depth-first, each two spaces deeper.
        foreach (Transform child in transform) Show(child, depth + 1, text);
    }
}
