/*
 * Mirrors the player's Steam stats in static counters and manages six Steam leaderboards. Start
 * runs setup once per process: it registers the stats callback, requests current stats and starts
 * an asynchronous lookup for every leaderboard. OnUserStatsReceived loads the counters, and
 * OnLeaderboardFindResult stores the board handles and their flags. Game code raises counters
 * through TriggerStats, and SendAllStats writes them to Steam and retries unresolved board
 * lookups; Achievement also calls it. The static methods that pass
 * instance.OnLeaderboardFindResult need Start to have set instance first.
 */
using Steamworks;
using UnityEngine;

public class Steamworks_Stats : MonoBehaviour {
	/// <summary>
	/// These hold running totals, and SendAllStats writes them to Steam as absolute values rather
	/// than as increments.
	/// </summary>
	public static int stat_days;
	public static int stat_workersHired;
	public static int stat_goodsSold;
	public static int stat_goodsCrafted;
	public static int stat_airshipsBuilt;
	public static int stat_shipsBuilt;
	public static int stat_wasteDisposed;
	public static int stat_tokensCrafted;
	public static int stat_colonyCount;
	/// <summary>
	/// Set only after Steam setup succeeds, so a failed Start leaves it false and a later
	/// instance's Start tries again.
	/// </summary>
	public static bool init = false;

	/// <summary>
	/// A handle is valid only while its matching _set flag below is true. OnLeaderboardFindResult
	/// sets the pair together.
	/// </summary>
	public static SteamLeaderboard_t lead_JewelerDays;
	public static SteamLeaderboard_t lead_JewelerReputation;
	public static SteamLeaderboard_t lead_BestEmployerDays;
	public static SteamLeaderboard_t lead_BestEmployerReputation;
	public static SteamLeaderboard_t lead_RobotSupplierDays;
	public static SteamLeaderboard_t lead_RobotSupplierReputation;
	public static bool lead_JewelerDays_set = false;
	public static bool lead_JewelerReputation_set = false;
	public static bool lead_BestEmployerDays_set = false;
	public static bool lead_BestEmployerReputation_set = false;
	public static bool lead_RobotSupplierDays_set = false;
    public static bool lead_RobotSupplierReputation_set = false;

    public static Steamworks_Stats instance = null;

	/// <summary>
	/// Kept in a field so the stats callback registration stays tied to this component.
	/// </summary>
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	private CallResult<LeaderboardFindResult_t> LeaderboardFindResult;
	void Awake () {

	}

	void Start() {
		// Assigned before the init check, so the most recent instance to start becomes the target
		// of the static lookups even when setup is skipped.
		instance = this;
		if (init) {
			return;
		}

		// If Steam is not initialized, nothing is registered and the leaderboards stay unset.
		// UploadLeaderboardScores then only logs and retries the lookups.
		if ( !SteamManager.Initialized ) {
			Debug.LogError("SteamInterface startup failed!");
			return;
		}

		// This creates the Callback for UserStatsReceived
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		// Make sure we get the current achievements for this user.
		SteamUserStats.RequestCurrentStats();

		// Setup the leaderboards
		CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("JewelerDays"));
		// Every lookup gets its own CallResult but shares one handler, which tells the boards
		// apart by the returned handle. Results arrive later, during Steam callback processing.
		CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("JewelerReputation"));
		CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("BestEmployerDays"));
		CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("BestEmployerReputation"));
		CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("RobotSupplierDays"));
		CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("RobotSupplierReputation"));
		init = true;
    }



    private void OnUserStatsReceived(UserStatsReceived_t pCallback) {
		// Logged before filtering, so this also records callbacks that belong to other games.
		Debug.Log("value.GameID: "+pCallback.m_nGameID);
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)pCallback.m_nGameID == GameHandler.appId) {
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				// Each out parameter overwrites its counter with Steam's stored total, which
				// replaces any TriggerStats increments made before this callback arrived.
				SteamUserStats.GetStat("days", out stat_days);
				SteamUserStats.GetStat("workersHired", out stat_workersHired);
				SteamUserStats.GetStat("goodsSold", out stat_goodsSold);
                SteamUserStats.GetStat("goodsCrafted", out stat_goodsCrafted);
                SteamUserStats.GetStat("airshipsBuilt", out stat_airshipsBuilt);
                SteamUserStats.GetStat("shipsBuilt", out stat_shipsBuilt);
                SteamUserStats.GetStat("wasteDisposed", out stat_wasteDisposed);
				SteamUserStats.GetStat("tokensCrafted", out stat_tokensCrafted);
				SteamUserStats.GetStat("colonyCount", out stat_colonyCount);
			}
			else
			{
				// On a failed result the counters keep their current local values.
				Debug.LogError("Failed to download stats, " + pCallback.m_eResult);
			}
		}
	}

	public static void ResetAllStats() {
		// The true argument asks Steam to clear achievements along with the stats.
		SteamUserStats.ResetAllStats(true);
	}

	/// <summary>
	/// Adds amount to the counter for stat; a negative amount lowers it. For example, with
	/// stat_days at 10, TriggerStats(Stat.New_Day, 1) makes it 11. Nothing reaches Steam until
	/// SendAllStats, and an enum value with no case changes nothing.
	/// </summary>
	public static void TriggerStats(Stat stat, int amount) {
		switch (stat) {
			case Stat.New_Day:
				stat_days += amount;
				break;
			case Stat.WorkersHired:
				stat_workersHired += amount;
				break;
			case Stat.GoodsSold:
				stat_goodsSold += amount;
				break;
			case Stat.GoodsCrafted:
				stat_goodsCrafted += amount;
				break;
			case Stat.AirshipsBuilt:
				stat_airshipsBuilt += amount;
				break;
			case Stat.ShipsBuilt:
				stat_shipsBuilt += amount;
				break;
			case Stat.WasteDisposed:
				stat_wasteDisposed += amount;
				break;
			case Stat.TokensCrafted:
				stat_tokensCrafted += amount;
				break;
			case Stat.ColonyCount:
				stat_colonyCount += amount;
				break;
		}
	}

	public static void SendAllStats() {
		// Starts a lookup again for each board whose handle has not arrived. This dereferences
		// instance, so it throws if no Steamworks_Stats has started.
		if (!lead_JewelerDays_set) CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("JewelerDays"));
		if (!lead_JewelerReputation_set) CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("JewelerReputation"));
		if (!lead_BestEmployerDays_set) CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("BestEmployerDays"));
		if (!lead_BestEmployerReputation_set) CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("BestEmployerReputation"));
		if (!lead_RobotSupplierDays_set) CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("RobotSupplierDays"));
		if (!lead_RobotSupplierReputation_set) CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("RobotSupplierReputation"));

		// SetStat only updates Steam's local copy; the StoreStats call below uploads it.
		SteamUserStats.SetStat("days", stat_days);
		SteamUserStats.SetStat("workersHired", stat_workersHired);
		SteamUserStats.SetStat("goodsSold", stat_goodsSold);
		SteamUserStats.SetStat("goodsCrafted", stat_goodsCrafted);
		SteamUserStats.SetStat("airshipsBuilt", stat_airshipsBuilt);
		SteamUserStats.SetStat("shipsBuilt", stat_shipsBuilt);
		SteamUserStats.SetStat("wasteDisposed", stat_wasteDisposed);
		SteamUserStats.SetStat("tokensCrafted", stat_tokensCrafted);
		SteamUserStats.SetStat("colonyCount", stat_colonyCount);

		// OnUserStatsStored only logs a failed store; a successful store produces no output.
		Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		SteamUserStats.StoreStats();
	}

	private static void OnUserStatsStored(UserStatsStored_t pCallback) {
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)pCallback.m_nGameID == GameHandler.appId) {
			if (EResult.k_EResultOK != pCallback.m_eResult)
			{
				Debug.LogError("Failed to Store stats, " + pCallback.m_eResult);
			}
		}
	}

	/// <summary>
	/// Reads Steam's unlock state first so an achievement that is already unlocked does not trigger
	/// another set and upload. If the read fails, ret stays false and the unlock goes ahead.
	/// </summary>
	public static void TryAchievement(string ach) {
		
		bool ret = false;
		SteamUserStats.GetAchievement(ach, out ret);
		if (!ret){
			Achievement(ach);
		}
	}
	
	/// <summary>
	/// Calling SendAllStats afterwards runs StoreStats, which commits the new achievement together
	/// with the current counters.
	/// </summary>
	public static void Achievement(string ach) {
		Debug.Log("Steam Achievement: "+ach);
		SteamUserStats.SetAchievement(ach);
		SendAllStats();
	}

	/// <summary>
	/// Uploads only when the board's handle is already known. Steam keeps the player's better score
	/// by the board's sort rule, and one detail value of zero is attached. Without a handle the
	/// score is dropped and a lookup starts; for example, a score of 42 sent before JewelerDays
	/// resolves is lost, and the caller must send it again.
	/// </summary>
	public static void UploadLeaderboardScores(Leaderboard leaderboard, int value){
		switch (leaderboard) {
		case Leaderboard.JewelerDays :
			if (lead_JewelerDays_set) {
				CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded).Set(SteamUserStats.UploadLeaderboardScore(lead_JewelerDays, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, new int[1], 1));
			}else{
				Debug.Log("Jeweler Days leaderboard not set!");
				// The value passed in is not kept, so this lookup only prepares the handle for a
				// later call.
				CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("JewelerDays"));
			}
			break;
		case Leaderboard.JewelerReputation :
			if (lead_JewelerReputation_set) {
				CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded).Set(SteamUserStats.UploadLeaderboardScore(lead_JewelerReputation, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, new int[1], 1));
			}else{
				Debug.Log("Jeweler Reputation leaderboard not set!");
				CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("JewelerReputation"));
			}
			break;
		case Leaderboard.BestEmployerDays :
			if (lead_BestEmployerDays_set) {
				CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded).Set(SteamUserStats.UploadLeaderboardScore(lead_BestEmployerDays, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, new int[1], 1));
			}else{
				Debug.Log("Best Employer Days leaderboard not set!");
				CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("BestEmployerDays"));
			}
			break;
		case Leaderboard.BestEmployerReputation :
			if (lead_BestEmployerReputation_set) {
				CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded).Set(SteamUserStats.UploadLeaderboardScore(lead_BestEmployerReputation, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, new int[1], 1));
			}else{
				Debug.Log("Best Employer Reputation leaderboard not set!");
				CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("BestEmployerReputation"));
			}
			break;
		case Leaderboard.RobotSupplierDays :
			if (lead_RobotSupplierDays_set) {
				CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded).Set(SteamUserStats.UploadLeaderboardScore(lead_RobotSupplierDays, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, new int[1], 1));
			}else{
				Debug.Log("Robot Supplier Days leaderboard not set!");
				CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("RobotSupplierDays"));
			}
			break;
		case Leaderboard.RobotSupplierReputation :
			if (lead_RobotSupplierReputation_set) {
				CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded).Set(SteamUserStats.UploadLeaderboardScore(lead_RobotSupplierReputation, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, value, new int[1], 1));
			}else{
				Debug.Log("Robot Supplier Reputation leaderboard not set!");
				CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(SteamUserStats.FindLeaderboard("RobotSupplierReputation"));
			}
			break;
		}
	}
	private static void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
		// Steam reports success as 1. The log shows the resulting score and whether it changed.
		if(pCallback.m_bSuccess == 1){
			//m_nScore - New score, m_bScoreChanged - 1 if the score changed, 0 if they are the same.
			Debug.Log("Score submit: "+pCallback.m_nScore+"; New Score: "+pCallback.m_bScoreChanged);
		}else{
			Debug.Log("Leaderboard submit failed!");
		}
	}

	private void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure) {
		// A failed request or a board that was not found sets no flag, so SendAllStats and
		// UploadLeaderboardScores keep retrying the lookup.
		if(!bIOFailure && pCallback.m_bLeaderboardFound != 0){
			// Boards are matched by the numeric value of the returned handle. A handle that
			// matches none of these cases is ignored, and every flag keeps its value.
			switch(((ulong)pCallback.m_hSteamLeaderboard).ToString()){
			case "1263091" :
				lead_JewelerDays = pCallback.m_hSteamLeaderboard;
				lead_JewelerDays_set = true;
				Debug.Log("Jeweler Days Leaderboard initialized");
				break;
			case "1263093" :
				lead_JewelerReputation = pCallback.m_hSteamLeaderboard;
				lead_JewelerReputation_set = true;
				Debug.Log("Jeweler Reputation Leaderboard initialized");
				break;
			case "1263094" :
				lead_BestEmployerDays = pCallback.m_hSteamLeaderboard;
				lead_BestEmployerDays_set = true;
				Debug.Log("Best Employer Days Leaderboard initialized");
				break;
			case "1263095" :
				lead_BestEmployerReputation = pCallback.m_hSteamLeaderboard;
				lead_BestEmployerReputation_set = true;
				Debug.Log("Best Employer Reputation Leaderboard initialized");
				break;
			case "1263096" :
				lead_RobotSupplierDays = pCallback.m_hSteamLeaderboard;
				lead_RobotSupplierDays_set = true;
				Debug.Log("Robot Supplier Days Leaderboard initialized");
				break;
			case "1263097" :
				lead_RobotSupplierReputation = pCallback.m_hSteamLeaderboard;
				lead_RobotSupplierReputation_set = true;
				Debug.Log("Robot Supplier Reputation Leaderboard initialized");
				break;
			}
		}else{
			// Logs both failure indicators: whether the I/O failed and whether the board was
			// found.
			Debug.Log(bIOFailure+" "+pCallback.m_bLeaderboardFound);
		}
	}

	/// <summary>
	/// Every member has its own case in UploadLeaderboardScores. A new board also needs its own
	/// handle, flag and lookup case.
	/// </summary>
	public enum Leaderboard {
		JewelerDays,
		JewelerReputation,
		BestEmployerDays,
		BestEmployerReputation,
		RobotSupplierDays,
		RobotSupplierReputation
	}

	/// <summary>
	/// Every member maps to one counter in TriggerStats, and each counter is read and written in
	/// the two Steam stat lists above.
	/// </summary>
	public enum Stat
	{
		New_Day,
		WorkersHired,
		GoodsSold,
		GoodsCrafted,
		AirshipsBuilt,
		ShipsBuilt,
		WasteDisposed,
		TokensCrafted,
		ColonyCount
	}
}
