using System;
using System.IO;
using System.Text;
using Steamworks;
using UnityEngine;

/// <summary>
/// Singleton that owns the Steam API lifetime. Reading Instance creates the object when none
/// exists, so even checking Initialized can start Steam.
/// </summary>
[DisallowMultipleComponent]
internal class SteamManager : MonoBehaviour {
	private static SteamManager s_instance;

	private static bool s_EverInialized;

	private bool m_bInitialized;

	private SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

	private Callback<PersonaStateChange_t> m_PersonaStateChange;

	private static SteamManager Instance {
		get { return s_instance ?? (new GameObject("SteamManager").AddComponent<SteamManager>()); }
	}

	public static bool Initialized {
		get { return Instance.m_bInitialized; }
	}

	private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText) {
		Debug.LogWarning(pchDebugText);
	}

	private void Awake() {
		// Only one instance of SteamManager at a time!
		if(s_instance != null) {
			// A second copy is destroyed before it touches s_instance or Steam. OnDestroy then
			// returns early for it because it is not the registered instance.
			Destroy(gameObject);
			return;
		}
		s_instance = this;

		// This flag is static and is set only after a successful Init. A later copy that reaches
		// this point in the same session throws instead of starting Steam again.
		if(s_EverInialized) {
			throw new Exception("Tried to Initialize the SteamAPI twice in one session!");
		}

		// We want our SteamManager Instance to persist across scenes.
		DontDestroyOnLoad(gameObject);

		if(!Packsize.Test()) {
			Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
		}

		if(!DllCheck.Test()) {
			Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
		}

		try {
			// If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
			// Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
			
			// The first restart may fail if the player does not have Steam. The second should work.

			// Restarting the game is just the easiest way to get the correct environment.
			if (SteamAPI.RestartAppIfNecessary(new AppId_t(GameHandler.appId))) {
				// "SR" counts restart requests across launches, and i holds the count before this
				// one. When i is 3 or more (the fourth request onward), the app id is written to
				// steam_appid.txt in the working directory. The game quits either way.
				int i = PlayerPrefs.GetInt("SR", 0);
				PlayerPrefs.SetInt("SR", i + 1);
				PlayerPrefs.Save();
				Debug.Log("RestartAppIfNecessary");

				if (i >= 3) {
					File.WriteAllText("steam_appid.txt", "" + GameHandler.appId);
				}

				Application.Quit();
				return;
			}
		}
		catch(DllNotFoundException e) { // We catch this exception here, as it will be the first occurrence of it.
			// This is the first native Steam call, so a missing library shows up here. The game
			// quits, because every later Steam call would fail the same way.
			Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

			Application.Quit();
			return;
		}

		// Initializes the Steamworks API.
		// If this returns false then this indicates one of the following conditions:
		// [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
		// [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline language-csharp]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline language-csharp]steam_appid.txt[/code-inline] file.
		// [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
		// [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
		// [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
		// Valve's documentation for this is located here:
		// https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown
		m_bInitialized = SteamAPI.Init();
		// On failure m_bInitialized stays false. Start, Update, the warning hook in OnEnable and
		// the shutdown in OnDestroy all skip Steam for this instance.
		if(!m_bInitialized) {
			Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);

			return;
		}

		s_EverInialized = true;

		m_PersonaStateChange = Callback<PersonaStateChange_t>.Create(OnPersonaStateChange);
	}

	// This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
	private void Start() {
		// Cloud and workshop loading run only here, after Awake has set m_bInitialized.
		if(!m_bInitialized) {
			return;
		}

		Debug.Log("SteamManager Started");

		Steamworks_Cloud.Init();
		Workshop.LoadAll(true);
	}

	private void OnEnable() {
		if(s_instance == null) {
			s_instance = this;
		}

		if(!m_bInitialized) {
			return;
		}

		// The field keeps the delegate reachable for as long as the native side holds the
		// callback. The null check stops a second registration when the component is re-enabled.
		if(m_SteamAPIWarningMessageHook == null) {
			// Set up our callback to receive warning messages from Steam.
			// You must launch with "-debug_steamapi" in the launch args to receive warnings.
			m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
			SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
		}
	}

	private void OnDestroy() {
		if(s_instance != this) {
			return;
		}

		// Only the registered instance shuts Steam down, and only if Init succeeded.
		s_instance = null;

		if(!m_bInitialized) {
			return;
		}

		// Shutdown the Steamworks API
		SteamAPI.Shutdown();
	}

	private void Update() {
		if(!m_bInitialized) {
			return;
		}
		// Pending Steam callbacks, including persona-state changes, are dispatched only from this
		// call.
		SteamAPI.RunCallbacks();
	}

	public static OnPersonaStateChange_Del onPersonaStateChange_Del;
	public delegate void OnPersonaStateChange_Del(PersonaStateChange_t pCallback);

	private void OnPersonaStateChange(PersonaStateChange_t pCallback) {
		if(onPersonaStateChange_Del!=null)	 {
			onPersonaStateChange_Del(pCallback);
		}
	}

	public delegate void DelPersonaAction(string persona);

	public static void GetPersonaFromId(string steamId, DelPersonaAction delPersonaAction) {
		
		// This one fixed id gets a fixed name without contacting Steam.
		if(steamId == "76561190000000000") {
			delPersonaAction("Placeholder Games");
			return;
		}

		if(Initialized)
		{
			ulong playerLong;

			// A non-numeric id, or Steam not being initialized, reports "unknown" right away.
			if(ulong.TryParse(steamId, out playerLong)) {
				CSteamID csteamId = new CSteamID(playerLong);

				// True means the name is not cached yet and arrives later through a persona-state
				// callback. The handler answers only for this id and then unsubscribes itself.
				// tmpDel is declared first so the lambda can refer to itself.
				if(SteamFriends.RequestUserInformation(csteamId, true)) { //not cached
					OnPersonaStateChange_Del tmpDel = null;
					tmpDel = (pCallback) => {
						if (pCallback.m_ulSteamID == playerLong) {
							delPersonaAction(SteamFriends.GetFriendPersonaName(csteamId));
							onPersonaStateChange_Del -= tmpDel;
						}
					};
					onPersonaStateChange_Del += tmpDel;
				}
				else {
					delPersonaAction(SteamFriends.GetFriendPersonaName(csteamId));
				}
			}
			else {
				delPersonaAction("unknown");
			}
		}
		else {
			delPersonaAction("unknown");
		}
	}

	public static void OpenStorePageOverlay() {
		SteamFriends.ActivateGameOverlayToStore(new AppId_t(GameHandler.appId), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
	}
	public static void OpenGameReviewOverlay() {
		SteamFriends.ActivateGameOverlayToWebPage("http://store.steampowered.com/recommended/recommendgame/"+GameHandler.appId);
	}
	public static void ShowForums() {
		SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/"+GameHandler.appId+"/discussions/");
	}
	public static void ShowWorkshop(string workshopId) {
		SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=" + workshopId);
	}
}
