using UnityEngine;

/// <summary>
/// The hardware cursor. SetCursor only records the wanted cursor; Update, run every frame by
/// CursorManager_Updater, swaps the image when it differs from the one shown.
/// </summary>
public static class CursorManager {

    public enum CursorType {
        Arrow,
    }

    private static CursorType cursorType;
    private static CursorType? shownCursorType;

    public static void SetCursor(CursorType cursorType) {
        CursorManager.cursorType = cursorType;
    }

    public static void Update() {
        if (shownCursorType == cursorType) return;
        shownCursorType = cursorType;
        // The textures are Resources/Cursors/<CursorType>, with the hotspot at the top-left tip.
        Cursor.SetCursor((Texture2D)Resource_Loader.Load("Cursors/" + cursorType), Vector2.zero, CursorMode.Auto);
    }
}
