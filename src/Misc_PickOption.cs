/*
 * Runs a single pick-list window through one static instance. Awake registers the instance,
 * centres the window, makes dragging bring it to the front, wires the close button and hides it.
 * Show or Show_IslandId fill the window with one row per option and open it. Clicking a row passes
 * that row's Option to the caller's callback and then hides the window. The static methods need
 * Awake to have set the instance first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using myNameSpace;

public class Misc_PickOption : MonoBehaviour {

    /// <summary>
    /// Pairs any value passed back to the callback with the label shown for it.
    /// </summary>
    public struct Option {
        public object value; // to send back
        public string Name; // to show player
        public Option(object value, string Name) {
            this.value = value;
            this.Name = Name;
        }
    }

    public delegate void Callback(Option option);
    public delegate void Callback_Int(int _i);
    /// <summary>
    /// Assigned in Awake; a later Awake replaces it.
    /// </summary>
    public static Misc_PickOption instance;
    private void Awake() {
        instance = this;
        UICanvas.Center(this.transform);
        transform.Find("Title").Find("DragArea").GetComponent<Button_Drag>().MouseDownOnceFunc = () => {
            Window_Handler.SendToTop(this.transform);
        };
        transform.Find("CloseBtn").GetComponent<Button_UI>().ClickFunc = () => {
            transform.Find("CloseBtn").GetComponent<Button_UI>().Manual_OnPointerExit();
            Hide();
        };
        Hide_Instance();
    }

    public void Event_Callback(Event_Trigger trigger,object obj) {
        if(!gameObject.activeSelf) {
            return;
        }
        switch(trigger) {
            case Event_Trigger.OnApplicationQuit:
                break;
        }
    }

    //Pick stuff with id pass back
    private void Show_Instance(Option[] options, Callback callback, string title) {
        instance.gameObject.SetActive(true);
        // A null or empty title falls back to the default heading.
        if (title == null || title == string.Empty) {
            title = "PICK OPTION";
        }
        transform.Find("Title").GetComponent<Text>().text = title;
        Transform container = transform.Find("Container").Find("Container");

        // remove all previous buttons
        foreach (Transform child in container) {
            Destroy(child.gameObject);
        }
        
        for (int i = 0; i < options.Length; i++) {
            // This copy gives each row's click handler its own option rather than the shared loop
            // index.
            Option option = options[i];
            Transform button = Instantiate(pfMisc_PickOption_Item);
            button.SetParent(container, false);
            // Rows stack 25 units downward, so i = 2 sits at y = -50.
            button.localPosition = new Vector3(0, i * -25f);
            button.Find("Name").GetComponent<Text>().text = option.Name;
            button.Find("Button").GetComponent<Button_UI>().ClickFunc = () => {
                callback(option);
                Hide_Instance();
            };
        }
        //Resize container
        container.GetComponent<RectTransform>().sizeDelta = new Vector3(485, 0 + 25 * options.Length);
        transform.Find("Scrollbar").gameObject.SetActive(true);
        SendToTop_Instance();
    }
    public void SendToTop_Instance() {
        Window_Handler.SendToTop(transform);
    }
    public static void SendToTop() {
        instance.SendToTop_Instance();
    }
    public static void Show(Option[] options, Callback callback, string title = "") {
        instance.Show_Instance(options, callback, title);
    }

    public static void Show_IslandId(Callback_Int callback) {
        List<Option> options = new List<Option>();
        for(int i=0;i<MapManager.GetIslandCount();++i) {
            // The stored value is the zero-based index, while the label counts from 1: i = 0 shows
            // "Island 1".
            options.Add(new Option(i,"Island "+(i+1)));
        }
        instance.Show_Instance(options.ToArray(), (Option option) => {
            // Unboxes the int stored as each option's value above.
            callback((int)option.value);
        },"Pick Island Id");
    }
    

    public static void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
       

        instance.gameObject.SetActive(false);

    }
    public static bool IsVisible() {
        if (instance == null) {
            // Reports visible when no instance exists yet.
            return true;
        }
        return instance.gameObject.activeSelf;
    }

    
     /// <summary>
     /// Cloned once per row; it needs a "Name" Text child and a "Button" child holding a Button_UI.
     /// </summary>
     public Transform pfMisc_PickOption_Item;

}
