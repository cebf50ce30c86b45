// Stand-in for Steamworks.NET, which always refuses: Steam is the sign-in service and the licence
// server, and neither can be had here. RestartAppIfNecessary answers true (start the game through
// Steam), Init answers false, and every other call answers the failure its caller checks: false,
// 0, empty strings, invalid handles. The ownership check so stays in force.
using System.Collections.Generic;
using System.Text;

namespace Steamworks {
	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	// These two test the library against its own native side, not Steam; the stand-in has none, so
	// they pass.
	public static class Packsize {
		public static bool Test() {
			return true;
		}
	}

	public static class DllCheck {
		public static bool Test() {
			return true;
		}
	}

	public static class SteamAPI {
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID) {
			return true;
		}

		public static bool Init() {
			return false;
		}

		/// <summary>
		/// Does nothing here; Steamworks.NET shuts down the Steam API connection.
		/// </summary>
		public static void Shutdown() {
		}

		/// <summary>
		/// Empty here, so no Steam callback or call result ever arrives; Steamworks.NET dispatches
		/// the pending ones.
		/// </summary>
		public static void RunCallbacks() {
		}
	}

	public static class SteamClient {
		/// <summary>
		/// The hook is dropped, so no Steam warning ever reaches it.
		/// </summary>
		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) {
		}
	}

	public static class SteamFriends {
		public static bool RequestUserInformation(CSteamID steamIDUser, bool bRequireNameOnly) {
			return false;
		}

		public static string GetFriendPersonaName(CSteamID steamIDFriend) {
			return "";
		}

		/// <summary>
		/// Opens no overlay here, unlike Steamworks.NET, which asks the Steam client to show it.
		/// </summary>
		public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag) {
		}

		/// <summary>
		/// Opens no overlay browser here, unlike Steamworks.NET.
		/// </summary>
		public static void ActivateGameOverlayToWebPage(string pchURL) {
		}
	}

	public static class SteamUserStats {
		public static bool RequestCurrentStats() {
			return false;
		}

		public static bool GetStat(string pchName, out int pData) {
			pData = 0;
			return false;
		}

		public static bool SetStat(string pchName, int nData) {
			return false;
		}

		public static bool StoreStats() {
			return false;
		}

		public static bool ResetAllStats(bool bAchievementsToo) {
			return false;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved) {
			pbAchieved = false;
			return false;
		}

		public static bool SetAchievement(string pchName) {
			return false;
		}

		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) {
			return SteamAPICall_t.k_uAPICallInvalid;
		}

		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) {
			return SteamAPICall_t.k_uAPICallInvalid;
		}
	}

	public static class SteamUGC {
		public static uint GetNumSubscribedItems() {
			return 0;
		}

		public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries) {
			return 0;
		}

		public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp) {
			punSizeOnDisk = 0;
			pchFolder = "";
			punTimeStamp = 0;
			return false;
		}

		public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority) {
			return false;
		}

		public static SteamAPICall_t SubscribeItem(PublishedFileId_t nPublishedFileID) {
			return SteamAPICall_t.k_uAPICallInvalid;
		}

		public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType) {
			return SteamAPICall_t.k_uAPICallInvalid;
		}

		public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID) {
			return UGCUpdateHandle_t.k_UGCUpdateHandleInvalid;
		}

		public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle) {
			return false;
		}

		public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription) {
			return false;
		}

		public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility) {
			return false;
		}

		public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags) {
			return false;
		}

		public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder) {
			return false;
		}

		public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile) {
			return false;
		}

		public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote) {
			return SteamAPICall_t.k_uAPICallInvalid;
		}
	}

	// Steam Cloud: nothing is stored, nothing is found.
	public static class SteamRemoteStorage {

		public static bool FileWrite(string pchFile, byte[] pvData, int cubData) {
			return false;
		}

		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead) {
			return 0;
		}

		public static int GetFileSize(string pchFile) {
			return 0;
		}

		public static bool FileExists(string pchFile) {
			return false;
		}
	}
}
