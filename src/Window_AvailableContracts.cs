/*
 * Builds the contracts window from Contract's static data. Refresh destroys and re-creates every
 * row of the available and held lists, then rewrites the mission line and the completed count.
 * Event_Callback reruns Refresh on contract and new-day events, but only while the window is
 * visible, so Show refreshes when the window opens. Row buttons call straight into Contract and
 * its instances and draw nothing themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// The contracts on offer, which can be grabbed, and the held contracts in priority order, with
/// their amounts and cancel.
/// </summary>
public class Window_AvailableContracts : MonoBehaviour {

    private static Window_AvailableContracts instance;

    public Transform pfWindow_AvailableContracts_AvailableItem;
    public Transform pfWindow_AvailableContracts_ActiveItem;

    private void Awake() {
        instance = this;
        Window_Storage.SetupWindow(transform, Hide_Instance);
        // The listener stays registered while the window is hidden; the callback's first check
        // drops events then.
        Event_Speaker.Add_Listener(Event_Callback, "Window_AvailableContracts");
        Hide_Instance();
    }

    public void Event_Callback(Event_Trigger trigger, object obj) {
        if (!gameObject.activeSelf) {
            return;
        }
        switch (trigger) {
            case Event_Trigger.Contract_Added:
            case Event_Trigger.Contract_Canceled:
            case Event_Trigger.Contract_Modified:
            case Event_Trigger.Contract_PriorityChanged:
            // Inflation raises the pay each day.
            case Event_Trigger.New_Day_Late:
                Refresh();
                break;
            // A finished mission's contract is removed only after this broadcast.
            case Event_Trigger.Contract_Completed:
                // A zero-second timer runs Refresh later instead of inside this broadcast, so the
                // rows are built from the list after the removal.
                FunctionTimer.NewTimer(Refresh, 0f);
                break;
        }
    }

    private void Refresh() {
        Transform container = transform.Find("Available").Find("Container");
        // Unity destroys these children only after the current frame's update, so looping over the
        // transform while destroying is allowed. The new rows are placed by explicit positions,
        // not by child order.
        foreach (Transform child in container) { Destroy(child.gameObject); }
        List<Contract.ContractInfo> availableList = Contract.GetAvailableContracts();
        for (int i = 0; i < availableList.Count; i++) {
            // Declared inside the loop, so each row's grab lambda captures its own contract rather
            // than the last one.
            Contract.ContractInfo contractInfo = availableList[i];
            Transform item = Instantiate(pfWindow_AvailableContracts_AvailableItem);
            item.name = "Item" + i;
            item.SetParent(container, false);
            // Rows sit 25 units apart going down: row 0 at y 0, row 3 at y -75.
            item.localPosition = new Vector3(0, -25 * i, 0);
            SetGoods(item, contractInfo.GetGoodsType(), contractInfo.GetGoldPerGoodInflated(), Contractor.GetSprite(contractInfo.contractorName));
            item.Find("GrabBtn").gameObject.SetActive(!Contract.AlreadyGrabbed(contractInfo));
            item.Find("GrabBtn").GetComponent<Button_UI>().ClickFunc = () => {
                // A null result is treated as no free slot and shows a warning for 1.5 seconds.
                if (contractInfo.Grab() == null) {
                    Tooltip_UI_Warning.ShowWarning("No free Contract slots!", 1.5f);
                }
            };
        }

        container = transform.Find("Active").Find("Container");
        foreach (Transform child in container) { Destroy(child.gameObject); }
        Contract missionContract = null;
        for (int i = 0; i < Contract.instanceList.Count; i++) {
            Contract contract = Contract.instanceList[i];
            Transform item = Instantiate(pfWindow_AvailableContracts_ActiveItem);
            item.name = "Item" + i;
            item.SetParent(container, false);
            item.localPosition = new Vector3(0, -25 * i, 0);
            SetGoods(item, contract.GetGoodsType(), contract.GetGoldPerGoodInflated(), contract.contractor.GetSprite());
            // instanceList order is the priority order, shown one-based: the first held contract
            // reads 1.
            item.Find("Priority").GetComponent<Text>().text = "" + (i + 1);
            item.Find("Amount").GetComponent<Text>().text = "" + contract.GetGoods().amt;
            item.Find("Mission").gameObject.SetActive(contract.IsMissionContract());
            // If several held contracts are mission contracts, the last one in the list is the one
            // shown below.
            if (contract.IsMissionContract()) { missionContract = contract; }
            item.Find("TopBtn").GetComponent<Button_UI>().ClickFunc = () => { Contract.MovePriorityTop(contract); };
            item.Find("UpBtn").GetComponent<Button_UI>().ClickFunc = () => { Contract.MovePriorityUp(contract); };
            item.Find("DownBtn").GetComponent<Button_UI>().ClickFunc = () => { Contract.MovePriorityDown(contract); };
            item.Find("LastBtn").GetComponent<Button_UI>().ClickFunc = () => { Contract.MovePriorityLast(contract); };
            item.Find("AddAmountBtn").GetComponent<Button_UI>().ClickFunc = () => { contract.AddAmount(); };
            item.Find("DelAmountBtn").GetComponent<Button_UI>().ClickFunc = () => { contract.DelAmount(); };
            item.Find("DelAmountTotalBtn").GetComponent<Button_UI>().ClickFunc = () => { contract.DelAmountTotal(); };
            // A canceled mission contract would never complete, and the next mission waits for
            // that, so missions can't be canceled.
            item.Find("CancelBtn").gameObject.SetActive(!contract.IsMissionContract());
            item.Find("CancelBtn").GetComponent<Button_UI>().ClickFunc = () => { contract.CancelContract(); };
        }

        Transform mission = transform.Find("Mission");
        if (missionContract != null) {
            // The goods type and the amount still owed.
            mission.Find("Text").GetComponent<Text>().text = "" + MissionHandler.GetSpecialMissionContractInfo(missionContract.specialMissionContractInfo.id);
        } else {
            // No held mission contract shows a dash.
            mission.Find("Text").GetComponent<Text>().text = "-";
        }
        // Counts every mission in MissionHandler, held or not; for example, 2 complete out of 5
        // reads "2/5".
        int completed = 0;
        foreach (MissionHandler.SpecialMissionContractInfo missionInfo in MissionHandler.instanceList) {
            if (MissionHandler.IsMissionComplete(missionInfo.id)) { completed++; }
        }
        mission.Find("Completed").GetComponent<Text>().text = completed + "/" + MissionHandler.instanceList.Count;
    }

    /// <summary>
    /// Fills the four children both row prefabs share, so each prefab needs Sprite, Name, Gold and
    /// Contractor children.
    /// </summary>
    private static void SetGoods(Transform item, GoodsType goodsType, int gold, Sprite contractorSprite) {
        item.Find("Sprite").GetComponent<Image>().sprite = Goods.GetSprite(goodsType);
        item.Find("Name").GetComponent<Text>().text = goodsType.NameReadable;
        item.Find("Gold").GetComponent<Text>().text = "" + gold;
        item.Find("Contractor").GetComponent<Image>().sprite = contractorSprite;
    }

    public static void Show() {
        instance.gameObject.SetActive(true);
        // Refresh is called here because events that came while the window was hidden were
        // dropped.
        instance.Refresh();
    }
    public static void SendToTop() {
        Window_Handler.SendToTop(instance.transform);
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }
}
