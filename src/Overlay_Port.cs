using System.Collections.Generic;

/// <summary>
/// The goods over a port sprite (see Overlay_Goods); a component of GameHandler.pfPort.
/// </summary>
public class Overlay_Port : Overlay_Goods {

    private static List<Overlay_Port> instanceList;

    public static void Init_Static() {
        instanceList = NewInstanceList<Overlay_Port>("Overlay_Port");
    }

    public void SetBuilding(Building_Port building) {
        instanceList.Add(this);
        Setup(building, GameHandler.instance.pfPort_Goods);
    }
}
