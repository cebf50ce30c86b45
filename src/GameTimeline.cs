/*
 * Records the game day on which progress milestones, colonizations, special missions and
 * objectives first happen, and every day an airship or ship is built. All state is static.
 * Init_Static resets it for a new game, and Load either resets it or restores it from a save
 * string. During play, Trigger, MissionCompleted, IslandColonized and ObjectiveCompleted stamp
 * entries with Clock.date. Init_Static or Load must run first so that the lists exist. Save writes
 * the lists and then the milestone days into one string, which Load reads back by position.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameTimeline {
    public static List<ObjectiveTimeline> objectiveTimelineList;
    public static List<ColonyTimeline> colonyTimelineList;
    public static List<MissionTimeline> missionTimelineList;
    public static List<int> airshipBuiltDays;
    public static List<int> shipBuiltDays;

    /// <summary>
    /// Each milestone field holds the day it was first reached, and 0 means not reached yet.
    /// </summary>
    public static int firstToken1;
    public static int firstToken2;
    public static int firstToken3;
    public static int firstToken4;
    public static int firstToken5;
    public static int firstResearcher;
    public static int firstEngineer;
    public static int firstExpert;
    public static int workers250;
    public static int researchers50;
    public static int engineers50;
    public static int experts20;
    public static int researchTier2;
    public static int researchTier3;
    public static int researchTier4;

    /// <summary>
    /// Recreates the lists and clears the milestone day fields, so a new game starts fresh.
    /// </summary>
    public static void Init_Static() {
        objectiveTimelineList = new List<ObjectiveTimeline>();
        colonyTimelineList = new List<ColonyTimeline>();
        missionTimelineList = new List<MissionTimeline>();
        airshipBuiltDays = new List<int>();
        shipBuiltDays = new List<int>();
        firstToken1 = firstToken2 = firstToken3 = firstToken4 = firstToken5 = firstResearcher = firstEngineer = firstExpert = workers250 = researchers50 = engineers50 = experts20 = researchTier2 = researchTier3 = researchTier4 = 0;
    }

    /// <summary>
    /// The string picks the milestone, and a string matching no case is ignored. A milestone field
    /// only changes while it is still 0, so later triggers keep the first day. A trigger fired
    /// while Clock.date is 0 leaves the field at 0, so a later trigger will set it again.
    /// </summary>
    public static void Trigger(string type) {
        switch (type) {
            case "Researcher": if (firstResearcher == 0) { firstResearcher = Clock.date; } break;
            case "Engineer": if (firstEngineer == 0) { firstEngineer = Clock.date; } break;
            case "Expert": if (firstExpert == 0) { firstExpert = Clock.date; } break;
            case "Token1": if (firstToken1 == 0) { firstToken1 = Clock.date; } break;
            case "Token2": if (firstToken2 == 0) { firstToken2 = Clock.date; } break;
            case "Token3": if (firstToken3 == 0) { firstToken3 = Clock.date; } break;
            case "Token4": if (firstToken4 == 0) { firstToken4 = Clock.date; } break;
            case "Token5": if (firstToken5 == 0) { firstToken5 = Clock.date; } break;
            case "ResearchTier2": if (researchTier2 == 0) { researchTier2 = Clock.date; } break;
            case "ResearchTier3": if (researchTier3 == 0) { researchTier3 = Clock.date; } break;
            case "ResearchTier4": if (researchTier4 == 0) { researchTier4 = Clock.date; } break;
            case "Workers250": if (workers250 == 0) { workers250 = Clock.date; } break;
            case "Researchers50": if (researchers50 == 0) { researchers50 = Clock.date; } break;
            case "Engineers50": if (engineers50 == 0) { engineers50 = Clock.date; } break;
            case "Experts20": if (experts20 == 0) { experts20 = Clock.date; } break;
            // Build events are appended every time, so one day appears once per build on that day.
            case "AirshipBuilt": airshipBuiltDays.Add(Clock.date); break;
            case "ShipBuilt": shipBuiltDays.Add(Clock.date); break;
        }
    }
    /// <summary>
    /// Scans by mission id so a repeat completion keeps the first recorded day. The scan is linear
    /// in the number of missions completed so far.
    /// </summary>
    public static void MissionCompleted(MissionHandler.SpecialMissionContractInfo specialMissionContractInfo) {
        bool alreadyAdded = false;
        foreach (MissionTimeline missionTimeline in missionTimelineList) {
            if (missionTimeline.id == specialMissionContractInfo.id) {
                alreadyAdded = true;
                break;
            }
        }
        if (!alreadyAdded) {
            missionTimelineList.Add(new MissionTimeline(specialMissionContractInfo.id, Clock.date));
        }
    }
    /// <summary>
    /// Same rule keyed on colonyId: one entry per colony, dated on its first colonization.
    /// </summary>
    public static void IslandColonized(int colonyId) {
        bool alreadyAdded = false;
        foreach (ColonyTimeline colonyTimeline in colonyTimelineList) {
            if (colonyTimeline.colonyId == colonyId) {
                alreadyAdded = true;
                break;
            }
        }
        if (!alreadyAdded) {
            colonyTimelineList.Add(new ColonyTimeline(colonyId, Clock.date));
        }
    }
    /// <summary>
    /// Same rule keyed on objectiveIndex.
    /// </summary>
    public static void ObjectiveCompleted(int objectiveIndex) {
        bool alreadyAdded = false;
        foreach (ObjectiveTimeline objectiveTimeline in objectiveTimelineList) {
            if (objectiveTimeline.objectiveIndex == objectiveIndex) {
                alreadyAdded = true;
                break;
            }
        }
        if (!alreadyAdded) {
            objectiveTimelineList.Add(new ObjectiveTimeline(objectiveIndex, Clock.date));
        }
    }

    /// <summary>
    /// Saved as index and day joined by its own separator. The string constructor parses them back
    /// in that order with int.Parse, which throws on non-numeric text.
    /// </summary>
    public struct ObjectiveTimeline {
        public int objectiveIndex;
        public int dayCompleted;
        public ObjectiveTimeline(int objectiveIndex, int dayCompleted) {
            this.objectiveIndex = objectiveIndex;
            this.dayCompleted = dayCompleted;
        }
        public ObjectiveTimeline(string save) {
            string[] strArray = MyUtils.SplitString(save, "#OBJECTIVETIMELINE#");
            objectiveIndex = int.Parse(strArray[0]);
            dayCompleted = int.Parse(strArray[1]);
        }
        public static string Save_Static(ObjectiveTimeline single) {
            return single.Save();
        }
        public string Save() {
            string[] strArray = {
                string.Empty + objectiveIndex,
                string.Empty + dayCompleted
            };
            return string.Join("#OBJECTIVETIMELINE#", strArray);
        }
        public static ObjectiveTimeline Load(string save) {
            return new ObjectiveTimeline(save);
        }
    }
    /// <summary>
    /// Same layout as ObjectiveTimeline: colony id, then day.
    /// </summary>
    public struct ColonyTimeline {
        public int colonyId;
        public int date;
        public ColonyTimeline(int colonyId, int date) {
            this.colonyId = colonyId;
            this.date = date;
        }
        public ColonyTimeline(string save) {
            string[] strArray = MyUtils.SplitString(save, "#COLONYTIMELINE#");
            colonyId = int.Parse(strArray[0]);
            date = int.Parse(strArray[1]);
        }
        public static string Save_Static(ColonyTimeline single) {
            return single.Save();
        }
        public string Save() {
            string[] strArray = {
                string.Empty + colonyId,
                string.Empty + date
            };
            return string.Join("#COLONYTIMELINE#", strArray);
        }
        public static ColonyTimeline Load(string save) {
            return new ColonyTimeline(save);
        }
    }
    public struct MissionTimeline {
        public string id;
        public int date;
        public MissionTimeline(string id, int date) {
            this.id = id;
            this.date = date;
        }
        /// <summary>
        /// The id is kept as raw text, while the date is parsed as an integer.
        /// </summary>
        public MissionTimeline(string save) {
            string[] strArray = MyUtils.SplitString(save, "#MISSIONTIMELINE#");
            id = strArray[0];
            date = int.Parse(strArray[1]);
        }
        public static string Save_Static(MissionTimeline single) {
            return single.Save();
        }
        public string Save() {
            string[] strArray = {
                string.Empty + id,
                string.Empty + date
            };
            return string.Join("#MISSIONTIMELINE#", strArray);
        }
        public static MissionTimeline Load(string save) {
            return new MissionTimeline(save);
        }
    }

    /// <summary>
    /// Positions 0 to 4 hold the lists and 5 to 19 the milestone days. This order differs from the
    /// field declarations, with the research tiers before the worker counts. Load reads by these
    /// same indexes, so a new value must take the same position in both methods.
    /// </summary>
    public static string Save() {
        string[] strArray = {
            MyUtils.Save_List(objectiveTimelineList, ObjectiveTimeline.Save_Static, "#OBJECTIVETIMELINELIST#"),
            MyUtils.Save_List(colonyTimelineList, ColonyTimeline.Save_Static, "#COLONYTIMELINELIST#"),
            MyUtils.Save_List(missionTimelineList, MissionTimeline.Save_Static, "#MISSIONTIMELINELIST#"),
            MyUtils.Save_List(airshipBuiltDays, (int i) => { return string.Empty + i; }, "#INTLIST#"),
            MyUtils.Save_List(shipBuiltDays, (int i) => { return string.Empty + i; }, "#INTLIST#"),

            string.Empty + firstToken1,
            string.Empty + firstToken2,
            string.Empty + firstToken3,
            string.Empty + firstToken4,
            string.Empty + firstToken5,
            string.Empty + firstResearcher,
            string.Empty + firstEngineer,
            string.Empty + firstExpert,
            string.Empty + researchTier2,
            string.Empty + researchTier3,
            string.Empty + researchTier4,
            string.Empty + workers250,
            string.Empty + researchers50,
            string.Empty + engineers50,
            string.Empty + experts20,
        };
        return string.Join("#GAMETIMELINE#", strArray);
    }
    public static void Load(string save) {
        // An empty save resets everything through Init_Static. Otherwise every field is
        // overwritten from the parts, so in either case no value from the previous game survives.
        if (save == string.Empty) {
            Init_Static();
            return;
        }
        string[] parts = MyUtils.SplitString(save, "#GAMETIMELINE#");
        objectiveTimelineList = MyUtils.Load_List(parts[0], ObjectiveTimeline.Load, "#OBJECTIVETIMELINELIST#");
        colonyTimelineList = MyUtils.Load_List(parts[1], ColonyTimeline.Load, "#COLONYTIMELINELIST#");
        missionTimelineList = MyUtils.Load_List(parts[2], MissionTimeline.Load, "#MISSIONTIMELINELIST#");
        // Both day lists use the same inner separator. This works because the outer string is
        // split first and each list is parsed only from its own part.
        airshipBuiltDays = MyUtils.Load_List(parts[3], (string str) => { return int.Parse(str); }, "#INTLIST#");
        shipBuiltDays = MyUtils.Load_List(parts[4], (string str) => { return int.Parse(str); }, "#INTLIST#");

        // A save with fewer than 20 parts throws when indexing, and a non-numeric part throws from
        // int.Parse.
        firstToken1 = int.Parse(parts[5]);
        firstToken2 = int.Parse(parts[6]);
        firstToken3 = int.Parse(parts[7]);
        firstToken4 = int.Parse(parts[8]);
        firstToken5 = int.Parse(parts[9]);
        firstResearcher = int.Parse(parts[10]);
        firstEngineer = int.Parse(parts[11]);
        firstExpert = int.Parse(parts[12]);
        researchTier2 = int.Parse(parts[13]);
        researchTier3 = int.Parse(parts[14]);
        researchTier4 = int.Parse(parts[15]);
        workers250 = int.Parse(parts[16]);
        researchers50 = int.Parse(parts[17]);
        engineers50 = int.Parse(parts[18]);
        experts20 = int.Parse(parts[19]);

    }
}
