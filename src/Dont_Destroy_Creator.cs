/*
 * Sets up the game-wide services once per run. The first instance to wake fixes the frame rate and
 * culture and starts sound, options and external sprites. It then creates persistent objects for
 * time, Steam, cursor, stats, music and a bitmap font. The static created flag makes any later
 * copy destroy itself instead.
 */
using UnityEngine;

public class Dont_Destroy_Creator : MonoBehaviour {
  public static Dont_Destroy_Creator instance = null;
  public static bool created = false;

  public static GameObject bitmapFont_20000;
  void Awake() {
    // The static flag outlives scene loads, so a copy of this object in a reloaded scene is
    // removed before it can run setup a second time.
    if (created) {
      // else kill yourself
      Destroy(this.gameObject);
    } else {
      // In Unity, -1 means the platform's default frame rate rather than a fixed cap.
      Application.targetFrameRate = -1;
      // Pinning both cultures to en-US keeps number formatting and parsing the same on every
      // player's locale.
      System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
      System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");

      Debug.Log("Dont_Destroy_Creator.Init();");

      Debug.Log("OS:" + Application.platform + " Version: 1.09");

      instance = this;
      gameObject.AddComponent<Dont_Destroy_On_Load>();
      Sound_Manager.Init();
      Options.init();
      SpriteHolder.LoadExternalSprites();

      GameObject timeManagerGO = new GameObject();
      timeManagerGO.name = "TimeManager_Updater";
      timeManagerGO.AddComponent<Dont_Destroy_On_Load>();
      timeManagerGO.AddComponent<TimeManager_Updater>();
      // Steamworks_Stats checks SteamManager.Initialized in its Start, which runs after this
      // Awake, so both components share this persistent object.
      timeManagerGO.AddComponent<SteamManager>();
      timeManagerGO.AddComponent<CursorManager_Updater>();
      timeManagerGO.AddComponent<Steamworks_Stats>();

      GameObject musicPlayerGO = new GameObject();
      musicPlayerGO.name = "Music_Player";
      musicPlayerGO.AddComponent<Dont_Destroy_On_Load>();
      musicPlayerGO.AddComponent<Music_Player>();

      GameObject bmp = new GameObject();
      bmp.name = "BitmapFont_20000";
      bmp.AddComponent<Dont_Destroy_On_Load>();
      BitmapFont bitmap = bmp.AddComponent<BitmapFont>();
      // The same font assets serve as both the normal and the retina versions.
      bitmap.FontDescription = (TextAsset)Resource_Loader.Load("font20000dollarbail");
      bitmap.RetinaFontDescription = (TextAsset)Resource_Loader.Load("font20000dollarbail");
      bitmap.FontTexture = (Texture2D)Resource_Loader.Load("font20000dollarbail_0");
      bitmap.RetinaFontTexture = (Texture2D)Resource_Loader.Load("font20000dollarbail_0");
      bitmapFont_20000 = bmp;

      // Set only after every step above, so an exception earlier leaves the guard false.
      created = true;
    }

  }
}
