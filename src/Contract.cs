using UnityEngine;
using System.Collections.Generic;
using System;
using myNameSpace;

#pragma warning disable 0618 //disable warning for new unity UI and Public members are deprecated
/// <summary>
/// One taken contract. Its static state is the day's delivery bookkeeping, shared by all contracts.
/// instanceList holds the contracts the player owns. activeContractList holds per-day clones built
/// from them, and delivery progress is recorded on those clones.
/// </summary>
public class Contract {
    public const int GOODSMOVEDMAX_TIER0 = 15;
    public const int GOODSMOVEDMAX_TIER1 = 25;
    public const int GOODSMOVEDMAX_TIER2 = 35;
    public const int GOODSMOVEDMAX_TIER3 = 50;

    public static List<Contract> instanceList;//list of active contracts
    public static List<Contract> activeContractList;//list of all contract that need to be processed today
    public static int activeContract;//index of the current contract being processed

    private static List<GoodsType> varietyTypes;//List of types of goods that have been delivered
    public static List<GoodsType> varietyTypesLast;//List of types of goods that were delivered the "day", prevents loss of variety info when date changes     
    public static int varietyBonus;//the calculated bonus based on how many different goods types have been delivered

    public static List<Goods> idleTicksPerGoods;
    public static int totalIdleTicks;
    public static int totalPossibleIncome;

    public static int goodsMoved;//how many goods have been delivered "the day"
    public static int goodsMovedMax;//max amount of goods that can be delivered the "day"

    private Goods goods;//the id and quantity in which the contract starts
    private Goods goodsGrabbed;//The goods and quantity that has been delivered towards this contract
    private Goods goodsNeeded;//the goods and quantity that is still needed by this contract (calculated when needed with calc method)
    private int goldPerGood;//the amount of money the player gets per item delivered (multipled by the quantity if applicable).
    public int happinessAdd;
    public MissionHandler.SpecialMissionContractInfo specialMissionContractInfo;//This is not null if it is a mission contract
    public Contractor contractor;

    private static Building_Delivery buildingDelivery;//for quick referencing of the delivery method and info
    private int idleTicks;//the amount of ticks that has not been delivered to (for whatever reason)
    private int previousIdleTicks;//this is looked at in the todays totals calculations and copies idleticks before idletick gets reset
    public ContractInfo contractInfo;//the contractInfo used to create this contract

    //The size of the contracts depends on the tier of the delivery building
    //The object initiating the contract, does not belong to this class
    public Contract() {
    }//Empty contract for Clone()

    public Contract(ContractInfo contractInfo) {
        // The ContractInfo constructor always starts goods at amount 1, so a fresh contract asks
        // for 1 unit until Grab or AddAmount raises it.
        Setup(contractInfo.goods, contractInfo.goldPerGood, contractInfo.happinessAdd, contractInfo.contractorName, contractInfo, contractInfo.specialMissionContractInfo);
    }

    public Contract(string save) {
        // Fields are read by position and must follow the order written in Save().
        string[] strArr = MyUtils.SplitString(save, "#CONTRACT#");
        goods = Goods.Load(strArr[0]);
        goodsGrabbed = Goods.Load(strArr[1]);
        goodsNeeded = Goods.Load(strArr[2]);
        goldPerGood = int.Parse(strArr[3]);
        happinessAdd = int.Parse(strArr[4]);
        contractor = Contractor.GetContractor(MyUtils.GetEnumFromString<Contractor.Name>(strArr[5]));
        idleTicks = int.Parse(strArr[6]);
        previousIdleTicks = int.Parse(strArr[7]);
        contractInfo = ContractInfo.Load(strArr[8]);
        specialMissionContractInfo = contractInfo.specialMissionContractInfo;
    }

    //This is called from NewGame so that when the game is started, these calculations are already in place
    public static void Init_Static() {
        totalIdleTicks = 0;
        idleTicksPerGoods = new List<Goods>();
        goodsMoved = 0;
        goodsMovedMax = GOODSMOVEDMAX_TIER0;
        varietyBonus = 0;
        varietyTypesLast = new List<GoodsType>();
        varietyTypes = new List<GoodsType>();
        activeContract = 0;
        activeContractList = new List<Contract>();
        instanceList = new List<Contract>();
    }

    public static void Init() {//called in Delivery_Game.cs
        Event_Speaker.Add_Listener(Event_Callback, "ContractsStatic");
    }

    public static int GetTotalPossibleIncome() {
        int totalIncome = 0;

        foreach (Contract contract in Contract.instanceList) {
            // Every contract gets the same bonus, based on the distinct types across all held
            // contracts. Example: 2 distinct types give 20%, so 12 gold x 15 units x 1.2 = 216.
            totalIncome += Mathf.RoundToInt(contract.GetGoldPerGoodInflated() * contract.GetGoods().amt * (1 + (Contract.GetVarietyBonus(Contract.GetTotalPossibleVariety().Count) / 100f)));
        }

        return totalIncome;
    }

    public static List<GoodsType> GetTotalPossibleVariety() {
        List<GoodsType> goodsTypeList = new List<GoodsType>();
        for (int i = 0; i < Contract.instanceList.Count; i++) {
            Contract contract = Contract.instanceList[i];
            Goods goods = contract.GetGoods();
            if (goodsTypeList.IndexOf(goods.type) == -1) {
                goodsTypeList.Add(goods.type);
            }
        }

        return goodsTypeList;
    }

    public static int ApplyInflation(int goldCost) {
        // Linear in the day count. Example: cost 10, date 20, rate 0.01 gives 10 x 1.2 = 12.
        return Mathf.RoundToInt(goldCost * (1f + (Clock.date * Scenario_Info.inflationCalulcated)));
    }

    //returns a queried collection of ContractInfo objects, used when the player wants to see all contracts available
    public static List<ContractInfo> GetAvailableContracts() {
        return Scenario.GetAvailableContracts();
    }

    /// <summary>
    /// Up to 5 contracts may be held. At exactly 5, one more is allowed only while a mission
    /// contract is among them.
    /// </summary>
    public static bool CanGrabManualContract() {
        if (Contract.instanceList.Count < 5)
            return true;
        if (Contract.instanceList.Count == 5) {
            foreach (Contract c in Contract.instanceList) {
                if (c.IsMissionContract())
                    return true;
            }
            return false;
        }
        return false;
    }

    static private void MissionContractCompleted(MissionHandler.SpecialMissionContractInfo specialMissionContractInfo) {
        foreach (Contract contract in Contract.instanceList) {
            // Matches by reference to the shared mission info, because completion happens on a
            // daily clone and never on the object stored here.
            if (contract.specialMissionContractInfo == specialMissionContractInfo) {
                Contract.instanceList.Remove(contract);
                // Leaving right after Remove keeps the foreach from continuing over a modified
                // list, which would throw.
                break;
            }
        }
    }

    //returns bool of whether or not the grabbed contract is of same type in the instance list
    public static bool HasAlreadyGrabbedGoodsType(GoodsType goodsType) {
        // Unlike AlreadyGrabbed, this also counts mission contracts.
        foreach (Contract contract in Contract.instanceList) {
            if (contract.goods.type == goodsType) {
                return true;
            }
        }
        return false;
    }

    //Returns bool of whether or not the contractinfo is alraedy grabbed.  special circumstances for ignoring tutorial contracts
    public static bool AlreadyGrabbed(ContractInfo contractInfo) {
        foreach (Contract contract in Contract.instanceList) {
            // Mission contracts don't block taking a manual contract of the same goods type.
            if (contract.IsMissionContract())
                continue;
            if (contract.goods.type == contractInfo.goods.type) {
                return true;
            }
        }
        return false;
    }

    private static void SetupGoodsMovedMax() {
        switch (buildingDelivery.tier) {
            // Any tier outside 0 to 3 falls back to the tier-0 limit.
            default:
            case 0: goodsMovedMax = GOODSMOVEDMAX_TIER0; break;
            case 1: goodsMovedMax = GOODSMOVEDMAX_TIER1; break;
            case 2: goodsMovedMax = GOODSMOVEDMAX_TIER2; break;
            case 3: goodsMovedMax = GOODSMOVEDMAX_TIER3; break;
        }
    }

    private static void DeliveryUpgraded() {
        int diff = goodsMovedMax - GetGoodsMovedInstanceList();
    }

    //This method causes a contract to be created and grabbed by the player.
    public static Contract Grab(ContractInfo contractInfo) {
        Contract contract = new Contract(contractInfo);

        // When the total amount is already at goodsMovedMax, one unit is taken from the held
        // contract with the largest amount (the earlier one on ties). This leaves room for the new
        // contract's own units.
        if (Contract.instanceList.Count > 0 && !CanAddAmount()) {
            Contract largestContract = Contract.instanceList[0];
            for (int i = 1; i < Contract.instanceList.Count; i++) {
                Contract allContract = Contract.instanceList[i];
                if (allContract.GetGoods().amt > largestContract.GetGoods().amt) {
                    largestContract = allContract;
                }
            }
            largestContract.DelAmount();
        }

        // The contract isn't in the list yet, so CanAddAmount sees a total of 0. Starting from 1,
        // goodsMovedMax - 1 additions bring it to the limit, e.g. 15 at tier 0.
        if (Contract.instanceList.Count == 0) {//increase first grabbed contract to max
            for (int i = 0; i < goodsMovedMax - 1; i++) {
                contract.AddAmount();
            }
        }

        // Mission contracts always go to the end of the priority order.
        if (contract.IsMissionContract()) {
            instanceList.Add(contract);
        } else {
            bool added = false;
            // Inserted before the first contract that pays less per good after inflation. On ties
            // it goes after the existing ones, and it goes last if none pay less.
            for (int i = 0; i < instanceList.Count; i++) {//prioritize based on contact gold per good
                Contract allContract = instanceList[i];
                if (contract.GetGoldPerGoodInflated() > allContract.GetGoldPerGoodInflated()) {
                    instanceList.Insert(i, contract);
                    added = true;
                    break;
                }
            }
            if (!added) {
                instanceList.Add(contract);
            }
        }

        Event_Speaker.Broadcast(Event_Trigger.Contract_Added);
        Scenario_Event.Trigger(Scenario_Event.TriggerType.Contract_Grabbed, contract);
        Assistant.Trigger(Assistant.TriggerType.Contract_Grabbed, contract);

        return contract;
    }
    //Returns how many goods have already been moved thru the instance list
    private static int GetGoodsMovedInstanceList() {
        int moved = 0;
        foreach (Contract contract in Contract.instanceList) {
            moved += contract.GetGoods().amt;
        }
        return moved;
    }
    public static bool CanAddAmount() {
        // The limit counts the summed amounts of all held contracts, not the units moved today.
        return GetGoodsMovedInstanceList() + 1 <= Contract.goodsMovedMax;
    }
    //This method is the singleton method for retrieving the active contract for today
    public static Contract GetActiveContract() {
        // activeContract is -1 before the day starts and after the last contract, and null is
        // returned in both cases.
        if (Contract.activeContract >= 0 && Contract.activeContractList.Count > Contract.activeContract) {
            return Contract.activeContractList[Contract.activeContract];
        } else {
            return null;//No more active contracts left
        }
    }
    //This method increments the active contract, removing it old one from the queue and moving onto the next one
    public static void NextContract() {
        // With no active contracts, the index stays where it is, e.g. -1 after New_Day.
        if (Contract.activeContractList.Count == 0) {
            return;//cancel because no contracts exist
        }
        Contract.activeContract++;
        if (Contract.activeContract >= Contract.activeContractList.Count) {
            // Totals are taken as soon as the last contract of the day finishes or fails. The
            // index is then parked at -1 so GetActiveContract returns null.
            CalculateTodaysTotals();
            Contract.activeContract = -1;
            return;
        }
    }

    //Used to calc todays income and to store it for the end of the day display
    private static void CalculateTodaysTotals() {
        totalIdleTicks = 0;
        idleTicksPerGoods.Clear();
        foreach (Contract activeContract in Contract.activeContractList) {
            // These are the daily clones, so the numbers are today's, read from previousIdleTicks.
            totalIdleTicks += activeContract.previousIdleTicks;
            idleTicksPerGoods.Add(new Goods(activeContract.goods.type, activeContract.previousIdleTicks));
        }

        totalPossibleIncome = GetTotalPossibleIncome();
    }
    //used in the ContractInfo constructor and Clone method
    private void Setup(Goods goods, int goldPerGood, int happinessAdd, Contractor.Name contractorName, ContractInfo contractInfo, MissionHandler.SpecialMissionContractInfo specialMissionContractInfo) {
        // Goods are cloned so that changing this contract's amount never touches the
        // ContractInfo's goods.
        this.goods = goods.Clone();
        this.goodsGrabbed = goods.GetGoodsZeroAmt();
        this.goldPerGood = goldPerGood;
        this.happinessAdd = happinessAdd;
        this.contractor = Contractor.GetContractor(contractorName);
        this.contractInfo = contractInfo;
        this.specialMissionContractInfo = specialMissionContractInfo;

        if (IsMissionContract()) {
            // The shared limitedAmount shrinks as deliveries are made. Clones made on later days
            // are therefore clamped to what is still owed.
            if (this.goods.amt > specialMissionContractInfo.limitedAmount) {
                this.goods.amt = specialMissionContractInfo.limitedAmount;
            }
        }

        this.goodsNeeded = this.goods.Clone();
        // Requires a delivery building to exist before any contract is built. The reference is
        // also what lets Building_Upgraded take effect.
        buildingDelivery = Building_Delivery.instanceList[0];
    }

    //Clone Method that is used when new day creates new ContractInfoUI and will create dummy values, this method lines them up properly to contracts
    public Contract Clone() {
        Contract newContract = new Contract();
        // The clone starts with nothing grabbed and zero idle ticks, but keeps this contract's
        // current amount.
        newContract.Setup(goods, contractInfo.goldPerGood, contractInfo.happinessAdd, contractInfo.contractorName, contractInfo, specialMissionContractInfo);
        return newContract;
    }

    public bool IsMissionContract() {
        return specialMissionContractInfo != null;
    }

    public int GetIdleTicks() {
        return idleTicks;
    }
    private void ResetIdleTicks() {
        idleTicks = 0;
    }
    //This is triggered from Event_Tick_Slow.
    public void AddIdleTick() {
        idleTicks++;
        Event_Speaker.Broadcast(Event_Trigger.Contract_IdleTick, this);
        // The limit scales with the transporter count. For example, 2 transporters give 100 ticks,
        // and with none the first tick fails. A failed contract moves the day on to the next
        // contract.
        if (idleTicks >= GOODSMOVEDMAX_TIER3 * UnitDeliveryTransporter.instanceList.Count) {//failed
            previousIdleTicks = idleTicks;
            NextContract();
            Event_Speaker.Broadcast(Event_Trigger.Contract_Failed, this);
        }
    }
    //returns goods object of current goods needed
    public Goods GetGoodsNeeded() {
        return goodsNeeded;
    }
    //Returns the id and quantity of goods needed (does not change between contract instances)
    public Goods GetGoods() {
        return goods;
    }
    public GoodsType GetGoodsType() {
        return goods.type;
    }
    //Returns the goods that have already been grabbed (changes as goods are delivered and as other contract instances get delivearred)
    public Goods GetGoodsGrabbed() {
        return goodsGrabbed;
    }
    //This is the goldPerGood of the base contract, the one used in creation that is shared between all contract instances
    public int GetGoldPerGood() {
        return goldPerGood;
    }

    public void SetGoldPerGood(int newGoldPerGood) {//for test contracts
        goldPerGood = newGoldPerGood;
    }

    //This is what is used usually when calculating infation
    public int GetGoldPerGoodInflated() {
        return ApplyInflation(GetGoldPerGood());
    }


    private bool TryAddGoods(GoodsType goodsType, int amt) {
        if (goodsGrabbed.type == goodsType) {
            // Accepted only while not yet full. The whole amount is added, so grabbed can exceed
            // the target, and TryComplete allows for that with >=.
            if (goodsGrabbed.amt < goods.amt) {
                goodsGrabbed.amt = goodsGrabbed.amt + amt;
                goodsNeeded.amt = goodsNeeded.amt - amt;
                if (IsMissionContract()) {
                    // This field lives on the mission info shared by all clones, so deliveries
                    // count against the mission as a whole.
                    specialMissionContractInfo.limitedAmount -= amt;
                }
                previousIdleTicks = idleTicks;
                return true;
            }
        }
        return false;
    }

    //The following methods are how the contract is informed other methods are incrementing the overall amounts even though the goodsneeded and goodsgrabbed are not
    //these methods then call the private TryAddGoods after recording this information (varieyde types won't be effected by goods already grabbed)
    public void IncomingGoods(Goods goods) {
        // Counts one per call, whatever the amount or whether the goods were accepted. AddedGoods
        // does not count toward goodsMoved.
        goodsMoved++;
        if (TryAddGoods(goods.type, goods.amt)) {
            if (varietyTypes.IndexOf(goods.type) == -1) {
                varietyTypes.Add(goods.type);
            }
        }
        if (TryComplete()) {
            return;
        }
    }

    public void AddGoodsMoney(Goods goods) {
        GiveGoldPerGood(goods.type, goods.amt);
        Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.GoodsSold, 1);
        Assistant.Trigger(Assistant.TriggerType.Contract_GoodsDelivered, this);
    }

    public void AddContractorHappiness() {
        contractor.TickHappiness(happinessAdd);
    }

    public static void AddedGoods(GoodsType goodsType, int amt) {
        // Works on today's active clone, not on a held contract.
        Contract contract = Contract.GetActiveContract();
        if (contract == null)
            return;
        if (contract.TryAddGoods(goodsType, amt)) {
            if (varietyTypes.IndexOf(goodsType) == -1) {
                varietyTypes.Add(goodsType);
            }
        }
        if (contract.TryComplete()) {
            return;
        }
    }
    //returns bool if the day can accept more goods being delivered to be considered complete
    public static bool CanMoveGoods() {
        return goodsMoved < goodsMovedMax;
    }

    public static int GetVarietyBonus(int varietyTypesCount) {
        // 10 percent per distinct type, capped at 50. Example: 3 types give 30, and 6 types give
        // 50.
        return Mathf.Min(varietyTypesCount * 10, GOODSMOVEDMAX_TIER3);
    }

    private static void SetupActiveContracts() {
        Contract.activeContractList.Clear();
        foreach (Contract contract in Contract.instanceList) {
            // Clones are taken in priority order, so the order of instanceList decides the order
            // of the day.
            Contract.activeContractList.Add(contract.Clone());
        }
    }

    private static void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.New_Day_Before:
                // Runs before New_Day rebuilds the active list, so yesterday's clones are still
                // the ones measured.
                Contract.CalculateTodaysTotals();
                break;
            case Event_Trigger.New_Day:
                // Yesterday's variety sets the bonus paid on today's deliveries.
                Contract.varietyTypesLast = new List<GoodsType>(varietyTypes);
                Contract.varietyTypes.Clear();
                Contract.varietyBonus = GetVarietyBonus(Contract.varietyTypesLast.Count);
                // Set to -1 so that the NextContract call below lands on index 0.
                Contract.activeContract = -1;
                Contract.goodsMoved = 0;
                SetupActiveContracts();
                Contract.NextContract();

                if (CanAddAmount()) {
                    SideMessages.RemoveRelatedMessages(SideMessages.Thumb.ActiveContractSlots);
                    // totalPossibleIncome here is the value stored in New_Day_Before. The message
                    // is shown only when slots are free and income would not cover maintenance.
                    if (totalPossibleIncome - GameState.MaintenanceCosts < 0) {
                        SideMessages.Add_Message(SideMessages.Thumb.ActiveContractSlots, "Active Contracts have available slots");
                    }
                }
                break;
            case Event_Trigger.Building_Upgraded:
                // Upgrades are ignored until a contract has been set up or a save loaded, since
                // buildingDelivery is not assigned before that.
                if (buildingDelivery == null)
                    return;
                SetupGoodsMovedMax();
                DeliveryUpgraded();
                return;
        }

    }
    //This sets priority in the prioritize tab of the ui
    public static void MovePriorityTop(Contract contract) {
        Contract.instanceList.Remove(contract);
        // The new order is used from the next day's clones onward.
        Contract.instanceList.Insert(0, contract);
        Event_Speaker.Broadcast(Event_Trigger.Contract_PriorityChanged);
    }
    public static void MovePriorityUp(Contract contract) {
        for (int i = 0; i < Contract.instanceList.Count; i++) {
            if (contract == Contract.instanceList[i]) {
                // Nothing changes and nothing is broadcast if the contract is first or not found.
                if (i > 0) {//prevent out of bounds
                    Contract tmp = Contract.instanceList[i - 1];
                    Contract.instanceList[i - 1] = contract;
                    Contract.instanceList[i] = tmp;
                    Event_Speaker.Broadcast(Event_Trigger.Contract_PriorityChanged);
                    break;
                }
            }
        }
    }
    public static void MovePriorityDown(Contract contract) {
        for (int i = 0; i < Contract.instanceList.Count; i++) {
            if (contract == Contract.instanceList[i]) {
                // Nothing changes and nothing is broadcast if the contract is last or not found.
                if (i < Contract.instanceList.Count - 1) {//prevent out of bounds
                    Contract tmp = Contract.instanceList[i + 1];
                    Contract.instanceList[i + 1] = contract;
                    Contract.instanceList[i] = tmp;
                    Event_Speaker.Broadcast(Event_Trigger.Contract_PriorityChanged);
                    break;
                }
            }
        }
    }
    public static void MovePriorityLast(Contract contract) {
        Contract.instanceList.Remove(contract);
        Contract.instanceList.Add(contract);
        Event_Speaker.Broadcast(Event_Trigger.Contract_PriorityChanged);
    }
    //Sees if the goodsgrabbed is still on or over the needed amount and will complete the contract if so
    private bool TryComplete() {
        if (goodsGrabbed.amt < goods.amt)
            return false;
        ContractComplete();
        return true;
    }
    //Empties the goodsneeded and goodsgrabbed, resets to base values
    private void ContractReset() {
        this.goodsGrabbed = goods.GetGoodsZeroAmt();
        this.goodsNeeded = goods.Clone();
    }
    //This method is what happens when the contract fully completes all the needed goods
    private void ContractComplete() {
        // Progress is reset before moving on, so the same clone could be filled again.
        ContractReset();
        Contract.NextContract();
        Event_Speaker.Broadcast(Event_Trigger.Contract_Completed, this);
        // Only when the mission's shared remaining amount is used up is the held contract removed
        // and the mission reported.
        if (IsMissionContract() && specialMissionContractInfo.limitedAmount <= 0) {
            //remove this contract from the instance list, not .Remove, because all the values of the contracts are equal except the objects
            MissionContractCompleted(specialMissionContractInfo);
            MissionHandler.MissionComplete(specialMissionContractInfo);
        }
    }
    //Gives the player money based on the gold per good and quantity
    private void GiveGoldPerGood(GoodsType goodsType, int amt) {
        if (goods.type == goodsType) {
            // Example: inflated 12 gold, 2 units, bonus 30 gives 12 x 2 x 1.3 = 31.2, which rounds
            // to 31.
            int goldTotal = Mathf.RoundToInt(ApplyInflation(goldPerGood) * amt * (1 + (Contract.varietyBonus / 100f)));
            Money.AddRevenue(goldTotal);
            Overlay_Delivery.AddGoodsPopup(goodsType, goldTotal);
        }
    }
    //This is called from DeleteContractUI.cs
    public void CancelContract() {
        // Removes the held contract only. Today's clone stays in activeContractList.
        Contract.instanceList.Remove(this);
        Event_Speaker.Broadcast(Event_Trigger.Contract_Canceled, this);
    }
    //This is called when the player wants to add an amount to the contract.  Though, in practice, it seems to keep the contract amount at the max
    public void AddAmount() {
        // The limit applies to the total across all held contracts, so one contract can grow only
        // while others leave room.
        if (CanAddAmount()) {
            goods.amt = goods.amt + 1;
            goodsNeeded = goods.Clone();
            Event_Speaker.Broadcast(Event_Trigger.Contract_Modified, this);
        }
    }
    //Same as above, item amt can't go lower than 1
    public void DelAmount() {
        // The amount never drops below 1.
        goods.amt = goods.amt - 1;
        if (goods.amt < 1) {
            goods.amt = 1;
        }
        goodsNeeded = goods.Clone();
        Event_Speaker.Broadcast(Event_Trigger.Contract_Modified, this);
    }
    //For debug purposes mostly
    public void DelAmountTotal() {
        // Leaves the amount at 1, because DelAmount has that floor.
        int amt = goods.amt;
        for (int i = 0; i < amt; i++) {
            DelAmount();
        }
    }
    //The following section handles saving activeContract stufff
    public static string SaveAll() {
        string save = string.Empty;
        // Six fields joined by #CONTRACTSTATIC#, in the order LoadAll reads them. goodsMovedMax,
        // totalPossibleIncome and idleTicksPerGoods are not saved.
        string[] strArr = new string[] {
            Contract.activeContract + string.Empty,
            MyUtils.Save_List(Contract.varietyTypes, goodsType => goodsType.Save(), "#GOODSTYPEARR#"),
            MyUtils.Save_List(Contract.varietyTypesLast, goodsType => goodsType.Save(), "#GOODSTYPEARR#"),
            Contract.varietyBonus + string.Empty,
            Contract.totalIdleTicks + string.Empty,
            Contract.goodsMoved + string.Empty
        };

        save += string.Join("#CONTRACTSTATIC#", strArr) + "#CONTRACTSTATICALL#";
        // Each section ends with #CONTRACTSTATICALL#, giving static fields, held contracts and
        // active clones in that order.
        save += MyUtils.Save_List(Contract.instanceList, single => single.Save(), "#CONTRACTALL#") + "#CONTRACTSTATICALL#";
        save += MyUtils.Save_List(Contract.activeContractList, single => single.Save(), "#CONTRACTALL#") + "#CONTRACTSTATICALL#";

        return save;
    }
    //for loading the activeContract stuff
    public static void LoadAll(string save) {
        // goodsMovedMax is rebuilt from the delivery building's tier, so a delivery building must
        // exist before loading.
        buildingDelivery = Building_Delivery.instanceList[0];
        SetupGoodsMovedMax();
        string[] allStrArr = MyUtils.SplitString(save, "#CONTRACTSTATICALL#");

        string[] staticStrArr = MyUtils.SplitString(allStrArr[0], "#CONTRACTSTATIC#");
        Contract.activeContract = int.Parse(staticStrArr[0]);
        Contract.varietyTypes = MyUtils.Load_List<GoodsType>(staticStrArr[1], str => GoodsType.Load(str), "#GOODSTYPEARR#");
        Contract.varietyTypesLast = MyUtils.Load_List<GoodsType>(staticStrArr[2], str => GoodsType.Load(str), "#GOODSTYPEARR#");
        Contract.varietyBonus = int.Parse(staticStrArr[3]);
        Contract.totalIdleTicks = int.Parse(staticStrArr[4]);
        Contract.goodsMoved = int.Parse(staticStrArr[5]);

        Contract.instanceList = MyUtils.Load_List<Contract>(allStrArr[1], str => Contract.Load(str), "#CONTRACTALL#");

        // Loaded separately, so active contracts are distinct objects from the held ones, as Clone
        // makes them.
        Contract.activeContractList = MyUtils.Load_List<Contract>(allStrArr[2], str => Contract.Load(str), "#CONTRACTALL#");
    }

    public string Save() {
        string[] strArr = new string[] {
            goods.Save(),
            goodsGrabbed.Save(),
            goodsNeeded.Save(),
            goldPerGood + string.Empty,
            happinessAdd + string.Empty,
            contractor.name + string.Empty,
            idleTicks + string.Empty,
            previousIdleTicks + string.Empty,
            contractInfo.Save()
        };
        return string.Join("#CONTRACT#", strArr);
    }

    public static Contract Load(string save) {
        // An empty entry loads as null.
        if (save == string.Empty) {
            return null;
        }
        return new Contract(save);
    }



    public struct ContractTier {
        public List<ContractInfo> contractInfoList;
        public ContractTier(List<ContractInfo> contractInfoList) {
            this.contractInfoList = contractInfoList;
        }
    }

    public class ContractInfo {
        public string id;
        public Goods goods;
        public int goldPerGood;
        public int happinessAdd;
        public Contractor.Name contractorName;
        public MissionHandler.SpecialMissionContractInfo specialMissionContractInfo;
        public ContractInfo(string id, GoodsType goodsType, int goodsGold, MissionHandler.SpecialMissionContractInfo specialMissionContractInfo = null) {
            this.id = id;
            this.contractorName = Contractor.Name.Blue;
            this.goods = new Goods(goodsType, 1);
            this.goldPerGood = goodsGold;
            this.happinessAdd = 10;
            this.specialMissionContractInfo = specialMissionContractInfo;
        }

        public int GetGoldPerGood() {
            return goldPerGood;
        }

        //This is for inflation and taking into account additional modifications to goldpergood (for instance, category bonus)
        public int GetGoldPerGoodInflated() {
            return Contract.ApplyInflation(goldPerGood);
        }
        public GoodsType GetGoodsType() {
            return goods.type;
        }

        public void FudgeNumbers() {
            // A random factor between 0.8 and 1.2, e.g. 10 becomes 8 to 12 after rounding.
            goldPerGood = Mathf.RoundToInt(goldPerGood * UnityEngine.Random.Range(0.8f, 1.2f));
        }

        public Contract Grab() {
            if (Contract.AlreadyGrabbed(this) || !Contract.CanGrabManualContract())
                return null;//this contractInfo is already grabbed under different instance!
            return Contract.Grab(this);
        }

        public void ChangeGold(int gold) {
            this.goldPerGood = gold;
        }
        //text used in DeleteContractUI.cs
        public override string ToString() {
            return goods.type.NameReadable + ", " + goldPerGood;
        }

        public string Save() {
            // Slots 2 and 3 are written empty so later fields keep their positions.
            string[] strArr = new string[] {
                goods.type.Save(),
                goldPerGood + string.Empty,
                string.Empty,
                string.Empty,
                MyUtils.Save_Index(MissionHandler.instanceList, specialMissionContractInfo) + string.Empty,
                id + string.Empty
            };
            return string.Join("#CONTRACTINFO#", strArr);
        }
        public static ContractInfo Load(string save) {
            string[] strArr = MyUtils.SplitString(save, "#CONTRACTINFO#");
            GoodsType goodsType = GoodsType.Load(strArr[0]);
            int goldType = int.Parse(strArr[1]);
            int happinessAdd = strArr[2] == string.Empty ? 0 : int.Parse(strArr[2]);
            Contractor.Name contractorName = (Contractor.Name)(strArr[3] == string.Empty ? 0 : MyUtils.GetEnumFromString<Contractor.Name>(strArr[3]));
            MissionHandler.SpecialMissionContractInfo specialMissionContractInfo = null;
            // "-1" means no mission. Any other value is an index into MissionHandler.instanceList,
            // so that list must be in the same order when loading.
            if (strArr[4] != "-1") {
                specialMissionContractInfo = MissionHandler.instanceList[int.Parse(strArr[4])];
            }
            string id = strArr[5];
            return new ContractInfo(id, goodsType, goldType, specialMissionContractInfo);
        }

    }
}
