/*
 * Keeps the player's treasury as one static amount and books each day's revenue and maintenance
 * spending into a Money_Day record. Trigger changes the amount and clamps it between zero and
 * Building_Main.treasuryMax, while AddRevenue and AddMaintenance only record figures. On New_Day
 * the open record is closed, stored in the history and replaced. On New_Day_Late a five-slot ring
 * of daily revenue moves to a fresh slot, which feeds GetLastAvgDaysNet. All of this state is
 * written to and read from one delimited string.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public static class Money
{
	/// <summary>
	/// While true, Trigger leaves the amount untouched.
	/// </summary>
	private static bool FreeMoney = false;
	private const int lastAvgDaysAmt = 5;
	private static int amt;
	private static Money_Day moneyDay;
	private static List<Money_Day> moneyHistory;
	/// <summary>
	/// Slot of lastAvgDaysIncome that receives today's revenue.
	/// </summary>
	private static int lastAvgDaysIndex;
	private static int[] lastAvgDaysIncome;

	public class Money_Day {
		public int startAmt;
		public int revenue;
		public int expenses;
		public int maintenance;		//only counting maintenance-related prices
		public int endAmt;
		public int net;
		public int netMaintenance;

		public Money_Day()
		{
			// Takes the treasury amount at the moment of creation, so a new day starts from the
			// balance left at the end of the previous one.
			startAmt = amt;
		}

		public void EndDay()
		{
			// net subtracts all expenses, while netMaintenance subtracts only the maintenance
			// share.
			endAmt = amt;
			net = revenue - expenses;
			netMaintenance = revenue - maintenance;
		}

		public int CalcNetMaintenance()
		{
			return revenue - maintenance;
		}

		public string Save()
		{
			string[] stringArr = {string.Empty + startAmt,
			string.Empty + revenue,
			string.Empty + expenses,
			string.Empty + maintenance,
			string.Empty + endAmt,
			string.Empty + net,
			string.Empty + netMaintenance };
			return string.Join("#MONEYDAY#", stringArr);
		}

		public static Money_Day Load(string save)
		{
			if (save == string.Empty) { return default(Money_Day); }
			//else
			string[] stringArr = MyUtils.SplitString(save, "#MONEYDAY#");
			// The startAmt set by the constructor is overwritten below with the saved one.
			Money_Day day = new Money_Day();
			day.startAmt = int.Parse(stringArr[0]);
			day.revenue = int.Parse(stringArr[1]);
			day.expenses = int.Parse(stringArr[2]);
			day.maintenance = int.Parse(stringArr[3]);
			day.endAmt = int.Parse(stringArr[4]);
			day.net = int.Parse(stringArr[5]);
			day.netMaintenance = int.Parse(stringArr[6]);
			return day;
		}
	}

	public static void Init()
	{
		moneyDay = new Money_Day();
		moneyHistory = new List<Money_Day>();
		lastAvgDaysIncome = new int[lastAvgDaysAmt];
		// Starting balance for a new game.
		amt = 5000;
		Event_Speaker.Add_Listener(Event_Callback, "Money");
	}

	private static void Event_Callback(myNameSpace.Event_Trigger trigger, object obj)
	{
		switch (trigger)
		{
		case Event_Trigger.New_Day:
			// Closes the running day before storing it, so each history entry added here has its
			// end values filled in.
			moneyDay.EndDay();
			moneyHistory.Add(moneyDay);
			moneyDay = new Money_Day();
			break;
		case Event_Trigger.New_Day_Late:
			// Advances the ring and clears the slot it lands on, dropping the revenue from five
			// days back; from index 4 it wraps to 0.
			lastAvgDaysIndex = (lastAvgDaysIndex + 1) % lastAvgDaysAmt;
			lastAvgDaysIncome[lastAvgDaysIndex] = 0;
			break;
		}
	}

	public static List<Money_Day> GetHistory(int daysToCheck)
	{
		// -1 returns the live history list itself rather than a copy.
		if (daysToCheck == -1) { return moneyHistory; }
		//else
		List<Money_Day> histX = new List<Money_Day>();
		// Takes the last daysToCheck entries, or all of them if fewer exist; with 10 entries and
		// daysToCheck 3 it copies indexes 7 to 9.
		for (int i = Mathf.Max(0, moneyHistory.Count - daysToCheck); i < moneyHistory.Count; ++i) {
			histX.Add(moneyHistory[i]);
		}
		return histX;
	}

	public static int GetHighestEndAmt(int daysToCheck)
	{
		List<Money_Day> histX = GetHistory(daysToCheck);
		// Because this starts at 0, an empty history gives 0.
		int highestEndAmt = 0;
		foreach (Money_Day day in histX) {
			if (day.endAmt > highestEndAmt) { highestEndAmt = day.endAmt; }
		}
		return highestEndAmt;
	}

	//How much did we gain or lose over the current day thus far
	public static int GetNet()
	{
		return moneyDay.CalcNetMaintenance();
	}

	public static int GetLastDayNet()
	{
		if (moneyHistory.Count == 0) { return 0; }
		return moneyHistory[moneyHistory.Count - 1].netMaintenance;
	}

	public static int GetLastAvgDaysNet()
	{
		int sum = 0;
		foreach (int amt in lastAvgDaysIncome) {
			sum += amt;
		}
		// Subtracts today's maintenance rate once for each of the five days. For example, revenues
		// summing to 1200 with MaintenanceCosts of 100 give 1200 - 500 = 700.
		int costs = GameState.MaintenanceCosts * lastAvgDaysAmt;
		return (sum - costs);
	}

	//Adds revenue: production, freight shipping, tourist visits
	public static void AddRevenue(int amount)
	{
		moneyDay.revenue += amount;
		// Only revenue feeds the ring; maintenance is taken from GameState at read time.
		lastAvgDaysIncome[lastAvgDaysIndex] += amount;
	}

	//Adds expense: building prices, upgrade base prices, replace prices,
	//(NOT third-party prices such as goods and upgrade-unlock prices)
	public static void AddMaintenance(int amount)
	{
		// The amount is negated, so a spend passed as -100 raises both expenses and maintenance by
		// 100.
		moneyDay.expenses += -amount;
		moneyDay.maintenance += -amount;
	}

	//Always use one of the methods above when
	//just obtaining/spending money without further action
	public static void Trigger(Money_Event money_Event, int amount = 0, object obj = null)
	{
		if (FreeMoney) { return; }
		amt += amount;
		// The amount is clamped to the range 0 to treasuryMax before listeners are told of the
		// change.
		if (amt > Building_Main.treasuryMax) { amt = Building_Main.treasuryMax; }
		if (amt < 0) { amt = 0; }
		Event_Speaker.Broadcast(Event_Trigger.Money_Changed);
	}

	public static float GetTreasuryUsage()
	{
		// For example, a treasury of 2500 out of a maximum of 10000 gives 0.25.
		return (float)amt / (float)Building_Main.treasuryMax;
	}

	public static int GetAmount()
	{
		return amt;
	}

	public static bool CanAfford(int cost)
	{
		if (cost == 0) { return true; }
		return amt >= cost;
	}

	public static string Save()
	{
		// Load reads these five parts back by position in the same order.
		string[] stringArr = {string.Empty + amt,
			moneyDay.Save(),
			MyUtils.Save_List<Money_Day>(moneyHistory, (Money_Day single) => { return single.Save(); }, "#MONEYDAYLIST#"),
			string.Empty + lastAvgDaysIndex,
			MyUtils.Save_Array<int>(lastAvgDaysIncome, (int _int) => { return string.Empty + _int; }, "#INTARR#") };
		return string.Join("#MONEY#", stringArr);
	}

	public static void Load(string save)
	{
		// An empty save leaves the state set by Init in place.
		if (save == string.Empty) { return; }
		//else
		string[] stringArr = MyUtils.SplitString(save, "#MONEY#");
		amt = int.Parse(stringArr[0]);
		moneyDay = Money_Day.Load(stringArr[1]);
		moneyHistory = MyUtils.Load_List<Money_Day>(stringArr[2], (string str) => { return Money_Day.Load(str); }, "#MONEYDAYLIST#");
		lastAvgDaysIndex = int.Parse(stringArr[3]);
		lastAvgDaysIncome = MyUtils.Load_Array<int>(stringArr[4], (string str) => { return int.Parse(str); }, "#INTARR#");
	}
}
