/*
 * Draws a crafting blueprint as a grid of sprites in the InnerCrafter_Handler render layer. Show
 * (for a building) or ShowMain (for a recipe of Building_Main picked by index) lays out the
 * recipe: faded ghost sprites, tile codes and one visual per worker. They then pass UpdateVisual
 * to the blueprint instance as its Time_Tick_Late callback and call it once themselves.
 * UpdateVisual hides every pooled sprite, moves each worker visual and its carried items and tool,
 * then takes pooled sprites for each occupied map cell and each weld. Grid cells are 10 local
 * units apart, and the pool grows by one entry whenever no inactive entry is left.
 */
using UnityEngine;
using System.Collections.Generic;

public class InnerCrafter : MonoBehaviour {

    /// <summary>
    /// Holds one visual per worker, added in the order of blueprintInstance.workers; UpdateVisual
    /// indexes it by worker index, so entry i must match worker i.
    /// </summary>
    private List<Transform> workerVisuals = new List<Transform>();

    /// <summary>
    /// Caches the transform, GameObject and renderer of one pooled sprite so that UpdateVisual can
    /// reuse it without GetComponent lookups; copies of the struct still refer to the same Unity
    /// objects.
    /// </summary>
    private struct PooledObject {
        public Transform transform;
        public GameObject gameObject;
        public SpriteRenderer spriteRenderer;
    }


    private Crafting.BlueprintInstance blueprintInstance;
    private Building building;
    private Tile_InnerCrafter tileInnerCrafter;
    /// <summary>
    /// Reused sprites for map goods and weld markers; an entry counts as free while its GameObject
    /// is inactive.
    /// </summary>
    private PooledObject[] poolArr;
    /// <summary>
    /// Starting pool size, and afterwards the current entry count: GetPooledObject scans up to this
    /// bound and raises it by one each time it appends an entry.
    /// </summary>
    int poolAmount = 5;


    static Color white = new Color(1, 1, 1, 1);
    static Color yellow = new Color(1, 1, 0, 1);
    /// <summary>
    /// Scale given to weld markers; z is left at 0.
    /// </summary>
    static Vector3 twentyScale = new Vector3(0.2f, 0.2f);

    private void Awake() {
        // Transform.Find with a plain name searches only direct children, so a child with this
        // exact name must exist; otherwise GetComponent is called on null and throws.
        tileInnerCrafter = transform.Find("Tile_InnerCrafter").GetComponent<Tile_InnerCrafter>();
        // Registers for events under the "InnerCrafter" key; Hide removes the same callback under
        // the same key.
        Event_Speaker.Add_Listener(Event_Callback, "InnerCrafter");

        // Builds the initial pool up front, so the first redraw does not have to create objects.
        PoolObjects();
        
    }
    public void Event_Callback(myNameSpace.Event_Trigger trigger, object obj){
        // Events are ignored while this GameObject is inactive.
        if (!gameObject.activeSelf)return;
        switch(trigger){
            case myNameSpace.Event_Trigger.Time_10FPS_Unscaled:{
                    break;
                }
        }
    }
    public void Hide() {
        Event_Speaker.Remove_Listener(Event_Callback, "InnerCrafter");
    }

    /// <summary>
    /// The recipe supplies the static layout and the blueprint instance supplies the moving state;
    /// without an instance only the static layout is drawn.
    /// </summary>
    public void Show(Building building) {
        this.building = building;

        blueprintInstance = building.GetBlueprintInstance();
        // Hands UpdateVisual to the instance as its late tick callback, so the dynamic sprites are
        // redrawn whenever the instance invokes it.
        if (blueprintInstance != null)
            blueprintInstance.Time_Tick_Late = UpdateVisual;

        Crafting.Recipe recipe = building.GetRecipe();
        
        //Set General type things
        tileInnerCrafter.SetGetMapWidthHeight(()=> recipe.mapWidth, ()=> recipe.mapHeight);
        tileInnerCrafter.ReInit();

        Crafting.Recipe.MapSlot[,] recipeMap = recipe.recipeMap;
        // Walks every recipe slot; null slots get neither a ghost nor a tile code.
        for (int x = 0; x < recipeMap.GetLength(0); x++) {
            for (int y = 0; y < recipeMap.GetLength(1); y++) {
                if (recipeMap[x, y] != null) {
                    if (recipeMap[x, y].goodsType != null) {
                        // The ghost shows which goods belong in this slot: 30% alpha, sorting
                        // order -10 on "Units", so pooled sprites (order 10) draw over it. Slot
                        // (2,3) lands at local position (20,30).
                        GameObject goodsVisual = new GameObject();
                        //Set Layer for Camera Render
                        goodsVisual.layer = InnerCrafter_Handler.layer;

                        goodsVisual.transform.parent = transform;
                        goodsVisual.transform.localPosition = new Vector3(x * 10, y * 10);

                        SpriteRenderer spriteRenderer = goodsVisual.AddComponent<SpriteRenderer>();
                        spriteRenderer.sprite = recipeMap[x, y].goodsType.sprite;
                        var c = spriteRenderer.color;
                        c.a = 0.3f;
                        spriteRenderer.color = c;
                        spriteRenderer.sortingLayerName = "Units";
                        spriteRenderer.sortingOrder = -10;
                        goodsVisual.transform.localScale = recipeMap[x, y].goodsType.spriteScale;
                    }

                    // Each slot type is passed to the tile map as a numeric code; a type not
                    // listed leaves its tile as ReInit set it.
                    switch (recipeMap[x, y].type) {
                        case Crafting.Recipe.MapSlot.T.Raw_Gather:
                            tileInnerCrafter.SetPos(x, y, 4);
                            break;
                        case Crafting.Recipe.MapSlot.T.Raw_Input:
                            tileInnerCrafter.SetPos(x, y, 1);
                            break;
                        case Crafting.Recipe.MapSlot.T.Raw_CraftInput:
                            tileInnerCrafter.SetPos(x, y, 3);
                            break;
                        case Crafting.Recipe.MapSlot.T.Final_CraftOutput:
                            tileInnerCrafter.SetPos(x, y, 5);
                            break;
                        case Crafting.Recipe.MapSlot.T.Final_Output:
                            tileInnerCrafter.SetPos(x, y, 2);
                            break;
                        case Crafting.Recipe.MapSlot.T.Alpha:
                            tileInnerCrafter.SetPos(x, y, 6);
                            break;
                    }
                }
            }
        }

        //Give each crafter worker a unique visual
        if (blueprintInstance != null) {
            // Creates one prefab instance per worker at the worker's cell times 10. The prefab
            // must have children named Carrying, Carrying2, Carrying3 and Tool, since Find
            // returning null makes the .gameObject access throw.
            foreach (var v in blueprintInstance.workers) {
                Transform up = Instantiate(InnerCrafter_Handler.pfUnitCrafter);
                up.gameObject.layer = InnerCrafter_Handler.layer;

                up.parent = transform;
                up.localPosition = new Vector3(v.pos.x * 10, v.pos.y * 10);

                //Set child visual layers
                up.Find("Carrying").gameObject.layer = InnerCrafter_Handler.layer;
                up.Find("Carrying2").gameObject.layer = InnerCrafter_Handler.layer;
                up.Find("Carrying3").gameObject.layer = InnerCrafter_Handler.layer;
                up.Find("Tool").gameObject.layer = InnerCrafter_Handler.layer;

                workerVisuals.Add(up);
            }
        }
        // Draws the current state at once instead of waiting for the first tick.
        UpdateVisual();
    }
    //Show from main recipes
    public void ShowMain(int index) {
        // Follows the same steps as Show, but the blueprint instance and the recipe come from the
        // Building_Main singleton at the given index, and the ghost objects are named "Ghost".
        this.building = Building_Main.instance;

        blueprintInstance = Building_Main.instance.GetBlueprintInstance(index);
        if (blueprintInstance != null)
            blueprintInstance.Time_Tick_Late = UpdateVisual;

        Crafting.Recipe recipe = Building_Main.instance.GetRecipe(index);

        //Set General type things
        tileInnerCrafter.SetGetMapWidthHeight(() => recipe.mapWidth, () => recipe.mapHeight);
        tileInnerCrafter.ReInit();

        Crafting.Recipe.MapSlot[,] recipeMap = recipe.recipeMap;

        for (int x = 0; x < recipeMap.GetLength(0); x++) {
            for (int y = 0; y < recipeMap.GetLength(1); y++) {
                if (recipeMap[x, y] != null) {
                    if (recipeMap[x, y].goodsType != null) {
                        GameObject goodsVisual = new GameObject("Ghost");
                        //Set Layer for Camera Render
                        goodsVisual.layer = InnerCrafter_Handler.layer;

                        goodsVisual.transform.parent = transform;
                        goodsVisual.transform.localPosition = new Vector3(x * 10, y * 10);

                        SpriteRenderer spriteRenderer = goodsVisual.AddComponent<SpriteRenderer>();
                        spriteRenderer.sprite = recipeMap[x, y].goodsType.sprite;
                        var c = spriteRenderer.color;
                        c.a = 0.3f;
                        spriteRenderer.color = c;
                        spriteRenderer.sortingLayerName = "Units";
                        spriteRenderer.sortingOrder = -10;
                        goodsVisual.transform.localScale = recipeMap[x, y].goodsType.spriteScale;
                    }

                    switch (recipeMap[x, y].type) {
                        case Crafting.Recipe.MapSlot.T.Raw_Gather:
                            tileInnerCrafter.SetPos(x, y, 4);
                            break;
                        case Crafting.Recipe.MapSlot.T.Raw_Input:
                            tileInnerCrafter.SetPos(x, y, 1);
                            break;
                        case Crafting.Recipe.MapSlot.T.Raw_CraftInput:
                            tileInnerCrafter.SetPos(x, y, 3);
                            break;
                        case Crafting.Recipe.MapSlot.T.Final_CraftOutput:
                            tileInnerCrafter.SetPos(x, y, 5);
                            break;
                        case Crafting.Recipe.MapSlot.T.Final_Output:
                            tileInnerCrafter.SetPos(x, y, 2);
                            break;
                    }
                }
            }
        }

        //Give each crafter worker a unique visual
        if (blueprintInstance != null) {
            foreach (var v in blueprintInstance.workers) {
                Transform up = Instantiate(InnerCrafter_Handler.pfUnitCrafter);
                up.gameObject.layer = InnerCrafter_Handler.layer;

                up.parent = transform;
                up.localPosition = new Vector3(v.pos.x * 10, v.pos.y * 10);

                //Set child visual layers
                up.Find("Carrying").gameObject.layer = InnerCrafter_Handler.layer;
                up.Find("Carrying2").gameObject.layer = InnerCrafter_Handler.layer;
                up.Find("Carrying3").gameObject.layer = InnerCrafter_Handler.layer;
                up.Find("Tool").gameObject.layer = InnerCrafter_Handler.layer;

                workerVisuals.Add(up);
            }
        }
        UpdateVisual();
    }
    private void UpdateVisual() {
        // With no instance there is no live map, worker list or weld list to draw.
        if (blueprintInstance == null) return;
        GoodsType[,] map = blueprintInstance.map;

        //HIDE all Objects
        foreach (PooledObject obj in poolArr) {
            // Hiding every pooled sprite first frees all entries, so the GetPooledObject calls
            // below hand them out again from the start of the array on each redraw.
            obj.gameObject.SetActive(false);
        }


        // Assumes workerVisuals holds at least workers.Count entries, filled in the same order as
        // the workers.
        for (int i = 0; i < blueprintInstance.workers.Count; i++) {
            workerVisuals[i].localPosition = new Vector3(blueprintInstance.workers[i].pos.x * 10, blueprintInstance.workers[i].pos.y * 10);
            workerVisuals[i].GetComponent<SpriteRenderer>().color = blueprintInstance.workers[i].GetColor();

            if (blueprintInstance.workers[i].carrying == null) {
                workerVisuals[i].Find("Carrying").gameObject.SetActive(false);
            } else {
                workerVisuals[i].Find("Carrying").gameObject.SetActive(true);
                workerVisuals[i].Find("Carrying").GetComponent<SpriteRenderer>().sprite = blueprintInstance.workers[i].carrying.sprite;

                workerVisuals[i].Find("Carrying").localScale = blueprintInstance.workers[i].carrying.spriteScale;
            }
            if (blueprintInstance.workers[i].carrying2 == null) {
                workerVisuals[i].Find("Carrying2").gameObject.SetActive(false);
                // With no second item, the first carried item is centred at (0,5).
                workerVisuals[i].Find("Carrying").localPosition = new Vector3(0f, 5f);
            }
            else {
                workerVisuals[i].Find("Carrying2").gameObject.SetActive(true);
                workerVisuals[i].Find("Carrying2").GetComponent<SpriteRenderer>().sprite = blueprintInstance.workers[i].carrying2.sprite;

                workerVisuals[i].Find("Carrying2").localScale = blueprintInstance.workers[i].carrying2.spriteScale;
                // With a second item shown, the first item moves to (-2.5,5), left of centre.
                workerVisuals[i].Find("Carrying").localPosition = new Vector3(-2.5f, 5f);
            }
            if (blueprintInstance.workers[i].carrying3 == null) {
                workerVisuals[i].Find("Carrying3").gameObject.SetActive(false);
            }
            else {
                workerVisuals[i].Find("Carrying3").gameObject.SetActive(true);
                workerVisuals[i].Find("Carrying3").GetComponent<SpriteRenderer>().sprite = blueprintInstance.workers[i].carrying3.sprite;

                workerVisuals[i].Find("Carrying3").localScale = blueprintInstance.workers[i].carrying3.spriteScale;
            }

            // The tool sprite is looked up from the tool value before the Tool child is shown;
            // Tool.None hides it.
            if (blueprintInstance.workers[i].tool != Crafting.UnitCrafter.Tool.None) {
                workerVisuals[i].Find("Tool").GetComponent<SpriteRenderer>().sprite = Crafting.UnitCrafter.GetToolSprite(blueprintInstance.workers[i].tool);
                workerVisuals[i].Find("Tool").gameObject.SetActive(true);
            }
            else {
                workerVisuals[i].Find("Tool").gameObject.SetActive(false);
            }
        }

        for (int x = 0; x < map.GetLength(0); x++) {
            for (int y = 0; y < map.GetLength(1); y++) {
                // Each non-null cell uses one pooled sprite. The colour is reset to white because
                // the entry may have been tinted yellow by a weld marker in an earlier redraw.
                if (map[x, y] != null) {
                    //Retrieve a PooledObject
                    PooledObject o = GetPooledObject();
                    o.transform.localPosition = new Vector3(x * 10, y * 10);
                    var sr = o.spriteRenderer;
                    sr.sprite = map[x, y].sprite;
                    sr.color = white;
                    o.transform.localScale = map[x, y].spriteScale;

                    o.gameObject.SetActive(true);
                }
            }
        }
        // A weld marker goes at the midpoint between the two welded cells. With posA (1,2) and
        // posB (2,2), xs=1 and ys=0, giving (15,20), halfway between (10,20) and (20,20).
        foreach (Crafting.BlueprintInstance.Weld w in blueprintInstance.welds) {
            int xs = w.posB.x - w.posA.x;
            int ys = w.posB.y - w.posA.y;

            PooledObject o = GetPooledObject();

            Transform t = o.transform;
            t.localPosition = new Vector3(w.posA.x * 10 + xs * 5, w.posA.y * 10 + ys * 5);
            var sr = o.spriteRenderer;
            sr.sprite = SpriteHolder.i.bWhite;
            sr.color = yellow;
            t.localScale =twentyScale;

            o.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Creates poolAmount inactive white sprites under this transform on the render layer at
    /// sorting order 10, then assigns them to poolArr as a fresh array.
    /// </summary>
    public void PoolObjects() {
        List<PooledObject> list = new List<PooledObject>();
        for (int x = 0; x < poolAmount; x++) {
            GameObject unit = new GameObject("PooledObject_" + x);
            //Set Layer for Camera Render
            unit.layer = InnerCrafter_Handler.layer;

            unit.transform.parent = transform;

            SpriteRenderer sr = unit.AddComponent<SpriteRenderer>();
            sr.sprite = SpriteHolder.i.bWhite;
            sr.color = new Color(1, 1, 1, 1);
            sr.sortingLayerName = "Units";
            sr.sortingOrder = 10;

            unit.SetActive(false);

            list.Add(new PooledObject {
                transform = unit.transform,
                gameObject = unit,
                spriteRenderer = sr
            });
        }
        poolArr = list.ToArray();
    }
    /// <summary>
    /// Returns the first inactive entry but does not activate it. The caller must call
    /// SetActive(true) before asking again, or the same entry is returned twice; both callers in
    /// UpdateVisual do this.
    /// </summary>
    private PooledObject GetPooledObject() {
        //Initialize pooling if not done so already
        if (poolArr == null || poolArr.Length < poolAmount || poolArr[0].gameObject == null) PoolObjects();


        // The check above rebuilds the pool when it was never built, holds fewer than poolAmount
        // entries, or its first GameObject has been destroyed (Unity's overloaded == treats a
        // destroyed object as null).
        for (int i = 0; i < poolAmount; i++) {
            if (!poolArr[i].gameObject.activeSelf) {
                return poolArr[i];
            }
        }
        // Every entry is active, so the pool grows by one. With 5 entries the new one is named
        // PooledObject_5 and poolAmount becomes 6.
        GameObject unit = new GameObject("PooledObject_" + poolAmount);
        //Set Layer for Camera Render
        unit.layer = InnerCrafter_Handler.layer;

        unit.transform.parent = transform;
        SpriteRenderer sr = unit.AddComponent<SpriteRenderer>();
        sr.sprite = SpriteHolder.i.bWhite;
        sr.color = new Color(1, 1, 1, 1);
        sr.sortingLayerName = "Units";
        sr.sortingOrder = 10;

        unit.SetActive(false);

        // The array is copied into a list, extended by one and turned back into an array, so each
        // growth step costs one copy of the pool; the pool never shrinks.
        List<PooledObject> newList = new List<PooledObject>(poolArr);
        PooledObject p = new PooledObject {
            transform = unit.transform,
            gameObject = unit,
            spriteRenderer = sr
        };
        newList.Add(p);
        // Keeps poolAmount equal to poolArr.Length, which the size check and the scan bound both
        // depend on.
        poolAmount++;
        poolArr = newList.ToArray();

        return p;
    }
}
