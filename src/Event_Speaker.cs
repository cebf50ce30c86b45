/*
 * Holds a static event hub. Each added listener is combined into one multicast delegate, and
 * Broadcast calls every listener in turn with a trigger and an optional object. A separate list
 * keeps listener names for bookkeeping. Reset_Listeners must run before Add_Listener, because only
 * Reset_Listeners creates that list.
 */
using System;
using System.Collections.Generic;
using myNameSpace;

public static class Event_Speaker {

    /*=========================*/
    //event handler
    /*=========================*/

    public delegate void EventCallback(Event_Trigger trigger, System.Object obj);
    private static EventCallback Callbacks;
    public static List<string> CallbackNameList;

    public static void Broadcast(Event_Trigger trigger) {
        Broadcast(trigger, null);
    }

    public static void Broadcast(Event_Trigger trigger, System.Object obj) {
        // With no listeners the delegate is null, so Broadcast does nothing.
        if (Callbacks != null) Callbacks(trigger, obj);
    }

    /*
     * 
     * @param1 void EventCallback(Event_Trigger trigger, System.Object obj)
     * */
    public static void Add_Listener(EventCallback callback, string name){
        Callbacks += callback;
        CallbackNameList.Add(name);
    }

    public static void Remove_Listener(EventCallback callback, string name) {
        Callbacks -= callback;
        // List.Remove removes only the first matching name, so with duplicate names one entry
        // stays behind.
        CallbackNameList.Remove(name);
    }

    public static void Reset_Listeners() {
        Callbacks = null;
        CallbackNameList = new List<string>();
    }
}
