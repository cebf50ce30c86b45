/*
 * Keeps scenario goals as pending conditions and completes them when matching game signals arrive.
 * A SingleSave holds a condition's kind and its text fields for the save. AddSetupEvent queues it,
 * and SetupScenarioEvents turns it into a live Single in the shared events list. The Single
 * constructor maps the kind to the one signal type it listens for and to a predicate over that
 * signal's payload. Trigger hands a signal to every pending Single, runs the callback of each
 * whose predicate passes, and removes completed entries. TriggerAlreadyDoneEvents and
 * Single.CheckAlreadyFullfilled replay the current game state as signals, so conditions that are
 * already met get completed.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public static class Scenario_Event
{
    /// <summary>
    /// One editable parameter of a condition. Its value is always kept as text, and the Single
    /// constructor reads fields by position, so the order GetFields returns is what ties the
    /// editor, the save text and the predicates together.
    /// </summary>
    [Serializable] public class Field {
        /// <summary>
        /// Tells the editor what kind of value to offer. Save writes the member name rather than
        /// the number, so renaming a member changes the saved text that Load must read back.
        /// </summary>
        public enum Type {
            Integer = 0,
            ResearchType = 1,
            Option_WorkerType = 2,
            ContractId = 3,
            MissionId = 4,
            GoodsType = 5,
            Recipe = 6,
            Option = 7
        }

        public Type type;
        public string value;
        /// <summary>
        /// Display label only. The predicates and ToString in this file read fields by index and
        /// use value, never Name.
        /// </summary>
        public string Name;

        public Field(Type type, string Name, string value) {
            this.type = type;
            this.Name = Name;
            this.value = value;
        }
        /// <summary>
        /// Writes the type name, the label and the value in that order, and Load reads them back in
        /// the same order. Example: an Integer field labelled Workers with value 5 becomes
        /// Integer#EVENTFIELD#Workers#EVENTFIELD#5. Labels and values must not contain the
        /// separator, because Load splits on it and takes parts by index.
        /// </summary>
        public string Save() {
            string[] s = new string[] {
                ""+type,
                ""+Name,
                ""+value
            };
            return String.Join("#EVENTFIELD#", s);
        }
        public static Field Load(string save) {
            // Empty text yields null instead of a Field. Any other text must split into at least
            // three parts, since parts 0 to 2 are indexed directly.
            if(save == string.Empty) return null;

            string[] s = MyUtils.SplitString(save, "#EVENTFIELD#");
            
            Type _type = MyUtils.GetEnumFromString<Type>(s[0]);
            string _Name = s[1];
            string _value = s[2];
            return new Field(_type, _Name, _value);
        }
    }
    /// <summary>
    /// A live, pending condition. It pairs the signal types it reacts to with a predicate over the
    /// signal payload. Both are fixed in the constructor from the kind and the fields, and
    /// completed records that the callback has run.
    /// </summary>
    public class Single {
        /// <summary>
        /// Set once the condition is met. Trigger skips and removes completed entries, and
        /// TriggerSingle returns early on them, so along those two paths the callback runs at most
        /// once.
        /// </summary>
        public bool completed = false;
        public Type type;
        /// <summary>
        /// Signal types this condition listens for. Each valid constructor case adds exactly one.
        /// An invalid kind leaves the list empty, so every TryTrigger call fails and, within this
        /// file, only TriggerSilent can complete it.
        /// </summary>
        public List<TriggerType> triggerList;

        public delegate bool DelBool(object obj);

        /// <summary>
        /// Predicate over the signal payload. TryTrigger calls it only when the signal type is in
        /// triggerList. What obj holds depends on the kind: a research, mission, contract, route,
        /// building, goods type, or an ObjectArr pair.
        /// </summary>
        public DelBool Trigger;
        /// <summary>
        /// Receives the silent flag passed to Trigger or TriggerSingle. TriggerSilent passes true,
        /// and AddEvent passes false when it creates no Single.
        /// </summary>
        public MyUtils.DelVoid_Bool callback;

        /// <summary>
        /// Held by reference. Colonize_Island, Build_Building and Building_Upgraded read
        /// fields[0].value each time the predicate runs, so later edits to that element take effect
        /// there. The other kinds copy or parse their values once here.
        /// </summary>
        public Field[] fields;

        /// <summary>
        /// Numeric fields are parsed with int.Parse during construction. A missing field or
        /// non-numeric text therefore throws inside AddEvent, not when a signal arrives later.
        /// </summary>
        public Single(Type type, Field[] fields, MyUtils.DelVoid_Bool callback) {
            this.type = type;
            this.callback = callback;
            this.fields = fields;

            triggerList = new List<TriggerType>();
            // The default predicate accepts any payload. None, Never and Scenario_Start keep it,
            // so each completes on the first dispatch of its own signal type.
            Trigger = (obj) => {
                return true;
            };

            switch(type) {
                default:
                    // An unknown kind logs a message and keeps the accept-all predicate but adds
                    // no signal type, so TryTrigger never reaches the predicate.
                    Debug.Log("Invalid Scenario_Event.Type: " + type);
                    break;
                case Type.None:
                    triggerList.Add(TriggerType.None);
                    break;
                case Type.Never:
                    triggerList.Add(TriggerType.Never);
                    break;
                case Type.Scenario_Start:
                    triggerList.Add(TriggerType.Scenario_Start);
                    break;

/// Scenario_Event.Type.Worker_Amount
                case Type.Worker_Amount:
                    triggerList.Add(TriggerType.Worker_Spawned);

                    // Minimums are read in the order Workers, Engineers, Experts, Researchers,
                    // matching GetFields. Example: 5,0,0,2 completes on the first Worker_Spawned
                    // signal seen once there are at least 5 workers and 2 researchers.
                    int workerAmount = int.Parse(fields[0].value);
                    int engineerAmount = int.Parse(fields[1].value);
                    int expertAmount = int.Parse(fields[2].value);
                    int researcherAmount = int.Parse(fields[3].value);
                    // The payload is ignored. The counts are read from GameState on every call and
                    // all four minimums must hold, so the default zeros pass at once.
                    Trigger = (obj) => {
                        return GameState.GetWorkerCount().workerCount >= workerAmount
                            && GameState.GetWorkerCount().engineerCount >= engineerAmount
                            && GameState.GetWorkerCount().expertCount >= expertAmount
                            && GameState.GetWorkerCount().researcherCount >= researcherAmount;
                    };
                    break;

/// Scenario_Event.Type.Research_Completed
                case Type.Research_Completed:
                    triggerList.Add(TriggerType.Research_Completed);

                    string researchName = fields[0].value;
                    Trigger = (obj) => {
                        // The payload must be a Research.Single. The match is by name, so any
                        // research carrying the stored name satisfies the condition.
                        return researchName == ((Research.Single)obj).Name;
                    };
                    break;

/// Scenario_Event.Type.Mission_Completed
                case Type.Mission_Completed:
                    triggerList.Add(TriggerType.Mission_Completed);

                    string missionId = fields[0].value;
                    Trigger = (obj) => {
                        // The payload must be a mission info object. The match is by its id text
                        // against the stored mission id.
                        return missionId == ((MissionHandler.SpecialMissionContractInfo)obj).id;
                    };
                    break;

/// Scenario_Event.Type.Day
                case Type.Day:
                    triggerList.Add(TriggerType.New_Day);

                    // The day is parsed once. The comparison is >=, so the condition holds on that
                    // day and on any later New_Day signal, and the default 0 passes on the first
                    // one.
                    int day = int.Parse(fields[0].value);
                    Trigger = (obj) => {
                        return Clock.date >= day;
                    };
                    break;

/// Scenario_Event.Type.Contract_Grab
                case Type.Contract_Grab:
                    triggerList.Add(TriggerType.Contract_Grabbed);

                    string contractId = fields[0].value;
                    Trigger = (obj) => {
                        // The payload must be a Contract. The match is by the id text of its
                        // contractInfo.
                        return ((Contract)obj).contractInfo.id == contractId;
                    };
                    break;

/// Scenario_Event.Type.Route_Upgraded
                case Type.Route_Upgraded:
                    triggerList.Add(TriggerType.Route_Upgrade);
                    int tier = int.Parse(fields[0].value);
                    Trigger = (obj) => {
                        // Payloads that are not routes return false instead of reaching the cast.
                        if(!(obj is WorkerRoute)) return false;
                        // Passes when GetTierInt() is at least the stored tier minus one. Example:
                        // the default 2 accepts a route whose GetTierInt() is 1 or more, and a
                        // stored 1 accepts 0.
                        return !((((WorkerRoute)obj).GetTierInt()) < tier - 1);
                    };
                    break;

/// Scenario_Event.Type.Colonize_Island
                case Type.Colonize_Island:
                    triggerList.Add(TriggerType.Colonize_Island);
                    
                    // Converting from String Array to IdString
                    if(GameHandler.IsSavePrevious("0.11", Scenario_Info.version)) {
                        // When GameHandler.IsSavePrevious("0.11", Scenario_Info.version) holds, a
                        // positive numeric value n is read as an island number. A rewrite of
                        // fields[0] to the id string of island n - 1 is then queued on
                        // MapManager.FixMapIdStrings to run later. Example: "3" becomes the id
                        // string of island 2. The value "0" is left alone because it means any
                        // island.
                        int _i;
                        if(int.TryParse(fields[0].value, out _i)) {
                            if(_i > 0) {
                                MapManager.FixMapIdStrings += () => {
                                    fields[0].value = MapManager.GetIslandIdStringFromId(_i - 1);
                                };
                            }
                        }
                    }

                    // Reads fields[0].value on every call rather than capturing it, so it sees the
                    // rewrite queued above. The payload is ignored: "0" passes at once, and any
                    // other value asks MapManager whether that island is colonized.
                    Trigger = (obj) => {
                        string _value = fields[0].value;
                        return _value == "0" || MapManager.IsIslandColonized(_value);
                    };
                    break;

/// Scenario_Event.Type.Build_Recipe
                case Type.Build_Recipe:
                    triggerList.Add(TriggerType.Building_Built);
                    
                    string recipeName = fields[0].value;
                    // Only Building_Crafter payloads count. The crafter's recipe is matched by
                    // Name against the stored recipe text.
                    Trigger = (obj) => {
                        return obj != null 
                            && obj is Building
                            && obj is Building_Crafter
                            && ((Building_Crafter)obj).GetRecipe().Name == recipeName;
                    };
                    break;

/// Scenario_Event.Type.Build_Building
                case Type.Build_Building:
                    triggerList.Add(TriggerType.Building_Built);
                    
                    // Option codes 0 to 10 select a building class or house type, in the same
                    // order as the labels in SingleSave.ToString. Harvesters and other crafters
                    // are both Building_Crafter and are told apart by IsHarvester, while code 6
                    // accepts any house. Any other code fails for every payload.
                    Trigger = (obj) => {
                        return obj != null && obj is Building
                            && (
                            (fields[0].value == "0" && obj is Building_Storage)
                            || (fields[0].value == "1" && obj is Building_Marketplace)
                            || (fields[0].value == "2" && obj is Building_Lab)
                            || (fields[0].value == "3" && obj is Building_Crafter && ((Building_Crafter)obj).IsHarvester())
                            || (fields[0].value == "4" && obj is Building_Crafter && !((Building_Crafter)obj).IsHarvester())
                            || (fields[0].value == "5" && obj is Building_WasteDisposal)
                            || (fields[0].value == "6" && obj is Building_House)
                            || (fields[0].value == "7" && obj is Building_House && ((Building_House)obj).GetHouseType() == Building_House.Type.Worker)
                            || (fields[0].value == "8" && obj is Building_House && ((Building_House)obj).GetHouseType() == Building_House.Type.Researcher)
                            || (fields[0].value == "9" && obj is Building_House && ((Building_House)obj).GetHouseType() == Building_House.Type.Engineer)
                            || (fields[0].value == "10" && obj is Building_House && ((Building_House)obj).GetHouseType() == Building_House.Type.Expert)
                            );
                    };
                    break;

/// Scenario_Event.Type.Building_Upgraded
                case Type.Building_Upgraded:
                    triggerList.Add(TriggerType.Building_Upgrade);
                    
                    // The stored tier minus one is compared with the building's tier field.
                    // Example: code 1 with tier 2 passes for a Building_Storage whose tier is 1 or
                    // more.
                    int tier2 = int.Parse(fields[1].value);
                    // Codes 0 to 12 follow the labels in SingleSave.ToString, and an unknown code
                    // never passes. Unlike Build_Building, this list includes Building_Delivery
                    // and Building_Port.
                    Trigger = (obj) => {
                        return obj != null && obj is Building
                            && (
                            (fields[0].value == "0" && obj is Building_Delivery && ((Building_Delivery)obj).tier >= tier2 - 1)
                            || (fields[0].value == "1" && obj is Building_Storage && ((Building_Storage)obj).tier >= tier2 - 1)
                            || (fields[0].value == "2" && obj is Building_Marketplace && ((Building_Marketplace)obj).tier >= tier2 - 1)
                            || (fields[0].value == "3" && obj is Building_Port && ((Building_Port)obj).tier >= tier2 - 1)
                            || (fields[0].value == "4" && obj is Building_Lab && ((Building_Lab)obj).tier >= tier2 - 1)
                            || (fields[0].value == "5" && obj is Building_WasteDisposal && ((Building_WasteDisposal)obj).tier >= tier2 - 1)
                            || (fields[0].value == "6" && obj is Building_Crafter && ((Building_Crafter)obj).IsHarvester() && ((Building_Crafter)obj).tier >= tier2 - 1)
                            || (fields[0].value == "7" && obj is Building_Crafter && !((Building_Crafter)obj).IsHarvester() && ((Building_Crafter)obj).tier >= tier2 - 1)
                            || (fields[0].value == "8" && obj is Building_House && ((Building_House)obj).tier >= tier2 - 1)
                            || (fields[0].value == "9" && obj is Building_House && ((Building_House)obj).GetHouseType() == Building_House.Type.Worker && ((Building_House)obj).tier >= tier2 - 1)
                            || (fields[0].value == "10" && obj is Building_House && ((Building_House)obj).GetHouseType() == Building_House.Type.Researcher && ((Building_House)obj).tier >= tier2 - 1)
                            || (fields[0].value == "11" && obj is Building_House && ((Building_House)obj).GetHouseType() == Building_House.Type.Engineer && ((Building_House)obj).tier >= tier2 - 1)
                            || (fields[0].value == "12" && obj is Building_House && ((Building_House)obj).GetHouseType() == Building_House.Type.Expert && ((Building_House)obj).tier >= tier2 - 1)
                            );
                    };
                    break;

/// Scenario_Event.Type.Deliver_Goods
                case Type.Deliver_Goods:
                    triggerList.Add(TriggerType.Goods_Added);

                    GoodsType goodsTypeDelivered = GoodsType.Get(fields[0].value);
                    Trigger = (obj) => {
                        // The payload must be an ObjectArr holding the receiving building at index
                        // 0 and the goods type at index 1. Any other payload gives false.
                        if(!(obj is Structs.ObjectArr)) return false;

                        // Destination code 0 accepts only the first entry of
                        // Building_Storage.instanceList, compared by reference, and needs that
                        // list to be non-empty. Codes 1 to 6 accept any building of the matching
                        // class.
                        Structs.ObjectArr arrDelivered = (Structs.ObjectArr)obj;
                        return 
                            (GoodsType)arrDelivered.obj[1] == goodsTypeDelivered
                            && (
                                    (fields[1].value == "0" && Building_Storage.instanceList != null && Building_Storage.instanceList.Count >= 1 && arrDelivered.obj[0] == Building_Storage.instanceList[0])
                                    || (fields[1].value == "1" && arrDelivered.obj[0] is Building_Construction)
                                    || (fields[1].value == "2" && arrDelivered.obj[0] is Building_Storage)
                                    || (fields[1].value == "3" && arrDelivered.obj[0] is Building_Marketplace)
                                    || (fields[1].value == "4" && arrDelivered.obj[0] is Building_Port)
                                    || (fields[1].value == "5" && arrDelivered.obj[0] is Building_Lab)
                                    || (fields[1].value == "6" && arrDelivered.obj[0] is Building_WasteDisposal)
                            );
                    };
                    break;

/// Scenario_Event.Type.Craft_Main
                case Type.Craft_Main:
                    triggerList.Add(TriggerType.Crafted_Main);

                    GoodsType goodsType = GoodsType.Get(fields[0].value);
                    // The payload is the goods type crafted in Main, and any other payload gives
                    // false.
                    Trigger = (obj) => {
                        return obj is GoodsType
                            && (GoodsType)obj == goodsType;
                    };
                    break;

/// Scenario_Event.Type.Craft_Goods
                case Type.Craft_Goods:
                    triggerList.Add(TriggerType.Goods_Crafted);

                    // Here the goods type arrives at index 1 of an ObjectArr. Craft_Main and
                    // Craft_Goods_First receive a GoodsType directly instead.
                    GoodsType goodsType_Craft = GoodsType.Get(fields[0].value);
                    Trigger = (obj) => {
                        if(!(obj is Structs.ObjectArr)) return false;
                        Structs.ObjectArr _arr = (Structs.ObjectArr)obj;
                        return (GoodsType)_arr.obj[1] == goodsType_Craft;
                    };
                    break;

/// Scenario_Event.Type.Craft_Goods_First
                case Type.Craft_Goods_First:
                    triggerList.Add(TriggerType.Crafted_FirstTime);

                    GoodsType goodsType_Craft_First = GoodsType.Get(fields[0].value);
                    Trigger = (obj) => {
                        if(!(obj is GoodsType)) return false;
                        return (GoodsType)obj == goodsType_Craft_First;
                    };
                    break;

/// Scenario_Event.Type.Worker_Available
                case Type.Worker_Available:
                    triggerList.Add(TriggerType.Worker_Available);

                    // Codes 1 to 3 defer to the completion of the researcher, engineer or expert
                    // availability event held in Scenario_Info.sWorkers, and the payload is
                    // ignored. Any other code, including 0, logs a message and passes.
                    int _workerType = int.Parse(fields[0].value);
                    Trigger = (obj) => {
                        switch(_workerType) {
                            default:
                                Debug.Log("Cannot test for Worker Available!");
                                return true;
                            case 1: //--- Researcher
                                // IsEventComplete counts a null Single as complete. If that
                                // availability event never became a live Single, this condition
                                // passes immediately.
                                return Scenario_Event.IsEventComplete(Scenario_Info.sWorkers.researcherAvailableEvent.single);
                            case 2: //--- Engineer
                                return Scenario_Event.IsEventComplete(Scenario_Info.sWorkers.engineerAvailableEvent.single);
                            case 3: //--- Expert
                                return Scenario_Event.IsEventComplete(Scenario_Info.sWorkers.expertAvailableEvent.single);
                        }
                    };
                    break;
            }
        }

        /// <summary>
        /// Completes the condition without consulting triggerList or the predicate, and without
        /// checking completed first. The callback runs before completed is set, and the Single
        /// stays in events until the next Trigger pass removes it.
        /// </summary>
        public void TriggerSilent() {
            callback(true);
            completed = true;
        }

        public bool ValidTrigger(TriggerType typeTriggered) {
            return (triggerList.IndexOf(typeTriggered) != -1);
        }

        /// <summary>
        /// Both the signal type and the predicate must match. A type outside triggerList returns
        /// false without calling the predicate, so each predicate only sees payloads of its own
        /// signal.
        /// </summary>
        public bool TryTrigger(TriggerType typeTriggered, object obj) {
            if(ValidTrigger(typeTriggered)) return Trigger(obj);
            
            return false;
        }

        /// <summary>
        /// Replays the current game state to this one condition through TriggerSingle with silent
        /// left false, so a condition that is already met fires its callback as a normal
        /// completion. TriggerAlreadyDoneEvents does the same replay silently for every pending
        /// event. Once this condition completes, the remaining TriggerSingle calls return early.
        /// Goods_Added and Goods_Crafted have no branch here, so Deliver_Goods and Craft_Goods
        /// conditions wait for a live signal.
        /// </summary>
        public void CheckAlreadyFullfilled() {
            // Trigger Event for all Already Fullfilled

            if(ValidTrigger(TriggerType.None)) {
                Scenario_Event.TriggerSingle(this, TriggerType.None);
            }

            if(ValidTrigger(TriggerType.Worker_Spawned)) {
                Scenario_Event.TriggerSingle(this, TriggerType.Worker_Spawned);
            }

            if(ValidTrigger(TriggerType.New_Day)) {
                Scenario_Event.TriggerSingle(this, TriggerType.New_Day);
            }

            if(ValidTrigger(TriggerType.Worker_Available)) {
                Scenario_Event.TriggerSingle(this, TriggerType.Worker_Available);
            }

            if(ValidTrigger(TriggerType.Research_Completed)) {
                foreach (Research.Single _research in Research.researchList) {
                    if(_research.completed) {
                        Scenario_Event.TriggerSingle(this, TriggerType.Research_Completed, _research);
                    }
                }
            }

            if(ValidTrigger(TriggerType.Mission_Completed)) {
                foreach (MissionHandler.SpecialMissionContractInfo _mission in MissionHandler.instanceList) {
                    if(_mission.completed) {
                        Scenario_Event.TriggerSingle(this, TriggerType.Mission_Completed, _mission);
                    }
                }
            }

            if(ValidTrigger(TriggerType.Contract_Grabbed)) {
                foreach(Contract _contract in Contract.instanceList) {
                    // Every contract in Contract.instanceList is offered, and the predicate picks
                    // the one whose id matches.
                    Scenario_Event.TriggerSingle(this, TriggerType.Contract_Grabbed, _contract);
                }
            }

            if(ValidTrigger(TriggerType.Route_Upgrade)) {
                foreach(WorkerRoute _route in WorkerRoute.instanceList) {
                    // Only routes with GetTierInt() above 0 are offered. A stored tier of 1, which
                    // accepts 0, is therefore not met by this replay alone.
                    if(_route.GetTierInt() > 0) {
                        Scenario_Event.TriggerSingle(this, TriggerType.Route_Upgrade, _route);
                    }
                }
            }

            if(ValidTrigger(TriggerType.Building_Built)) {
                foreach(Building _building in Building.instanceList) {
                    Scenario_Event.TriggerSingle(this, TriggerType.Building_Built, _building);
                }
            }

            if(ValidTrigger(TriggerType.Building_Upgrade)) {
                foreach(Building _building in Building.instanceList) {
                    // Only buildings whose tier is above 0 are offered to upgrade conditions.
                    if(_building.tier > 0) {
                        Scenario_Event.TriggerSingle(this, TriggerType.Building_Upgrade, _building);
                    }
                }
            }

            if(ValidTrigger(TriggerType.Crafted_FirstTime)) {
                foreach (GoodsType _type in GameHandler.goodsCraftedFirstTime) {
                    Scenario_Event.TriggerSingle(this, TriggerType.Crafted_FirstTime, _type);
                }
            }

            if(ValidTrigger(TriggerType.Crafted_Main)) {
                // Check them up against all possible GoodsTypes
                if(Building_Main.token1 > 0) {
                    // A positive token count, or any existing airship storage or ship trading
                    // instance, is taken to mean the matching main good was crafted, and that
                    // goods type is offered as the payload.
                    Scenario_Event.TriggerSingle(this, TriggerType.Crafted_Main, GoodsType.main_UpgradeToken1);
                }
                if(Building_Main.token2 > 0) {
                    Scenario_Event.TriggerSingle(this, TriggerType.Crafted_Main, GoodsType.main_UpgradeToken2);
                }
                if(Building_Main.token3 > 0) {
                    Scenario_Event.TriggerSingle(this, TriggerType.Crafted_Main, GoodsType.main_UpgradeToken3);
                }
                if(Building_Main.token4 > 0) {
                    Scenario_Event.TriggerSingle(this, TriggerType.Crafted_Main, GoodsType.main_UpgradeToken4);
                }
                if(Building_Main.token5 > 0) {
                    Scenario_Event.TriggerSingle(this, TriggerType.Crafted_Main, GoodsType.main_UpgradeToken5);
                }
                if(AirshipStorage.instanceList.Count > 0) {
                    Scenario_Event.TriggerSingle(this, TriggerType.Crafted_Main, GoodsType.main_AirshipStorage);
                }
                if(ShipTrading.instanceList.Count > 0) {
                    Scenario_Event.TriggerSingle(this, TriggerType.Crafted_Main, GoodsType.main_ShipTrading);
                }
            }

            if(ValidTrigger(TriggerType.Colonize_Island)) {
                // The payload stays null, which the Colonize_Island predicate ignores. It then
                // passes for "0" or for an island MapManager reports as colonized.
                if(MapManager.GetColonyCount() > 1) {
                    // Already Colonized Island
                    Scenario_Event.TriggerSingle(this, TriggerType.Colonize_Island);
                }
            }
        }
    }
    /// <summary>
    /// Serializable form of a condition: its kind plus its fields. single links to the live Single
    /// that AddEvent creates from it. Save does not write single, so after Load it stays null until
    /// the event is added again.
    /// </summary>
    [Serializable] public class SingleSave {
        public Type type;
        public Field[] fields;

        public Single single;

        public SingleSave(Type type, Field[] fields) {
            this.type = type;
            this.fields = fields;
        }

        public bool IsNone() {
            return type == Type.None;
        }

        /// <summary>
        /// Nests the field list inside the outer pair using separate separators. MyUtils.Save_Array
        /// builds the list from each Field.Save text with #EVENTFIELDLIST#, and the kind name and
        /// that list are then joined with #EVENTSINGLESAVE#.
        /// </summary>
        public string Save() {
            string[] s = new string[] {
                ""+type,
                ""+MyUtils.Save_Array(fields, (Field field) => { return field.Save(); }, "#EVENTFIELDLIST#")
            };
            return String.Join("#EVENTSINGLESAVE#", s);
        }
        public static SingleSave Load(string save) {
            // Empty text yields null, which AddSetupEvent and AddEvent treat as no condition.
            if(save == string.Empty) return null;

            string[] s = MyUtils.SplitString(save, "#EVENTSINGLESAVE#");
            
            Type _type = MyUtils.GetEnumFromString<Type>(s[0]);
            Field[] _fields = MyUtils.Load_Array(s[1], Field.Load, "#EVENTFIELDLIST#");
            return new SingleSave(_type, _fields);
        }

        /// <summary>
        /// Readable summary for the editor. Option codes map to the same meanings the predicates in
        /// Single use, and an unrecognized code falls through default to the first label.
        /// Colonize_Island shows the island index from the id string plus one, and code 0 reads as
        /// any island.
        /// </summary>
        public override string ToString() {
            switch(type) {
                default:
                case Type.None:
                    return "Triggered by default";
                case Type.Research_Completed:
                    return "Triggered when Research " + Research.GetResearchNameReadable(fields[0].value) + " is completed";
                case Type.Mission_Completed:
                    return "Triggered when Mission " + Scenario_Info.sMissions.GetMissionWithId(fields[0].value) + " is completed";
                case Type.Worker_Amount:
                    // The four values are listed in field order: workers, engineers, experts,
                    // researchers.
                    return "Triggered when worker amount above " + fields[0].value + "," + fields[1].value + "," + fields[2].value + "," + fields[3].value;
                case Type.Day:
                    return "Triggered after Day " + fields[0].value;
                case Type.Contract_Grab:
                    return "Triggered when grabbing Contract " + Scenario_Info.sContracts.GetContractWithId(fields[0].value);
                case Type.Craft_Main:
                    return "Triggered when crafting " + GoodsType.Get(fields[0].value).NameReadable + " in Main";
                case Type.Route_Upgraded:
                    return "Triggered when upgrading a Worker Route to Tier " + fields[0].value;
                case Type.Craft_Goods:
                    return "Triggered when crafting " + GoodsType.Get(fields[0].value).NameReadable;
                case Type.Craft_Goods_First:
                    return "Triggered when crafting " + GoodsType.Get(fields[0].value).NameReadable + " for the first time";
                case Type.Build_Recipe:
                    return "Triggered when placing building with recipe " + Crafting.GetRecipe(fields[0].value).NameReadable;
                case Type.Never:
                    return "Never triggered";
                case Type.Scenario_Start:
                    return "Triggered on New Scenario start";
                case Type.Worker_Available:
                    string _type = string.Empty;
                    switch(fields[0].value) {
                        default:
                        case "0":
                            _type = "Workers";
                            break;
                        case "1":
                            _type = "Researchers";
                            break;
                        case "2":
                            _type = "Engineers";
                            break;
                        case "3":
                            _type = "Experts";
                            break;
                    }
                    return "Triggered when " + _type + " are available";
                case Type.Deliver_Goods:
                    string _type2 = string.Empty;
                    switch(fields[1].value) {
                        default:
                        case "0":
                            _type2 = "Delivery Storage";
                            break;
                        case "1":
                            _type2 = "Construction";
                            break;
                        case "2":
                            _type2 = "Storage";
                            break;
                        case "3":
                            _type2 = "Marketplace";
                            break;
                        case "4":
                            _type2 = "Port";
                            break;
                        case "5":
                            _type2 = "Lab";
                            break;
                        case "6":
                            _type2 = "Waste Disposal";
                            break;
                    }
                    return "Triggered when delivering " + GoodsType.Get(fields[0].value) + " to " + _type2;
                case Type.Build_Building:
                    string _type3 = string.Empty;
                    switch(fields[0].value) {
                        default:
                        case "0":
                            _type3 = "Storage";
                            break;
                        case "1":
                            _type3 = "Marketplace";
                            break;
                        case "2":
                            _type3 = "Lab";
                            break;
                        case "3":
                            _type3 = "Harvester";
                            break;
                        case "4":
                            _type3 = "Crafter";
                            break;
                        case "5":
                            _type3 = "Waste Disposal";
                            break;
                        case "6":
                            _type3 = "Any House";
                            break;
                        case "7":
                            _type3 = "Worker House";
                            break;
                        case "8":
                            _type3 = "Researcher House";
                            break;
                        case "9":
                            _type3 = "Engineer House";
                            break;
                        case "10":
                            _type3 = "Expert House";
                            break;
                    }
                    return "Triggered when building a " + _type3;
                case Type.Building_Upgraded:
                    string _type4 = string.Empty;
                    switch(fields[0].value) {
                        default:
                        case "0":
                            _type4 = "Delivery";
                            break;
                        case "1":
                            _type4 = "Storage";
                            break;
                        case "2":
                            _type4 = "Marketplace";
                            break;
                        case "3":
                            _type4 = "Port";
                            break;
                        case "4":
                            _type4 = "Lab";
                            break;
                        case "5":
                            _type4 = "Waste Disposal";
                            break;
                        case "6":
                            _type4 = "Harvester";
                            break;
                        case "7":
                            _type4 = "Crafter";
                            break;
                        case "8":
                            _type4 = "Any House";
                            break;
                        case "9":
                            _type4 = "Worker House";
                            break;
                        case "10":
                            _type4 = "Researcher House";
                            break;
                        case "11":
                            _type4 = "Engineer House";
                            break;
                        case "12":
                            _type4 = "Expert House";
                            break;
                    }
                    return "Triggered when upgrading " + _type4 + " to Tier " + fields[1].value;
                case Type.Colonize_Island:
                    string _type5 = string.Empty;
                    switch(fields[0].value) {
                        default:
                            return "Triggered when colonizing Island " + (MapManager.GetIslandIdFromIdString(fields[0].value) + 1);
                        case "0":
                            return "Triggered when colonizing Any Island";
                    }
            }
        }
    }

    /// <summary>
    /// Signal kinds passed to Trigger and TriggerSingle. A Single reacts only to those in its
    /// triggerList.
    /// </summary>
    public enum TriggerType {
        None,
        Building_Built,
        Worker_Spawned,
        Research_Completed,
        New_Day,
        Worker_Available,
        Route_Setup,
        Goods_Added,
        Goods_Crafted,
        Contract_Grabbed,
        Mission_Completed,
        Colonize_Island,
        Token_Added,
        Building_Upgrade,
        Route_Upgrade,
        Crafted_Main,
        Crafted_FirstTime,
        ShipTradingRoute_Added,
        Never,
        Scenario_Start
    }

    /// <summary>
    /// Condition kinds offered in the editor. GetAllEventTypes lists them in this order, and
    /// SingleSave writes the member name, so renaming a member changes saved text.
    /// </summary>
    public enum Type {
        None,
        Research_Completed,
        Worker_Amount,
        Day,
        Worker_Available,
        Contract_Grab,
        Deliver_Goods,
        Mission_Completed,
        Build_Building,
        Build_Recipe,
        Craft_Main,
        Craft_Goods,
        Craft_Goods_First,
        Building_Upgraded,
        Route_Upgraded,
        Colonize_Island,
        Never,
        Scenario_Start
    }

    /// <summary>
    /// Pending conditions shared by all callers. AddEvent appends, and Trigger removes completed
    /// entries at the end of each pass. The list is null until Init runs.
    /// </summary>
    public static List<Single> events;
    
    /// <summary>
    /// Multicast queue of deferred AddEvent calls. AddSetupEvent builds it, and SetupScenarioEvents
    /// runs it once and clears it.
    /// </summary>
    public static MyUtils.DelVoid SetupScenarioEventsFunc = null;

    public static List<Type> GetAllEventTypes() {
        List<Type> _list = new List<Type>();
        // Enum.GetValues returns the members in ascending value, which here is declaration order.
        foreach (Type _type in Enum.GetValues(typeof(Type))) _list.Add(_type);
        return _list;
    }

    /// <summary>
    /// Short editor label for a kind. Unlisted values fall through default to "None".
    /// </summary>
    public static string GetName(Type type) {
        switch(type) {
            default:
            case Type.None:
                return "None";
            case Type.Research_Completed:
                return "Research Completed";
            case Type.Mission_Completed:
                return "Mission Completed";
            case Type.Worker_Amount:
                return "Worker Amount";
            case Type.Worker_Available:
                return "Worker Available";
            case Type.Day:
                return "Day";
            case Type.Contract_Grab:
                return "Grab Contract";
            case Type.Deliver_Goods:
                return "Deliver Goods";
            case Type.Build_Building:
                return "Build Building Type";
            case Type.Build_Recipe:
                return "Build Recipe Building";
            case Type.Craft_Main:
                return "Craft Main";
            case Type.Building_Upgraded:
                return "Building Upgraded";
            case Type.Route_Upgraded:
                return "Route Upgraded";
            case Type.Craft_Goods:
                return "Craft Goods";
            case Type.Craft_Goods_First:
                return "Craft Goods for First Time";
            case Type.Colonize_Island:
                return "Colonize Island";
            case Type.Never:
                return "Never";
            case Type.Scenario_Start:
                return "Scenario Start";
        }
    }
    public static string GetDescription(Type type) {
        switch(type) {
            default:
            case Type.None:
                return "Triggered by default";
            case Type.Research_Completed:
                return "Triggered when Research is completed";
            case Type.Mission_Completed:
                return "Triggered when Mission is completed";
            case Type.Worker_Amount:
                return "Triggered on Worker amount above values";
            case Type.Worker_Available:
                return "Trigger when Worker Type becomes available";
            case Type.Day:
                return "Triggered on Day after value";
            case Type.Contract_Grab:
                return "Triggered when grabbing a Contract";
            case Type.Deliver_Goods:
                return "Triggered when delivering Goods to a Building";
            case Type.Build_Building:
                return "Triggered when building something of a type";
            case Type.Build_Recipe:
                return "Triggered when placing a recipe building";
            case Type.Craft_Main:
                return "Triggered when crafting in Main";
            case Type.Building_Upgraded:
                return "Triggered when upgrading a Building";
            case Type.Route_Upgraded:
                return "Triggered when upgrading a Worker Route";
            case Type.Craft_Goods:
                return "Triggered when Goods is crafted";
            case Type.Craft_Goods_First:
                return "Triggered when Goods is crafted for the first time only";
            case Type.Colonize_Island:
                return "Triggered when a certain island is Colonized";
            case Type.Never:
                return "Never triggered";
            case Type.Scenario_Start:
                return "Triggered on New Scenario Start";
        }
    }

    /// <summary>
    /// Builds fresh default templates for a kind, in the positional order the Single constructor
    /// reads, so edits to one result do not leak into another. Worker_Amount zeros and Day 0 are
    /// met at once. Building_Upgraded and Route_Upgraded default to tier 2.
    /// </summary>
    public static Field[] GetFields(Type type) {
        switch(type) {
            default:
            case Type.None:
                return new Field[0];

            case Type.Research_Completed:
                return new Field[] {
                    new Field(Field.Type.ResearchType, "Research Type", "")
                };

            case Type.Worker_Amount:
                return new Field[] {
                    new Field(Field.Type.Integer, "Workers", "0"),
                    new Field(Field.Type.Integer, "Engineers", "0"),
                    new Field(Field.Type.Integer, "Experts", "0"),
                    new Field(Field.Type.Integer, "Researchers", "0")
                };

            case Type.Worker_Available:
                return new Field[] {
                    new Field(Field.Type.Option_WorkerType, "Worker Available", "1")
                };

            case Type.Day:
                return new Field[] {
                    new Field(Field.Type.Integer, "Day number", "0")
                };

            case Type.Contract_Grab:
                return new Field[] {
                    new Field(Field.Type.ContractId, "Contract", "0")
                };

            case Type.Mission_Completed:
                return new Field[] {
                    new Field(Field.Type.MissionId, "Mission", "")
                };

            case Type.Deliver_Goods:
                return new Field[] {
                    new Field(Field.Type.GoodsType, "Goods Type", ""),
                    new Field(Field.Type.Option, "Building Type", "0")
                };

            case Type.Build_Building:
                return new Field[] {
                    new Field(Field.Type.Option, "Building Type", "0")
                };

            case Type.Craft_Main:
                return new Field[] {
                    new Field(Field.Type.GoodsType, "Goods Type", "")
                };

            case Type.Building_Upgraded:
                return new Field[] {
                    new Field(Field.Type.Option, "Building Type", "0"),
                    new Field(Field.Type.Option, "Tier", "2")
                };

            case Type.Route_Upgraded:
                return new Field[] {
                    new Field(Field.Type.Option, "Tier", "2")
                };

            case Type.Craft_Goods:
                return new Field[] {
                    new Field(Field.Type.GoodsType, "Goods Type", "")
                };

            case Type.Craft_Goods_First:
                return new Field[] {
                    new Field(Field.Type.GoodsType, "Goods Type", "")
                };

            case Type.Build_Recipe:
                return new Field[] {
                    new Field(Field.Type.Recipe, "Recipe Building", "")
                };
                
            case Type.Colonize_Island:
                return new Field[] {
                    new Field(Field.Type.Option, "Island", "0")
                };

            case Type.Never:
                return new Field[] {};

            case Type.Scenario_Start:
                return new Field[] {};
        }
    }

    /// <summary>
    /// Must run before AddEvent, which appends to events. It also discards any setup queued by
    /// AddSetupEvent that has not yet run.
    /// </summary>
    public static void Init() {
        events = new List<Single>();
        SetupScenarioEventsFunc = null;
    }

    public static bool IsEventComplete(Single single) {
        // A null Single counts as complete, which lets callers test events that were never
        // created.
        if(single == null) return true;

        return single.completed;
    }

    public static void SetupScenarioEvents() {
        // Runs each queued AddEvent once and then clears the queue, so calling it again adds no
        // duplicates.
        if(SetupScenarioEventsFunc != null) SetupScenarioEventsFunc();
        SetupScenarioEventsFunc = null;
    }

    /// <summary>
    /// Replays the current game state as silent signals to all pending conditions, and each Trigger
    /// call also prunes completed entries. Worker_Available is dispatched last, so the completion
    /// flags its predicate reads already reflect every earlier dispatch in this pass.
    /// </summary>
    public static void TriggerAlreadyDoneEvents() {
        // Trigger None Event
        Trigger(TriggerType.None, null, true);
        // The payload is null, which the Worker_Amount predicate ignores. It compares current
        // counts instead.
        Trigger(TriggerType.Worker_Spawned, null, true);

        // Trigger Day Event
        Trigger(TriggerType.New_Day, null, true);

        // Trigger Research Events
        foreach (Research.Single _research in Research.researchList) {
            if(_research.completed) {
                Trigger(TriggerType.Research_Completed, _research, true);
            }
        }

        // Trigger Mission Events
        foreach (MissionHandler.SpecialMissionContractInfo _mission in MissionHandler.instanceList) {
            if(_mission.completed) {
                Trigger(TriggerType.Mission_Completed, _mission, true);
            }
        }

        // Trigger Contract Grabbed
        foreach(Contract _contract in Contract.instanceList) {
            Trigger(TriggerType.Contract_Grabbed, _contract, true);
        }

        // Trigger Route Upgrade
        foreach(WorkerRoute _route in WorkerRoute.instanceList) {
            if(_route.GetTierInt() > 0) {
                Trigger(TriggerType.Route_Upgrade, _route, true);
            }
        }

        // Trigger Building Built
        foreach(Building _building in Building.instanceList) {
            Trigger(TriggerType.Building_Built, _building, true);
        }

        // Trigger Building Upgrade
        foreach(Building _building in Building.instanceList) {
            if(_building.tier > 0) {
                Trigger(TriggerType.Building_Upgrade, _building, true);
            }
        }

        // Trigger Goods Crafted First Time
        foreach (GoodsType _type in GameHandler.goodsCraftedFirstTime) {
            Trigger(TriggerType.Crafted_FirstTime, _type, true);
        }

        // Trigger Main Crafted
        // Check them up against all possible GoodsTypes
        if(Building_Main.token1 > 0) {
            Trigger(TriggerType.Crafted_Main, GoodsType.main_UpgradeToken1, true);
        }
        if(Building_Main.token2 > 0) {
            Trigger(TriggerType.Crafted_Main, GoodsType.main_UpgradeToken2, true);
        }
        if(Building_Main.token3 > 0) {
            Trigger(TriggerType.Crafted_Main, GoodsType.main_UpgradeToken3, true);
        }
        if(Building_Main.token4 > 0) {
            Trigger(TriggerType.Crafted_Main, GoodsType.main_UpgradeToken4, true);
        }
        if(Building_Main.token5 > 0) {
            Trigger(TriggerType.Crafted_Main, GoodsType.main_UpgradeToken5, true);
        }
        if(AirshipStorage.instanceList.Count > 0) {
            Trigger(TriggerType.Crafted_Main, GoodsType.main_AirshipStorage, true);
        }
        if(ShipTrading.instanceList.Count > 0) {
            Trigger(TriggerType.Crafted_Main, GoodsType.main_ShipTrading, true);
        }

        //--- Trigger Island Colonized
        if(MapManager.GetColonyCount() > 1) {
            // Already Colonized Island
            Trigger(TriggerType.Colonize_Island, null, true);
        }

        // Trigger Worker_Available Events
        Trigger(TriggerType.Worker_Available, null, true);
    }

    /// <summary>
    /// True when at least one pending condition lists the signal type. Predicates are not run.
    /// </summary>
    public static bool ValidTrigger(TriggerType typeTriggered, object obj = null) {
        for (int i = 0; i < events.Count; i++) {
            Single single = events[i];
            if(single.ValidTrigger(typeTriggered)) {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Works over a copy of events, so callbacks that add conditions do not disturb the loop, and
    /// conditions added during a pass are first tested on the next one. Entries already completed
    /// elsewhere, for example by TriggerSingle or TriggerSilent, are collected too, and every
    /// collected entry is removed after the loop. completed is set before the callback, so a nested
    /// Trigger from inside it skips that entry.
    /// </summary>
    public static void Trigger(TriggerType typeTriggered, object obj = null, bool silent = false) {
        List<Single> _triggered = new List<Single>();
        List<Single> _list = new List<Single>(events);
        for (int i = 0; i < _list.Count; i++) {
            // Prevent Triggering twice
            Single single = _list[i];
            if(single.completed) {
                _triggered.Add(single);
                continue;
            }

            if(single.TryTrigger(typeTriggered, obj)) {
                single.completed = true;
                _triggered.Add(single);

                single.callback(silent);
            }
        }

        for (int i = 0; i < _triggered.Count; i++) {
            events.Remove(_triggered[i]);
        }
    }

    public static void TriggerSingle(Single single, TriggerType typeTriggered, object obj = null, bool silent = false) {
        // Prevent Triggering twice
        if(single.completed) {
            return;
        }

        // Same test and callback as Trigger, but for one condition only. It does not remove the
        // condition from events; the next Trigger pass does that.
        if(single.TryTrigger(typeTriggered, obj)) {
            single.completed = true;

            single.callback(silent);
        }
    }

    public static void AddSetupEvent(SingleSave singleSave, MyUtils.DelVoid_Bool callback) {
        // Returns without queuing and without calling the callback.
        if(GameHandler.isInEditorMode) return; // In EditorMode it should all be completed immidiately
        
        // A null save queues a None condition, which AddEvent answers with callback(false) once
        // setup runs.
        if(singleSave == null) {
            SetupScenarioEventsFunc += () => {
                AddEvent(new SingleSave(Type.None, null), callback);
            };
            return;
        }
        // Nothing is created until SetupScenarioEvents runs the queue.
        SetupScenarioEventsFunc += () => {
            AddEvent(singleSave, callback);
        };
    }
    public static Single AddEvent(SingleSave singleSave, MyUtils.DelVoid_Bool callback) {
        // Null or None creates no Single. The callback receives false and null is returned, which
        // IsEventComplete counts as complete.
        if(singleSave == null || singleSave.type == Type.None) {
            Debug.Log("Empty Event!");
            callback(false);
            return null;
        }
        // Stores the live Single on the save so its completion can be checked later.
        singleSave.single = AddEvent(singleSave.type, singleSave.fields, callback);
        return singleSave.single;
    }

    public static Single AddEvent(Type type, Field[] fields, MyUtils.DelVoid_Bool callback) {
        Single single = new Single(type, fields, callback);
        // The constructor has already parsed the fields and may throw, so the Single is appended
        // only after it succeeds.
        events.Add(single);
        return single;
    }
}
