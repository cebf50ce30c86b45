using System.Collections.Generic;

/// <summary>
/// The goods over the construction sprite (see Overlay_Goods); a component of
/// GameHandler.pfConstruction.
/// </summary>
public class Overlay_Construction : Overlay_Goods {

    private static List<Overlay_Construction> instanceList;

    public static void Init_Static() {
        instanceList = NewInstanceList<Overlay_Construction>("Overlay_Construction");
    }

    public void SetBuilding(Building_Construction building) {
        instanceList.Add(this);
        Setup(building, GameHandler.instance.pfConstruction_Goods);
    }

    /// <summary>
    /// Goods are only dropped into the construction, on their own cooldown.
    /// </summary>
    protected override float GetTimerPercent() {
        return building.GetDropTimerPercent();
    }
}
