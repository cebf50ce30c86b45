/// <summary>
/// Keeps one snapshot per game day of worker happiness, worker count and workers used, and answers
/// average and recent-history queries over them. Either constructor stores itself in the static
/// instance and registers Event_Callback with Event_Speaker. On the New_Day_Before trigger, that
/// callback appends a snapshot to the current instance's list. GetAverageReputation, GetHistory and
/// Save_Static all forward to instance, so an object must have been built, normally through Load,
/// before they are called. Saving nests two separators: one between GameStats fields and one
/// between the fields of each Single record.
/// </summary>
public class GameStats {
  public static GameStats instance;
  public System.Collections.Generic.List<GameStats.Single> singleList;

  public GameStats() {
    instance = this;
    singleList = new System.Collections.Generic.List<GameStats.Single>();
    Event_Speaker.Add_Listener(Event_Callback, "GameStats");
  }
  public GameStats(string save) {
    string[] parts = MyUtils.SplitString(save, "#GAMESTATS#");
    instance = this;
    singleList = MyUtils.Load_List(parts[0], GameStats.Single.Load, "#GAMESTATSSINGLELIST#");
    Event_Speaker.Add_Listener(Event_Callback, "GameStats");
  }
  /// <summary>
  /// Static, so it always writes to whichever object last set instance, not to the object that
  /// registered it.
  /// </summary>
  private static void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
    if (trigger == myNameSpace.Event_Trigger.New_Day_Before) {
      instance.singleList.Add(new GameStats.Single(Clock.date, WorkerHappiness.happiness, GameState.GetWorkerCount(), GameState.GetWorkersUsed()));
    }
  }
  public static int GetAverageReputation() {
    return instance.GetAverageReputation_Instance();
  }
  /// <summary>
  /// Integer division truncates: happiness values 10, 20 and 25 sum to 55, and 55 / 3 gives 18.
  /// With no snapshots it returns 0 instead of dividing by zero.
  /// </summary>
  private int GetAverageReputation_Instance() {
    if (singleList.Count == 0) {
      return 0;
    }
    int total = 0;
    foreach (GameStats.Single single in singleList) {
      total += single.workerHappiness;
    }
    return total / singleList.Count;
  }
  public static System.Collections.Generic.List<GameStats.Single> GetHistory(int daysToCheck) {
    return instance.GetHistory_Instance(daysToCheck);
  }
  private System.Collections.Generic.List<GameStats.Single> GetHistory_Instance(int daysToCheck) {
    // -1 means the whole history and returns the live list itself, so a caller that modifies it
    // changes the stored stats.
    if (daysToCheck == -1) {
      return singleList;
    }
    System.Collections.Generic.List<GameStats.Single> history = new System.Collections.Generic.List<GameStats.Single>();
    // Copies the last daysToCheck entries in order: with 10 snapshots and daysToCheck 3, i runs
    // from 7 to 9; with 20 the start clamps to 0 and all 10 are copied; 0 gives an empty list.
    for (int i = UnityEngine.Mathf.Max(0, singleList.Count - daysToCheck); i < singleList.Count; i++) {
      history.Add(singleList[i]);
    }
    return history;
  }
  public static string Save_Static() {
    return instance.Save();
  }
  public string Save() {
    string[] data = {
      MyUtils.Save_List(singleList, GameStats.Single.Save_Static, "#GAMESTATSSINGLELIST#")
    };
    return string.Join("#GAMESTATS#", data);
  }
  /// <summary>
  /// A null or empty save starts an empty history instead of parsing.
  /// </summary>
  public static GameStats Load(string save) {
    if (save == null || save == string.Empty) {
      return new GameStats();
    }
    return new GameStats(save);
  }
  public class Single {
    public int date;
    public int workerHappiness;
    public Structs.WorkerTypesInt workerCount;
    public Structs.WorkerTypesInt workersUsed;
    public Single(int date, int workerHappiness, Structs.WorkerTypesInt workerCount, Structs.WorkerTypesInt workersUsed) {
      this.date = date;
      this.workerHappiness = workerHappiness;
      this.workerCount = workerCount;
      this.workersUsed = workersUsed;
    }
    public Single(string save) {
      // Field order must match Save below: date, happiness, then the two worker-count structs.
      string[] data = MyUtils.SplitString(save, "#GAMESTATSSINGLE#");
      date = int.Parse(data[0]);
      workerHappiness = int.Parse(data[1]);
      workerCount = Structs.WorkerTypesInt.Load(data[2]);
      workersUsed = Structs.WorkerTypesInt.Load(data[3]);
    }
    public static string Save_Static(GameStats.Single single) {
      return single.Save();
    }
    public string Save() {
      string[] data = {
        string.Empty + date,
        string.Empty + workerHappiness,
        workerCount.Save(),
        workersUsed.Save()
      };
      return string.Join("#GAMESTATSSINGLE#", data);
    }
    public static GameStats.Single Load(string save) {
      if (save == null || save == string.Empty) {
        // Empty input yields an all-zero snapshot.
        return new GameStats.Single(0, 0, new Structs.WorkerTypesInt(0, 0, 0, 0), new Structs.WorkerTypesInt(0, 0, 0, 0));
      }
      return new GameStats.Single(save);
    }
  }
}
