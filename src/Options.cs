/*
 * Keeps the game's settings and key bindings in static fields. It loads them from PlayerPrefs once
 * in init, writes them back in Save, and mirrors them to Steam cloud storage as one delimited
 * string. Until init runs, the fields keep their initializers. Save writes every stored setting to
 * PlayerPrefs, flushes, and by default calls Cloud_Save. Cloud_Load parses the cloud string into
 * the fields, then calls Save(false) so the local copy matches without writing back to the cloud.
 * Audio, vsync and background running are pushed to Unity through the Set methods as they change.
 */
using UnityEngine;
using System;

public static class Options {
	/// <summary>
	/// Set on the first init call so later calls return at once; nothing here resets it.
	/// </summary>
	public static bool isInit = false;
	/// <summary>
	/// Passed straight to QualitySettings.antiAliasing in init.
	/// </summary>
	public static int AA = 8;
	public static int UIScaling = 0;
	public static int ResolutionWidth;
	public static int ResolutionHeight;
	public static bool Fullscreen;
	public static int TooltipSize;
	/// <summary>
	/// Volumes are integers in tenths: GetAudio divides by 10, so 5 becomes 0.5 and 10 becomes 1.0.
	/// </summary>
	public static int MasterVol = 5;
	public static int MusicVol = 5;
	public static int SoundVol = 5;
	/// <summary>
	/// Kept at 0 or 1 by SetVSync; GetVSync treats only 1 as on.
	/// </summary>
	public static int VSyncCount = 0;
	public static string SteamId = "-1";
	/// <summary>
	/// These defaults hold until init reads PlayerPrefs; each binding is persisted by its KeyCode
	/// name.
	/// </summary>
	public static KeyCode K_PanLeft = KeyCode.A;
	public static KeyCode K_PanUp = KeyCode.W;
	public static KeyCode K_PanRight = KeyCode.D;
	public static KeyCode K_PanDown = KeyCode.S;
	public static KeyCode K_SpeedPause = KeyCode.BackQuote;
	public static KeyCode K_SpeedNormal = KeyCode.Alpha1;
	public static KeyCode K_SpeedUltra = KeyCode.Alpha3;
	public static KeyCode K_ZoomIn = KeyCode.KeypadPlus;
	public static KeyCode K_ZoomOut = KeyCode.KeypadMinus;
	public static KeyCode K_Menu = KeyCode.Escape;
	public static KeyCode K_Rotate = KeyCode.R;
	public static KeyCode K_CenterCamera = KeyCode.Space;
	public static KeyCode K_Storage = KeyCode.F;
	public static KeyCode K_Road = KeyCode.E;
	public static KeyCode K_DragRoute = KeyCode.Q;
	public static KeyCode K_Demolish = KeyCode.B;
	public static KeyCode K_Main = KeyCode.V;
	public static KeyCode K_Contracts = KeyCode.C;
	public static KeyCode K_RouteList = KeyCode.X;
    public static KeyCode K_HouseWorker = KeyCode.T;
    public static KeyCode K_HouseResearcher = KeyCode.G;
    public static KeyCode K_HouseEngineer = KeyCode.Y;
    public static KeyCode K_HouseExpert = KeyCode.H;
	public static KeyCode K_CloseAllWindows = KeyCode.Z;
    public static KeyCode K_Sleep = KeyCode.L;
	public static bool MapScrolling = true;
	public static bool RunInBackground = true;
	public static int PanSpeed = 5;
	public static bool AutoLoadDefault = true;
	
	/// <summary>
	/// Runs only once per session because of isInit. Each PlayerPrefs read supplies a fallback for
	/// a missing key, and these fallbacks do not always match the field initializers: a missing
	/// SoundVolume reads as 10 and a missing RunInBackground as false.
	/// </summary>
	public static void init() {
		if (isInit) {
			return;
		}
		isInit = true;
		
		// On the very first run no FirstTime key exists, so the current screen size and fullscreen
		// are stored. The reads below then get these values instead of their 1024x768 and windowed
		// fallbacks.
		if (PlayerPrefs.GetInt("FirstTime", 0) == 0) {
			PlayerPrefs.SetInt("ResolutionWidth", Screen.width);
			PlayerPrefs.SetInt("ResolutionHeight", Screen.height);
			SetBool("Fullscreen", true);
			PlayerPrefs.SetInt("FirstTime", 1);
		}
		
		Debug.Log("Load Options");
		ResolutionWidth = PlayerPrefs.GetInt ("ResolutionWidth", 1024);
		ResolutionHeight = PlayerPrefs.GetInt ("ResolutionHeight", 768);
		Fullscreen = Options.GetBool ("Fullscreen", false);
		
		AA = PlayerPrefs.GetInt ("AA", 8);
		// Applied to Unity right away; the resolution and fullscreen values are only loaded into
		// fields here.
		QualitySettings.antiAliasing = AA;
		
		UIScaling = PlayerPrefs.GetInt("UIScaling", 0);
		
		VSyncCount = PlayerPrefs.GetInt ("VSyncCount", 0);

		MasterVol = PlayerPrefs.GetInt ("MasterVolume", 5);
		MusicVol = PlayerPrefs.GetInt ("MusicVolume", 5);
		SoundVol = PlayerPrefs.GetInt ("SoundVolume", 10);

		//Keybinds
		K_PanLeft = (KeyCode) Enum.Parse (typeof(KeyCode), PlayerPrefs.GetString ("K_PanLeft", "A"));
		// Each binding is stored as its KeyCode name. Enum.Parse throws if a stored string is not
		// a KeyCode name, which would end init before the remaining settings are read.
		K_PanUp = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_PanUp", "W"));
		K_PanRight = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_PanRight", "D"));
		K_PanDown = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_PanDown", "S"));
		K_SpeedPause = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_SpeedPause", "BackQuote"));
		K_SpeedNormal = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_SpeedNormal", "Alpha1"));
		K_SpeedUltra = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_SpeedUltra", "Alpha3"));
		K_ZoomIn = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_ZoomIn", "KeypadPlus"));
		K_ZoomOut = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_ZoomOut", "KeypadMinus"));
		K_Menu = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu", "Escape"));
		K_Rotate = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_Rotate", "R"));
		K_CenterCamera = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_CenterCamera", "Space"));
		K_Storage = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_Storage", "F"));
		K_Road = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_Road", "E"));
		K_DragRoute = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_DragRoute", "Q"));
		K_Demolish = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_Demolish", "B"));
		K_Main = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_Main", "V"));
		K_Contracts = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_Contracts", "C"));
		K_RouteList = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString ("K_RouteList", "X"));
		K_HouseWorker = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_HouseWorker", "T"));
		K_HouseResearcher = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_HouseResearcher", "G"));
		K_HouseEngineer = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_HouseEngineer", "Y"));
		K_HouseExpert = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_HouseExpert", "H"));
		K_CloseAllWindows = (KeyCode)Enum.Parse (typeof(KeyCode), PlayerPrefs.GetString ("K_CloseAllWindows", "Z"));
		K_Sleep = (KeyCode)Enum.Parse (typeof(KeyCode), PlayerPrefs.GetString ("K_Sleep", "L"));

		MapScrolling = Options.GetBool ("MapScrolling", true);
		RunInBackground = Options.GetBool ("RunInBackground", false);
		
		AutoLoadDefault = GetBool ("AutoLoadDefault", true);
		
		PanSpeed = PlayerPrefs.GetInt ("PanSpeed", 5);
		
		TooltipSize = PlayerPrefs.GetInt ("TooltipSize", 5);
		
		// Round-trips VSyncCount through GetVSync, so a stored value other than 1, such as 2,
		// becomes 0, and applies the result to QualitySettings.
		SetVSync (GetVSync ());
		SetRunInBackground(RunInBackground);

		// Master is the only volume applied to Unity here, as AudioListener.volume; music and
		// sound levels stay in fields for GetAudio callers.
		AudioListener.volume = GetAudio (AudioType.Master);
	}
	
	/// <summary>
	/// Builds a label for a key. The number-row keys Alpha0 to Alpha9 become their digit, for
	/// example Alpha3 gives "3"; every other key gives its enum name, such as "BackQuote".
	/// </summary>
	public static string GetKeyString(KeyCode keyCode) {
		switch(keyCode) {
		case KeyCode.Alpha1:
			return "1";
		case KeyCode.Alpha2:
			return "2";
		case KeyCode.Alpha3:
			return "3";
		case KeyCode.Alpha4:
			return "4";
		case KeyCode.Alpha5:
			return "5";
		case KeyCode.Alpha6:
			return "6";
		case KeyCode.Alpha7:
			return "7";
		case KeyCode.Alpha8:
			return "8";
		case KeyCode.Alpha9:
			return "9";
		case KeyCode.Alpha0:
			return "0";
		default:
			return keyCode.ToString();
		}
	}
	
	/// <summary>
	/// Selects which of the three volume fields SetAudio, GetAudioInt and GetAudio work on.
	/// </summary>
	public enum AudioType {
		Master,
		Music,
		Sound
	}
	/// <summary>
	/// Stores the new level; only Master also updates AudioListener.volume at once. Nothing is
	/// persisted until Save.
	/// </summary>
	public static void SetAudio(AudioType audioType, int vol) {
		switch(audioType) {
		case AudioType.Master:
			MasterVol = vol;
			AudioListener.volume = GetAudio (AudioType.Master);
			break;
		case AudioType.Music:
			MusicVol = vol;
			break;
		case AudioType.Sound:
			SoundVol = vol;
			break;
		}
	}
	/// <summary>
	/// Returns the raw tenths value; an AudioType outside the enum falls back to the master level.
	/// </summary>
	public static int GetAudioInt(AudioType audioType) {
		switch(audioType) {
		case AudioType.Master:
			return MasterVol;
		case AudioType.Music:
			return MusicVol;
		case AudioType.Sound:
			return SoundVol;
		default:
			return MasterVol;
		}
	}
	/// <summary>
	/// Converts tenths to Unity's volume scale, for example MusicVol 7 gives 0.7; values are not
	/// clamped.
	/// </summary>
	public static float GetAudio(AudioType audioType) {
		switch(audioType) {
		case AudioType.Master:
			return (MasterVol/10.0f);
		case AudioType.Music:
			return (MusicVol/10.0f);
		case AudioType.Sound:
			return (SoundVol/10.0f);
		default:
			return (MasterVol/10.0f);
		}
	}
	
	/// <summary>
	/// Updates the field and Application.runInBackground together so they stay in step.
	/// </summary>
	public static void SetRunInBackground(bool value) {
		RunInBackground = value;
		Application.runInBackground = RunInBackground;
	}
	
	/// <summary>
	/// Maps the flag to a vsync count of 1 or 0 and applies it to QualitySettings immediately.
	/// </summary>
	public static void SetVSync(bool VSync) {
		if (VSync) {
			VSyncCount = 1;
		} else {
			VSyncCount = 0;
		}
		QualitySettings.vSyncCount = VSyncCount;
	}
	public static bool GetVSync() {
		return VSyncCount == 1 ? true : false;
	}
	
	/// <summary>
	/// Reassigns every binding currently equal to keyCheck to keyReplace, so several actions can
	/// change in one call. When no binding matches, or keyCheck equals keyReplace, nothing changes.
	/// Changes stay in memory until Save.
	/// </summary>
	public static void CheckKeyUsed(KeyCode keyCheck, KeyCode keyReplace) {
		if (keyCheck == K_PanUp) {
			K_PanUp = keyReplace;
		}
		if (keyCheck == K_PanDown) {
			K_PanDown = keyReplace;
		}
		if (keyCheck == K_PanLeft) {
			K_PanLeft = keyReplace;
		}
		if (keyCheck == K_PanRight) {
			K_PanRight = keyReplace;
		}
		if (keyCheck == K_SpeedPause) {
			K_SpeedPause = keyReplace;
		}
		if (keyCheck == K_SpeedNormal) {
			K_SpeedNormal = keyReplace;
		}
		if (keyCheck == K_SpeedUltra) {
			K_SpeedUltra = keyReplace;
		}
		if (keyCheck == K_ZoomIn) {
			K_ZoomIn = keyReplace;
		}
		if (keyCheck == K_ZoomOut) {
			K_ZoomOut = keyReplace;
		}
		if (keyCheck == K_Menu) {
			K_Menu = keyReplace;
		}
		if (keyCheck == K_Rotate) {
			K_Rotate = keyReplace;
		}
		if (keyCheck == K_CenterCamera) {
			K_CenterCamera = keyReplace;
		}
		if (keyCheck == K_Storage) {
			K_Storage = keyReplace;
		}
		if (keyCheck == K_Road) {
			K_Road = keyReplace;
		}
		if (keyCheck == K_DragRoute) {
			K_DragRoute = keyReplace;
		}
		if (keyCheck == K_Demolish) {
			K_Demolish = keyReplace;
		}
		if (keyCheck == K_Main) {
			K_Main = keyReplace;
		}
		if (keyCheck == K_Contracts) {
			K_Contracts = keyReplace;
		}
		if (keyCheck == K_RouteList) {
			K_RouteList = keyReplace;
		}
		if (keyCheck == K_HouseWorker) {
			K_HouseWorker = keyReplace;
		}
		if (keyCheck == K_HouseResearcher) {
			K_HouseResearcher = keyReplace;
		}
		if (keyCheck == K_HouseEngineer) {
			K_HouseEngineer = keyReplace;
		}
		if (keyCheck == K_HouseExpert) {
			K_HouseExpert = keyReplace;
		}
		if (keyCheck == K_CloseAllWindows) {
			K_CloseAllWindows = keyReplace;
		}
		if (keyCheck == K_Sleep) {
			K_Sleep = keyReplace;
		}
	}
	
	/// <summary>
	/// Writes every persisted setting to PlayerPrefs under the same keys init reads, so keys and
	/// value formats here must stay in step with init. Apart from master volume, nothing is applied
	/// to Unity here.
	/// </summary>
	public static void Save(bool saveCloud = true) {
		PlayerPrefs.SetInt("AA", AA);
		PlayerPrefs.SetInt("UIScaling", UIScaling);

		PlayerPrefs.SetInt("ResolutionWidth", ResolutionWidth);
		PlayerPrefs.SetInt("ResolutionHeight", ResolutionHeight);
		SetBool("Fullscreen", Fullscreen);

		PlayerPrefs.SetInt("MasterVolume", MasterVol);
		PlayerPrefs.SetInt("MusicVolume", MusicVol);
		PlayerPrefs.SetInt("SoundVolume", SoundVol);

		PlayerPrefs.SetInt("VSyncCount", VSyncCount);

		PlayerPrefs.SetString("K_PanLeft", K_PanLeft.ToString ());
		PlayerPrefs.SetString("K_PanUp", K_PanUp.ToString ());
		PlayerPrefs.SetString("K_PanRight", K_PanRight.ToString ());
		PlayerPrefs.SetString("K_PanDown", K_PanDown.ToString ());
		PlayerPrefs.SetString("K_SpeedPause", K_SpeedPause.ToString ());
		PlayerPrefs.SetString("K_SpeedNormal", K_SpeedNormal.ToString ());
		PlayerPrefs.SetString("K_SpeedUltra", K_SpeedUltra.ToString ());
		PlayerPrefs.SetString("K_ZoomIn", K_ZoomIn.ToString ());
		PlayerPrefs.SetString("K_ZoomOut", K_ZoomOut.ToString ());
		PlayerPrefs.SetString("K_Menu", K_Menu.ToString ());
		PlayerPrefs.SetString("K_Rotate", K_Rotate.ToString ());
		PlayerPrefs.SetString("K_CenterCamera", K_CenterCamera.ToString ());
		PlayerPrefs.SetString("K_Storage", K_Storage.ToString ());
		PlayerPrefs.SetString("K_Road", K_Road.ToString ());
		PlayerPrefs.SetString("K_DragRoute", K_DragRoute.ToString ());
		PlayerPrefs.SetString("K_Demolish", K_Demolish.ToString ());
		PlayerPrefs.SetString("K_Main", K_Main.ToString ());
		PlayerPrefs.SetString("K_Contracts", K_Contracts.ToString ());
		PlayerPrefs.SetString("K_RouteList", K_RouteList.ToString ());
		PlayerPrefs.SetString("K_HouseWorker", K_HouseWorker.ToString ());
		PlayerPrefs.SetString("K_HouseResearcher", K_HouseResearcher.ToString ());
		PlayerPrefs.SetString("K_HouseEngineer", K_HouseEngineer.ToString ());
		PlayerPrefs.SetString("K_HouseExpert", K_HouseExpert.ToString ());
		PlayerPrefs.SetString("K_CloseAllWindows", K_CloseAllWindows.ToString ());
		PlayerPrefs.SetString("K_Sleep", K_Sleep.ToString ());
		SetBool ("MapScrolling", MapScrolling);
		PlayerPrefs.SetInt ("PanSpeed", PanSpeed);
		SetBool ("RunInBackground", RunInBackground);
		
		SetBool ("AutoLoadDefault", AutoLoadDefault);
		
		PlayerPrefs.SetInt ("TooltipSize", TooltipSize);

		AudioListener.volume = GetAudio (AudioType.Master);

		// Flushes the PlayerPrefs writes above to disk.
		PlayerPrefs.Save ();
		
		// Cloud_Load passes false so that loaded cloud values are stored locally without being
		// written back.
		if (saveCloud){
			Cloud_Save();
		}
	}
	
	/// <summary>
	/// Stores a bool as the int 1 or 0, the form both GetBool overloads read.
	/// </summary>
	public static void SetBool(string name, bool booleanValue){
		PlayerPrefs.SetInt(name, booleanValue ? 1 : 0);
	}
	
	// Get a boolean value for key.  Returns false if key does not exist.
	public static bool GetBool(string name) {
		// Only exactly 1 counts as true, so any other stored int reads as false.
		return PlayerPrefs.GetInt(name) == 1 ? true : false;
	}
	
	// Get a boolean value for key, with specified default value.
	public static bool GetBool(string name, bool defaultValue) {
		// HasKey is checked first because the one-argument overload cannot tell a missing key from
		// a stored false.
		if (PlayerPrefs.HasKey(name)){
			return GetBool(name);
		}
		return defaultValue;
	}
	
	/// <summary>
	/// Packs the settings into 39 array entries, 0 to 38, whose positions are the format Cloud_Load
	/// reads. Existing fields must keep their index and new ones go at the end. The order differs
	/// from both PlayerPrefs and declaration order; for example K_Rotate sits at 35. Bools become
	/// "True" or "False" and keys become their enum names, which bool.Parse and Enum.Parse accept.
	/// </summary>
	public static void Cloud_Save() {
		string[] save = {
			""+AA,
			""+UIScaling,
			""+ResolutionWidth, //2
			""+ResolutionHeight, //3
			""+Fullscreen, //4
			""+MasterVol, //5
			""+MusicVol, //6
			""+SoundVol, //7
			""+VSyncCount, //8
			""+K_PanLeft, //9
			""+K_PanUp,
			""+K_PanRight,
			""+K_PanDown,
			""+K_SpeedPause,
			""+K_SpeedNormal,
			""+K_SpeedUltra, //15
			""+K_ZoomIn, //16
			""+K_ZoomOut, //17
			""+K_Menu, //18
			""+K_CenterCamera, //19
			""+MapScrolling, //20
			""+PanSpeed, //21
			""+RunInBackground, //22
			""+TooltipSize, //23
			""+K_Storage, //24
			""+K_Road, //25
			""+K_DragRoute, //26
			""+K_Demolish, //27
			""+K_Main, //28
			""+K_Contracts, //29
			""+K_RouteList, //30
			""+K_HouseWorker, //31
			""+K_HouseResearcher, //32
			""+K_HouseEngineer, //33
			""+K_HouseExpert, //34
			""+K_Rotate, //35
			""+K_CloseAllWindows, //36
			""+K_Sleep, //37
			""+AutoLoadDefault};
		// Joins with "|:|"; Cloud_Load splits on the same separator, so it must not appear inside
		// any value.
		string saveString = string.Join ("|:|", save);
		// The result of Steamworks_Cloud.Save is only logged; no retry happens here.
		Debug.Log("Cloud Save: " + (Steamworks_Cloud.Save("options", saveString) ? "Success" : "Failed"));
	}
	/// <summary>
	/// Reads the string stored under "options" and, unless it equals SteamHandler.emptySavefile,
	/// overwrites the fields by position. int.Parse, bool.Parse and Enum.Parse throw on malformed
	/// entries, and an entry missing before index 36 makes the array access throw.
	/// </summary>
	public static void Cloud_Load() {
		string saveString = Steamworks_Cloud.Load("options");
		if (saveString != SteamHandler.emptySavefile) {
			string[] save = saveString.Split(new string[] {"|:|"}, StringSplitOptions.None);
			
			AA = int.Parse(save [0]);
			UIScaling = int.Parse(save [1]);
			ResolutionWidth = int.Parse (save [2]);
			ResolutionHeight = int.Parse (save [3]);
			Fullscreen = bool.Parse (save [4]);
			MasterVol = int.Parse (save [5]);
			MusicVol = int.Parse(save [6]);
			SoundVol = int.Parse(save [7]);
			VSyncCount = int.Parse(save [8]);
			K_PanLeft = (KeyCode) Enum.Parse (typeof(KeyCode), save [9]);
			K_PanUp = (KeyCode) Enum.Parse (typeof(KeyCode), save [10]);
			K_PanRight = (KeyCode) Enum.Parse (typeof(KeyCode), save [11]);
			K_PanDown = (KeyCode) Enum.Parse (typeof(KeyCode), save [12]);
			K_SpeedPause = (KeyCode) Enum.Parse (typeof(KeyCode), save [13]);
			K_SpeedNormal = (KeyCode) Enum.Parse (typeof(KeyCode), save [14]);
			K_SpeedUltra = (KeyCode) Enum.Parse (typeof(KeyCode), save [15]);
			K_ZoomIn = (KeyCode) Enum.Parse (typeof(KeyCode), save [16]);
			K_ZoomOut = (KeyCode) Enum.Parse (typeof(KeyCode), save [17]);
			K_Menu = (KeyCode) Enum.Parse (typeof(KeyCode), save [18]);
			K_CenterCamera = (KeyCode) Enum.Parse (typeof(KeyCode), save [19]);
			MapScrolling = bool.Parse (save [20]);
			PanSpeed = int.Parse (save [21]);
			RunInBackground = bool.Parse (save [22]);
			TooltipSize = int.Parse (save [23]);
			K_Storage = (KeyCode) Enum.Parse (typeof(KeyCode), save [24]);
			K_Road = (KeyCode) Enum.Parse (typeof(KeyCode), save [25]);
			K_DragRoute = (KeyCode) Enum.Parse (typeof(KeyCode), save [26]);
			K_Demolish = (KeyCode) Enum.Parse (typeof(KeyCode), save [27]);
			K_Main = (KeyCode) Enum.Parse (typeof(KeyCode), save [28]);
			K_Contracts = (KeyCode) Enum.Parse (typeof(KeyCode), save [29]);
			K_RouteList = (KeyCode) Enum.Parse (typeof(KeyCode), save [30]);
			K_HouseWorker = (KeyCode) Enum.Parse (typeof(KeyCode), save [31]);
			K_HouseResearcher = (KeyCode) Enum.Parse (typeof(KeyCode), save [32]);
			K_HouseEngineer = (KeyCode) Enum.Parse (typeof(KeyCode), save [33]);
			K_HouseExpert = (KeyCode) Enum.Parse (typeof(KeyCode), save [34]);
			K_Rotate = (KeyCode) Enum.Parse (typeof(KeyCode), save [35]);
			// Before indices 36, 37 and 38 are read, MyUtils.StringArrPushIfIndex is given the
			// same defaults init uses for those settings: "Z", "L" and "True".
			MyUtils.StringArrPushIfIndex(36, ref save, "Z");
			K_CloseAllWindows = (KeyCode) Enum.Parse (typeof(KeyCode), save [36]);
			MyUtils.StringArrPushIfIndex(37, ref save, "L");
			K_Sleep = (KeyCode) Enum.Parse (typeof(KeyCode), save [37]);
			MyUtils.StringArrPushIfIndex(38, ref save, "True");
			AutoLoadDefault = bool.Parse(save [38]);
			
			// Persists the loaded values locally without triggering another cloud save; this also
			// applies master volume.
			Save (false);
			
			// Applies the loaded vsync count, turning any value other than 1 into 0.
			SetVSync (GetVSync ());
			
			Debug.Log("Cloud Load: Success");
			// Asks Window_Options to refresh once all fields have changed.
			Window_Options.RefreshAll_Static();
		} else {
			Debug.Log("Cloud Load: Failed");
		}
	}
}
