/*
 * Keeps one shared object per contractor name, looked up through a dictionary that Init fills, so
 * Init must run before GetContractor or any day event. Happiness builds up through TickHappiness,
 * capped at 100, and every New_Day event resets each contractor to zero. Each change broadcasts
 * Contractor_HappinessChanged. Sprite lookup maps names to sprites held by SpriteHolder.
 */
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;

public class Contractor {
    //Contractor related methods and functions
    public enum Name { Blue, Yellow, Red, Black }

    public static List<Contractor> contractorList;
    /// <summary>
    /// Holds the same objects as contractorList, so changes made through a lookup show up when
    /// iterating the list.
    /// </summary>
    private static Dictionary<Name, Contractor> contractorDic;

    public Name name;
    public bool visible;
    public int happiness;

    public Contractor(Contractor.Name name) {
        this.name = name;
        this.visible = false;
        this.happiness = 0;
    }

    /// <summary>
    /// The dictionary entries index the list by position, so the list must be added in enum order
    /// (Blue at 0 through Black at 3). Only Blue starts visible.
    /// </summary>
    public static void Init() {
        List<Contractor> list = new List<Contractor>();
        list.Add(new Contractor(Contractor.Name.Blue));
        list.Add(new Contractor(Contractor.Name.Yellow));
        list.Add(new Contractor(Contractor.Name.Red));
        list.Add(new Contractor(Contractor.Name.Black));
        Contractor.contractorList = list;
        Contractor.contractorDic = new Dictionary<Name, Contractor>();
        Contractor.contractorDic[Contractor.Name.Blue] = Contractor.contractorList[0];
        Contractor.contractorDic[Contractor.Name.Yellow] = Contractor.contractorList[1];
        Contractor.contractorDic[Contractor.Name.Red] = Contractor.contractorList[2];
        Contractor.contractorDic[Contractor.Name.Black] = Contractor.contractorList[3];
        Contractor.contractorDic[Contractor.Name.Blue].SetVisible(true);
        Event_Speaker.Add_Listener(Event_Callback, "ContractorStatic");
    }
    public static Contractor GetContractor(Contractor.Name name) {
        // Throws if Init has not run, because the dictionary is still null.
        return Contractor.contractorDic[name];
    }

    private static void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.New_Day:
                foreach (Contractor contractor in Contractor.contractorList) {
                    contractor.New_Day();
                }
                break;
        }
    }

    public static Sprite GetSprite(Contractor.Name name) {
        switch (name) {
            // Blue and any value outside the four named cases fall through to the Blue sprite.
            default:
                return SpriteHolder.i.contractorBlue;
            case Contractor.Name.Yellow:
                return SpriteHolder.i.contractorYellow;
            case Contractor.Name.Red:
                return SpriteHolder.i.contractorRed;
            case Contractor.Name.Black:
                return SpriteHolder.i.contractorBlack;
        }
    }

    /// <summary>
    /// Each contractor currently adds 0, so the sum is 0.
    /// </summary>
    public static int GetAllWorkerHappinessEffect() {
        int allContractorHappinessEffect = 0;
        foreach (Contractor contractor in Contractor.contractorList) {
            allContractorHappinessEffect += contractor.GetWorkerHappinessEffect();
        }
        return allContractorHappinessEffect;
    }
    //In contractsList, these are hidden until the player has completed a contract for that contractor
    public void SetVisible(bool visible) {
        this.visible = visible;
    }
    /// <summary>
    /// Only the upper bound is clamped. For example, 95 plus 10 gives 105, which becomes 100, while
    /// a negative amt can push happiness below zero.
    /// </summary>
    public void TickHappiness(int amt) {
        this.happiness = this.happiness + amt;
        if (this.happiness > 100)
            this.happiness = 100;
        Event_Speaker.Broadcast(Event_Trigger.Contractor_HappinessChanged, this);
    }
    //This is irrelevant for the time being as there are no workers to be effect, but it is used in other parts of the code, so it is here for completion
    public int GetWorkerHappinessEffect() {
        return 0;
    }

    /// <summary>
    /// Happiness is reset to zero rather than carried over.
    /// </summary>
    public void New_Day() {
        this.happiness = 0;
        Event_Speaker.Broadcast(Event_Trigger.Contractor_HappinessChanged, this);
    }

    public Sprite GetSprite() {
        return Contractor.GetSprite(name);
    }

}
