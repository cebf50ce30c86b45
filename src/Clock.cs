/*
 * A game clock built on Unity's frame loop. Each LateUpdate adds frame time to several
 * accumulators and broadcasts a tick event each time one fills, with at most eleven broadcasts per
 * accumulator per frame. Game speed is set through Time.timeScale, so the scaled accumulators stop
 * while paused and the unscaled ones keep going. The game-time tick counts up to a new day, which
 * raises day events, stats, autosaves and supply drops. Init must run before the first LateUpdate.
 * Date and Clock_Time are small values that save to and compare against the static date and tick.
 */
using UnityEngine;
using myNameSpace;
using System;

public class Clock : MonoBehaviour {

	/// <summary>
	/// At one tick per 0.2 scaled seconds, 150 ticks make a day of 30 scaled seconds at Normal
	/// speed.
	/// </summary>
	const int ticksPerDay = 150;
	public const int maintenanceTicksPerDay = 1;
	const float _30fps = 1/30f;
	const float _10fps = 1/10f;
	public static Speed speed = Speed.Normal;
	public enum Speed {
		Paused = 0,
		Normal = 1,
		Fast = 2,
		Ultra = 3,
	}
	public static int date = 1;
	public static float secondsPerDay = 30;
	public static Clock instance;
	public static float currentTimeLoadingUnloading;
	public static float currentTimeBlueprint;
	public static float currentTime;
	public static int tick;
	public static void Init_Static(){
		speed = Speed.Normal;
		currentTime = 0;
		date = 1;
		tick = 0;
		currentTime30fps = 0;
		currentTime10fpsUnscaled = 0;
		currentTime1fpsUnscaled = 0;
		canManualUnpause = true;

		// 150/24 gives 6.25 ticks per hour, which the hour and minute getters below divide by.
		ticksPerHour = ticksPerDay/24f;
		// The maintenance event fires only at tick 150, the tick just before NewDay sets tick back
		// to 0. The modulus is 0 until this runs, so AddTick would divide by zero if it ran first.
		maintenanceTickMod = ticksPerDay;

		currentTimeLoadingUnloading = 0;
		currentTimeBlueprint = 0;
	}
	public static void Init(){
		Init_Static ();

		// Init_Static runs before the component is added, so maintenanceTickMod is set before
		// LateUpdate can call AddTick.
		GameObject newGameObject = new GameObject ();
		speed = Speed.Normal;
		pausedSpeed = Speed.Normal;
		newGameObject.name = "Clock";
		instance = newGameObject.AddComponent<Clock>();

		// TimeKey(Speed) returns early when the speed is already set. Passing through Fast makes
		// the change to Normal really apply Time.timeScale = 1 and broadcast the speed change.
		TimeKey((int) Speed.Fast);
		TimeKey( (int) Speed.Normal);
	}
	static int maintenanceTickMod;
	static float ticksPerHour;
	void LateUpdate(){
		if(GameHandler.isInEditorMode)
			return;

		currentTime += Time.deltaTime;
		int loops = 0;
		// Leftover time stays in the accumulator for the next frame. After a long frame, the cap
		// ends the loop at eleven ticks and the rest is left over.
		while(currentTime > .2f){
			currentTime -= .2f;
			AddTick ();
			loops ++;
			if(loops > 10){
				break;
			}
		}

		currentTimeLoadingUnloading += Time.deltaTime;
		loops = 0;
		while(currentTimeLoadingUnloading > _10fps){
			currentTimeLoadingUnloading -= _10fps;
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_LoadingUnloading);
			loops ++;
			if(loops > 10){
				break;
			}
		}

		currentTimeBlueprint += Time.deltaTime;
		loops = 0;
		while(currentTimeBlueprint > .5f){
			currentTimeBlueprint -= .5f;
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_Blueprint);
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_Blueprint_Late);
			loops ++;
			if(loops > 10){
				break;
			}
		}

		loops = 0;
		currentTime30fps += Time.deltaTime;
		while(currentTime30fps > _30fps){
			currentTime30fps -= _30fps;
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_30FPS);
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_30FPS_Late);
			loops ++;
			if(loops > 10){
				break;
			}
		}

		loops = 0;
		// Unscaled time still grows while timeScale is 0, so this event and the 1 FPS one keep
		// firing during pause.
		currentTime10fpsUnscaled += Time.unscaledDeltaTime;
		while(currentTime10fpsUnscaled > _10fps){
			currentTime10fpsUnscaled -= _10fps;
			Event_Speaker.Broadcast (Event_Trigger.Time_10FPS_Unscaled);
			loops ++;
			if(loops > 10){
				break;
			}
		}

		loops = 0;
		currentTime1fpsUnscaled += Time.unscaledDeltaTime;
		while(currentTime1fpsUnscaled > 1){
			currentTime1fpsUnscaled -= 1;
			Event_Speaker.Broadcast (Event_Trigger.Time_1FPS_Unscaled);
			loops ++;
			if(loops > 10){
				break;
			}
		}
	}
	static float currentTime30fps;
	static float currentTime10fpsUnscaled;
	static float currentTime1fpsUnscaled;

	public static Date GetCurrentDate(int offset = 0){
		return new Date(date + offset);
	}

	static void NewDay(){
		// Listeners to New_Day_Before still see the old date and tick. Tick is set to 0 and date
		// raised before New_Day and New_Day_Late fire.
		Event_Speaker.Broadcast (Event_Trigger.New_Day_Before);
		tick = 0;
		date ++;
		Event_Speaker.Broadcast (Event_Trigger.New_Day);
		Event_Speaker.Broadcast (Event_Trigger.New_Day_Late);
		Scenario_Event.Trigger (Scenario_Event.TriggerType.New_Day);
		Steamworks_Stats.TriggerStats (Steamworks_Stats.Stat.New_Day, 1);
		// Checked after the increment, so stats go out on days 5, 10, 15 and so on.
		if(date % 5 == 0){
			Steamworks_Stats.SendAllStats ();
		}
	}
	void AddTick(){
		// Tick is raised before any event, so no tick event ever sees tick 0. The 2, 5 and 10
		// events fire on multiples of those numbers.
		tick ++;
		Event_Speaker.Broadcast (Event_Trigger.Time_Tick);
		Event_Speaker.Broadcast (Event_Trigger.Time_Tick_Late);

		if(tick%2 == 0){
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_2);
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_2_Late);
		}
		if(tick%5 == 0){
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_5);
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_5_Late);
		}
		if(tick%10 == 0){
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_10);
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_10_Late);
		}
		if(tick%maintenanceTickMod == 0){
			Event_Speaker.Broadcast (Event_Trigger.Time_Tick_Maintenance);
		}

		if(tick>=ticksPerDay){
			NewDay();
			// NewDay has already raised date, so the autosave falls on the same days as the stats
			// send.
			if(date%5 == 0){
				SaveLoad.AutoSave ();
			}
		}

		int dropCooldown = Scenario_Info.sMapInfo.supplyDropCooldown;
		// A drop happens at tick 75, halfway through the day, on each day that is a multiple of
		// the cooldown. With cooldown 3 that is days 3, 6 and 9. A cooldown of 0 or less turns
		// drops off.
		if(dropCooldown > 0 && date % dropCooldown == 0 && tick == 75){
			SupplyDrop ();
		}
	}

	static void SupplyDrop(){
		GameState.SupplyDrop ();
	}

	public static string GetDate(){
		return date.ToString ();
	}
	public static int GetHour(){
		int hoursSinceStartOfDay = Mathf.FloorToInt (tick/ticksPerHour);
		return hoursSinceStartOfDay;
	}
	public static int GetHour12(){
		int hoursSinceStartOfDay = Mathf.FloorToInt (tick/ticksPerHour);
		return hoursSinceStartOfDay;
	}
	public static int GetMinute(){
		int hoursSinceStartOfDay = Mathf.FloorToInt (tick/ticksPerHour);
		// The remainder of ticks in the current hour is scaled to 60 and rounded. For tick 103:
		// hour 16 is 100 ticks, so (3/6.25)*60 = 28.8, which rounds to 29.
		int minutesSinceStartOfHour = Mathf.RoundToInt( (tick - (hoursSinceStartOfDay * ticksPerHour))/ticksPerHour * 60f );
		return minutesSinceStartOfHour;
	}
	public static string GetTime(){
		int hoursSinceStartOfDay = Mathf.FloorToInt (tick/ticksPerHour);
		int minutesSinceStartOfHour = Mathf.RoundToInt( (tick - (hoursSinceStartOfDay * ticksPerHour))/ticksPerHour * 60f );
		string hourString = "";
		if(hoursSinceStartOfDay < 10){
			hourString = "0"+hoursSinceStartOfDay;
		}else{
			hourString = ""+hoursSinceStartOfDay;
		}
		string minuteString = "";
		if(minutesSinceStartOfHour < 10){
			minuteString = "0"+minutesSinceStartOfHour;
		}else{
			minuteString = ""+minutesSinceStartOfHour;
		}
		// Date 3 at tick 103 gives "3-16:29".
		return date+"-"+hourString+":"+minuteString;
	}
	public static bool Past(Clock_Time timePast){
		// The minute field is used as a tick count here. The check includes the exact moment: day
		// 2, minute 10 is 310, and it is past at date 2, tick 10.
		int pastTicksWithDays = timePast.day * ticksPerDay + timePast.minute;
		return date * ticksPerDay + tick >= pastTicksWithDays;
	}

	public static Clock_Time GetClockTime(){
		return new Clock_Time (date, tick);
	}


	// -------------------------------------------------------- PAUSE ------------------------------------------------------------------
	public static void TryTogglePause(){
		if(IsPaused()){
			TryUnpause ();
		}else{
			// A pause from the toggle can be undone by hand. Pause() with no argument locks it
			// until Unpause is called directly.
			Pause (true);
		}
	}
	public static void TryUnpause(){
		if(!IsPaused()){
			return;
		}
		// While the pause is locked, this does nothing. Every int TimeKey case except 0 then
		// returns early and leaves the game paused.
		if(canManualUnpause){
			Unpause ();
		}
	}

	static Speed pausedSpeed;
	static bool canManualUnpause = true;
	public static bool GetCanManualUnpause(){
		return canManualUnpause;
	}
	public static void Pause(bool canManualUnpause = false){
		Clock.canManualUnpause = canManualUnpause;
		// Pausing again does not overwrite the saved speed with Paused, so Unpause goes back to
		// the last speed used before the pause.
		if(speed != Speed.Paused){
			pausedSpeed = speed;
		}
		TimeKey (Speed.Paused);
	}
	public static void Unpause(){
		// If no real speed was saved, unpausing falls back to Normal.
		if(pausedSpeed == Speed.Paused){
			pausedSpeed = Speed.Normal;
		}
		TimeKey (pausedSpeed);
	}
	public static bool IsPaused () {
		return speed == Speed.Paused;
	
	}
	// -------------------------------------------------------- PAUSE ------------------------------------------------------------------

	//0 for pause, 1 for normal, 2 for fast, 3 for fastest
	public static void TimeKey(int time){
		switch(time){
		case 0:
			if(IsPaused()){
				return;
			}
			TimeKey (Speed.Paused);
			break;
		case 1:
			TryUnpause ();
			if(IsPaused()){
				return;
			}
			TimeKey (Speed.Normal);
			break;
		case 2:
			TryUnpause ();
			if(IsPaused()){
				return;
			}
			TimeKey (Speed.Fast);
			break;
		case 3:
			TryUnpause ();
			if(IsPaused()){
				return;
			}
			TimeKey (Speed.Ultra);
			break;
		// Key 5 reports Ultra but runs at timeScale 15. Since speed already equals Ultra, a later
		// TimeKey(Speed.Ultra) returns early and the scale stays at 15.
		case 5:
			TryUnpause ();
			if(IsPaused()){
				return;
			}
			speed = Speed.Ultra;
			Time.timeScale = 15;
			Event_Speaker.Broadcast (Event_Trigger.Clock_Speed_Changed);
			break;
		}
	}

	public static void TimeKey(Speed speed){
		if(speed == Clock.speed){
			return;
		}
		// The sound plays only for a real change, because equal speeds return above.
		Sound_Manager.PlaySound (Sound.TimeSwoosh, new Vector3());
		Clock.speed = speed;
		switch(speed){
		case Speed.Paused:
			Time.timeScale = 0;
			Event_Speaker.Broadcast (Event_Trigger.Clock_Speed_Changed);
			break;
		case Speed.Normal:
			Time.timeScale = 1;
			Event_Speaker.Broadcast (Event_Trigger.Clock_Speed_Changed);
			break;
		case Speed.Fast:
			Time.timeScale = 2;
			Event_Speaker.Broadcast (Event_Trigger.Clock_Speed_Changed);
			break;
		case Speed.Ultra:
			Time.timeScale = 5;
			Event_Speaker.Broadcast (Event_Trigger.Clock_Speed_Changed);
			break;
		}
	}

	public static string Save(){
		string[] data = new string[2];
		data [0] = ""+date;
		data [1] = ""+tick;
		// Date 4, tick 37 saves as "4#CLOCK#37".
		return string.Join ("#CLOCK#", data);
	}
	public static void Load(string save){
		// Input without the separator, or with fields that are not numbers, throws here from
		// indexing or int.Parse.
		string[] data = save.Split(new string[] {"#CLOCK#"},StringSplitOptions.None);
		date = int.Parse(data[0]);
		tick = int.Parse(data[1]);
		// If a locked pause is in place, the load leaves the game paused.
		TimeKey ((int) Speed.Normal);
	}
}
public class Date{
	int date;

	public Date(int date){
		this.date = date;
	}

	// *************** SAVE/LOAD **************
	public Date(string save){
		string[] data = save.Split(new string[] {"#DATE#"},StringSplitOptions.None);
		date = int.Parse (data [0]);
	}
	public string Save(){
		// Joining one element adds no separator, so the saved text is just the number. The string
		// constructor reads it back as the first split part.
		string[] data = new string[1];
		data [0] = ""+date;
		return string.Join ("#DATE#", data);
	}
	public static Date Load(string save){
		return new Date (save);
	}
	public static bool operator <(Date x, Date y) 
	{
		// Null counts as earlier than any Date. With both operands null, < gives true and > gives
		// false.
		if (x==null){
			return true;
		}
		if (y==null){
			return false;
		}
		return x.date < y.date;
	} 
	public static bool operator >(Date x, Date y) 
	{
		if (x==null){
			return false;
		}
		if (y==null){
			return true;
		}
		return x.date > y.date;
	} 
}
public class Clock_Time{
	public int day;
	public int minute;

	public Clock_Time(int _day, int _minute){
		day = _day;
		minute = _minute;
	}

	/// <summary>
	/// A day of -1 marks a time with only a minute part.
	/// </summary>
	public Clock_Time(int _minute){
		day = -1;
		minute = _minute;
	}

	public static void GetTime(){
	
	}
	public bool equals(Clock_Time clock_Time){
		return day == clock_Time.day && minute == clock_Time.minute;
	}
	/// <summary>
	/// Day and minute are subtracted separately with no carry between them, so minute 5 minus 10
	/// gives -5 on the same day.
	/// </summary>
	public Clock_Time Minus(int minusDay, int minusMinute){
		int tempDay = day - minusDay;
		int tempMinute = minute - minusMinute;
		Debug.Log ("FIX");
		return new Clock_Time (tempDay, tempMinute);
	}
	public static Clock_Time Minus(Clock_Time startTime, int minusDay, int minusMinute){
		int tempDay = startTime.day - minusDay;
		int tempMinute = startTime.minute - minusMinute;
		Debug.Log ("FIX");
		return new Clock_Time (tempDay, tempMinute);
	}
	public Clock_Time Plus(int plusDay, int plusMinute){
		int tempDay = day + plusDay;
		int tempMinute = minute + plusMinute;
		Debug.Log ("FIX");
		return new Clock_Time (tempDay, tempMinute);
	}
	/// <summary>
	/// Returns true only when the second time is strictly later. An equal day and minute gives
	/// false, unlike Clock.Past, which includes the exact moment.
	/// </summary>
	public static bool Past(Clock_Time clock_Time, Clock_Time clock_Time_2){
		if(clock_Time_2.day > clock_Time.day){
			return true;
		}
		if(clock_Time_2.day < clock_Time.day){
			return false;
		}
		return clock_Time_2.minute > clock_Time.minute;
	}
	public static bool Past(Clock_Time clock_Time){
		// The current time's minute field holds the clock's tick, so the minute here is compared
		// against ticks.
		return Past (clock_Time, Clock.GetClockTime());
	}
	public override string ToString ()
	{
		// The hour part is always 00: day 3, minute 7 prints "3 - 00:07".
		int tempHour = 0;
		string hourString = "";
		if(tempHour < 10){
			hourString = "0"+tempHour;
		}else{
			hourString = ""+tempHour;
		}
		string minuteString = "";
		if(minute < 10){
			minuteString = "0"+minute;
		}else{
			minuteString = ""+minute;
		}
		return day+" - "+hourString+":"+minuteString;

	}
	public string ToStringHourMin(){
		int tempHour = 0;
		string hourString = "";
		if(tempHour < 10){
			hourString = "0"+tempHour;
		}else{
			hourString = ""+tempHour;
		}
		string minuteString = "";
		if(minute < 10){
			minuteString = "0"+minute;
		}else{
			minuteString = ""+minute;
		}
		return hourString+":"+minuteString;
	}
}
