using System.Collections.Generic;

/// <summary>
/// The goods over a storage sprite (see Overlay_Goods); a component of GameHandler.pfStorage.
/// </summary>
public class Overlay_Storage : Overlay_Goods {

    private static List<Overlay_Storage> instanceList;

    public static void Init_Static() {
        instanceList = NewInstanceList<Overlay_Storage>("Overlay_Storage");
    }

    public void SetBuilding(Building_Storage building) {
        instanceList.Add(this);
        Setup(building, GameHandler.instance.pfStorage_Goods);
    }
}
