/*
 * Runs a fixed sequence of special mission contracts. Init stores the list and the cooldown, and
 * SpawnFirstMission or SetupNextMission hands the next entry to Contract.Grab. MissionComplete
 * flags the active entry and starts a countdown in days. Each New_Day event decrements that
 * countdown and, when it reaches zero, spawns the following mission, until the last entry in the
 * list is active. The index, countdown and list are static shared state, saved and restored
 * together as one delimited string.
 */
using System;
using System.Collections.Generic;
using myNameSpace;

public static class MissionHandler
{
	public static List<SpecialMissionContractInfo> instanceList;

	/// <summary>
	/// -1 means no mission has spawned yet; SetupNextMission only ever moves it forward by one.
	/// </summary>
	private static int activeMissionIndex;	//index of mission in instancelist, *not* timer
	/// <summary>
	/// Days left before the next mission spawns; -1 or 0 leaves the countdown idle.
	/// </summary>
	private static int nextMissionTimer;
	private static int missionCooldown;

	public class SpecialMissionContractInfo {
		public string id;
		public int limitedAmount;
		public GoodsType goodsType;
		public int goldPerGood;
		public bool completed;

		public SpecialMissionContractInfo(string id, int limitedAmount, GoodsType goodsType, int goldPerGood)
		{
			this.id = id;
			this.limitedAmount = limitedAmount;
			this.goodsType = goodsType;
			this.goldPerGood = goldPerGood;
		}

		public SpecialMissionContractInfo(string save)
		{
			// Expects the format Save writes: the leading empty field places the values at indexes
			// 1 to 5, in the order amount, goods name, completed flag, gold, id.
			string[] stringArr = save.Split(new string[]{"#SPECIALMISSIONCONTRACTINFO#"}, StringSplitOptions.None);
			limitedAmount = int.Parse(stringArr[1]);
			goodsType = GoodsType.Get(stringArr[2]);
			completed = (stringArr[3] == "1" ? true : false);
			goldPerGood = int.Parse(stringArr[4]);
			id = stringArr[5];
		}

		public Contract.ContractInfo GetContractInfo()
		{
			return new Contract.ContractInfo("0", goodsType, goldPerGood, this);
		}

		public override string ToString()
		{
			return goodsType.NameReadable + " x" + limitedAmount;
		}

		public string Save()
		{
			string[] stringArr = {string.Empty,                  //used as {0}, so it's empty
								string.Empty + limitedAmount,
								string.Empty + goodsType.Name,
								completed == true ? "1" : "0",
								string.Empty + goldPerGood,
								string.Empty + id };
			return string.Join("#SPECIALMISSIONCONTRACTINFO#", stringArr);  //+{0}, so its empty)
		}

		public static SpecialMissionContractInfo Load(string save)
		{
			// An empty string yields null instead of an entry.
			if (save == string.Empty) { return default(SpecialMissionContractInfo); }
			return new SpecialMissionContractInfo(save);
		}
	}

	public static void Init(List<SpecialMissionContractInfo> missionContractList, int missionCooldown)
	{
		// Must run before any other member, since they all read instanceList; the -1 values mark
		// that no mission has spawned and no countdown is running.
		activeMissionIndex = -1;
		nextMissionTimer = -1;
		MissionHandler.missionCooldown = missionCooldown;
		instanceList = missionContractList;
		Event_Speaker.Add_Listener(Event_Callback, "MissionHandler");
	}
	private static void Event_Callback(myNameSpace.Event_Trigger trigger, object obj)
	{
		switch (trigger)
		{
		case Event_Trigger.New_Day:
			// Counts down only while missions remain and a countdown runs. For example, with a
			// cooldown of 3 a completion sets the timer to 3, and the third New_Day after it
			// brings it to 0 and spawns the next mission. The timer then stays at 0 until the next
			// completion.
			if (activeMissionIndex < instanceList.Count - 1 && nextMissionTimer > 0) {    //not finished yet
				--nextMissionTimer;
				if (nextMissionTimer <= 0) { SetupNextMission(); }
			}
			break;
		}
	}

	public static void SpawnFirstMission(bool silent)
	{
		if (GameHandler.isInEditorMode) { return; }
		// Only -1 means nothing has spawned, so a save loaded mid-sequence is not restarted.
		if (activeMissionIndex == -1) { SetupNextMission(); }    //=> not spawned yet!
	}

	public static void SetupNextMission()
	{
		// Does nothing on an empty list or when the last mission is already active; with 3
		// missions the index stops at 2.
		if (instanceList.Count > 0 && activeMissionIndex < instanceList.Count - 1) {
			++activeMissionIndex;
			Contract.Grab(instanceList[activeMissionIndex].GetContractInfo());
			SideMessages.Add_Message(SideMessages.Thumb.Mission, "New Mission Contract!");
		}
	}

	private static SpecialMissionContractInfo GetActiveSpecialMission()
	{
		// Valid only once a mission has spawned; while the index is still -1 the list lookup has
		// no entry to return.
		return instanceList[activeMissionIndex];
	}

	public static bool IsMissionComplete(string missionId)
	{
		// The first entry with a matching id wins; an unknown id reads as not completed.
		foreach (SpecialMissionContractInfo info in instanceList) {
			if (info.id == missionId) { return info.completed; }
		}
		return false;
	}

	public static SpecialMissionContractInfo GetSpecialMissionContractInfo(string missionId)
	{
		foreach (SpecialMissionContractInfo info in instanceList) {
			if (info.id == missionId) { return info; }
		}
		return null;
	}

	public static void MissionComplete(SpecialMissionContractInfo specialMissionContractInfo)
	{
		// Compared by reference, so only the active entry is flagged; the triggers and the
		// cooldown restart below run for any entry passed in.
		if (specialMissionContractInfo == GetActiveSpecialMission()) {
			GetActiveSpecialMission().completed = true;
		}
		GameTimeline.MissionCompleted(specialMissionContractInfo);
		Scenario_Event.Trigger(Scenario_Event.TriggerType.Mission_Completed,
								specialMissionContractInfo);
		Assistant.Trigger(Assistant.TriggerType.Mission_Completed,
								specialMissionContractInfo);
		nextMissionTimer = missionCooldown;
	}

	//Save instanceList
	public static string Save()
	{
		string save = string.Empty;
		// Each part, including the last, is followed by the separator, and Load reads the parts
		// back by position 0 to 2.
		save = save + activeMissionIndex + "#MISSIONHANDLER#";
		save = save + nextMissionTimer + "#MISSIONHANDLER#";
		save = save + MyUtils.Save_List<SpecialMissionContractInfo>(instanceList, (SpecialMissionContractInfo single) => { return single.Save(); }, "#SPECIALMISSIONCONTRACTINFOALL#") + "#MISSIONHANDLER#";
		return save;
	}

	public static void Load(string save)
	{
		string[] stringArr = MyUtils.SplitString(save, "#MISSIONHANDLER#");
		// missionCooldown is not part of the save, so it keeps the value Init gave it.
		activeMissionIndex = int.Parse(stringArr[0]);
		nextMissionTimer = int.Parse(stringArr[1]);
		instanceList = MyUtils.Load_List<SpecialMissionContractInfo>(stringArr[2], (string str) => { return SpecialMissionContractInfo.Load(str); }, "#SPECIALMISSIONCONTRACTINFOALL#");
	}
}
