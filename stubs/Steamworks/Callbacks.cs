// Stand-in for Steamworks.NET, which always refuses: Steam is the sign-in service and the licence
// server, and neither can be had here. Callbacks and call results can be registered, but Steam
// never answers, so they never fire and the structs below are never filled.
namespace Steamworks {
	public sealed class Callback<T> {
		public delegate void DispatchDelegate(T param);

		/// <summary>
		/// The delegate is dropped, unlike Steamworks.NET, whose Create registers it to be called
		/// when Steam posts that callback.
		/// </summary>
		public static Callback<T> Create(DispatchDelegate func) {
			return new Callback<T>();
		}
	}

	public sealed class CallResult<T> {
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		public static CallResult<T> Create(APIDispatchDelegate func = null) {
			return new CallResult<T>();
		}

		/// <summary>
		/// Keeps neither the call handle nor the delegate, unlike Steamworks.NET, where Set ties
		/// the result of that call to the delegate.
		/// </summary>
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null) {
		}
	}

	public struct PersonaStateChange_t {
		public ulong m_ulSteamID;
	}

	public struct UserStatsReceived_t {
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct UserStatsStored_t {
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public struct LeaderboardFindResult_t {
		public SteamLeaderboard_t m_hSteamLeaderboard;
		public byte m_bLeaderboardFound;
	}

	public struct LeaderboardScoreUploaded_t {
		public byte m_bSuccess;
		public int m_nScore;
		public byte m_bScoreChanged;
	}

	public struct ItemInstalled_t {
		public AppId_t m_unAppID;
		public PublishedFileId_t m_nPublishedFileId;
	}

	public struct SteamUGCQueryCompleted_t {
		public UGCQueryHandle_t m_handle;
		public EResult m_eResult;
		public uint m_unNumResultsReturned;
		public uint m_unTotalMatchingResults;
		public bool m_bCachedData;
	}

	public struct SteamUGCDetails_t {
		public PublishedFileId_t m_nPublishedFileId;
		public EResult m_eResult;
		public EWorkshopFileType m_eFileType;
		public AppId_t m_nCreatorAppID;
		public AppId_t m_nConsumerAppID;
		public string m_rgchTitle;
		public string m_rgchDescription;
		public ulong m_ulSteamIDOwner;
		public uint m_rtimeCreated;
		public uint m_rtimeUpdated;
		public uint m_rtimeAddedToUserList;
		public ERemoteStoragePublishedFileVisibility m_eVisibility;
		public bool m_bBanned;
		public bool m_bAcceptedForUse;
		public bool m_bTagsTruncated;
		public string m_rgchTags;
		public UGCHandle_t m_hFile;
		public UGCHandle_t m_hPreviewFile;
		public string m_pchFileName;
		public int m_nFileSize;
		public int m_nPreviewFileSize;
		public string m_rgchURL;
		public uint m_unVotesUp;
		public uint m_unVotesDown;
		public float m_flScore;
		public uint m_unNumChildren;
	}

	public struct SteamUGCRequestUGCDetailsResult_t {
		public SteamUGCDetails_t m_details;
		public bool m_bCachedData;
	}

	public struct CreateItemResult_t {
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
		public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
	}

	public struct SubmitItemUpdateResult_t {
		public EResult m_eResult;
		public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
	}

	public struct RemoteStorageSubscribePublishedFileResult_t {
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
	}

	public struct RemoteStorageUnsubscribePublishedFileResult_t {
		public EResult m_eResult;
		public PublishedFileId_t m_nPublishedFileId;
	}
}
