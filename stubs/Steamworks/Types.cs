// Stand-in for Steamworks.NET, which always refuses: Steam is the sign-in service and the licence
// server, and neither can be had here. These are its id and handle types and enums, with the
// members the game's files use.
namespace Steamworks {
	/// <summary>
	/// Unlike the Steamworks.NET id and handle types, these structs define no == or != operators
	/// and, apart from PublishedFileId_t, no ToString that prints the value.
	/// </summary>
	public struct AppId_t {
		public uint m_AppId;

		public AppId_t(uint value) {
			m_AppId = value;
		}

		public static explicit operator AppId_t(uint value) {
			return new AppId_t(value);
		}
	}

	public struct CSteamID {
		public ulong m_SteamID;

		public CSteamID(ulong ulSteamID) {
			m_SteamID = ulSteamID;
		}
	}

	public struct PublishedFileId_t {
		public ulong m_PublishedFileId;

		public PublishedFileId_t(ulong value) {
			m_PublishedFileId = value;
		}

		public static explicit operator PublishedFileId_t(ulong value) {
			return new PublishedFileId_t(value);
		}

		public override string ToString() {
			return m_PublishedFileId.ToString();
		}
	}

	public struct SteamAPICall_t {
		public static readonly SteamAPICall_t k_uAPICallInvalid = new SteamAPICall_t(0x0);
		public ulong m_SteamAPICall;

		public SteamAPICall_t(ulong value) {
			m_SteamAPICall = value;
		}
	}

	public struct UGCUpdateHandle_t {
		public static readonly UGCUpdateHandle_t k_UGCUpdateHandleInvalid = new UGCUpdateHandle_t(0xffffffffffffffff);
		public ulong m_UGCUpdateHandle;

		public UGCUpdateHandle_t(ulong value) {
			m_UGCUpdateHandle = value;
		}
	}

	public struct SteamLeaderboard_t {
		public ulong m_SteamLeaderboard;

		public static explicit operator ulong(SteamLeaderboard_t that) {
			return that.m_SteamLeaderboard;
		}
	}

	public struct UGCQueryHandle_t {
		public ulong m_UGCQueryHandle;
	}

	public struct UGCHandle_t {
		public ulong m_UGCHandle;
	}

	public enum EResult {
		k_EResultOK = 1,
		k_EResultTimeout = 16,
		k_EResultNotLoggedOn = 21,
		k_EResultInsufficientPrivilege = 24,
	}

	public enum EOverlayToStoreFlag {
		k_EOverlayToStoreFlag_None = 0,
	}

	public enum ELeaderboardUploadScoreMethod {
		k_ELeaderboardUploadScoreMethodKeepBest = 1,
	}

	public enum ERemoteStoragePublishedFileVisibility {
		k_ERemoteStoragePublishedFileVisibilityPublic = 0,
	}

	public enum EWorkshopFileType {
		k_EWorkshopFileTypeCommunity = 0,
	}
}
