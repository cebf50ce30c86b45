/*
 * Enumerates money event kinds: the net and three upgrade events.
 */
namespace myNameSpace {

    public enum Money_Event {
        Net,
        AirshipStorage_Upgraded,
        ShipTrading_Upgraded,
        WorkerRoute_Upgrade,
    }
}
