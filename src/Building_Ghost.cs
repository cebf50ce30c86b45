using UnityEngine;

/// <summary>
/// Preview of the building being placed, on the tile under the mouse: a square over its footprint
/// (green where it can be built, red where not), the recipe's icon and, for harvesters, the
/// fertility there. One root object in the game scene; it starts hidden.
/// </summary>
public class Building_Ghost : MonoBehaviour {

    private static Building_Ghost instance;

    private Building.Type type;
    private Building.Layout layout;
    private Crafting.Recipe recipe;
    private SpriteRenderer area;
    private GameObject fertility;
    private BitmapFontLabel fertilityLabel;

    private void Awake() {
        instance = this;
        area = transform.Find("Area").GetComponent<SpriteRenderer>();
        area.sortingLayerName = "Buildings";
        area.sortingOrder = 20;
        fertility = transform.Find("Fertility").gameObject;
        fertilityLabel = Overlay_Goods.GetLabel(fertility.transform.Find("Text"));
        gameObject.SetActive(false);
    }

    public static void Show(GameHandler.BuildMode buildMode, Building.Layout layout, Crafting.Recipe recipe) {
        Building.Type type = GameHandler.BuildModeToBuildingType(buildMode);
        // Roads have their own ghost, and the modes that place no building map to Road too.
        if (type == Building.Type.Road) {
            Hide();
            return;
        }
        instance.Show_Instance(type, layout, recipe);
    }

    private void Show_Instance(Building.Type type, Building.Layout layout, Crafting.Recipe recipe) {
        this.type = type;
        this.layout = layout;
        this.recipe = recipe;
        // bWhite covers one tile at scale 1, and the footprint's tile (0,0) is the clicked tile.
        Pathfinding.Pos size = Building.GetBuildSize(type, layout, recipe);
        Vector3 center = new Vector3((size.x - 1) * 5f, (size.y - 1) * 5f);
        area.sprite = SpriteHolder.i.bWhite;
        area.transform.localScale = new Vector3(size.x, size.y, 1);
        area.transform.localPosition = center;
        transform.Find("Icon").localPosition = center;
        transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = recipe != null ? SpriteHolder.GetSprite(recipe.spriteName) : null;
        fertility.SetActive(recipe != null && recipe.IsHarvester());
        gameObject.SetActive(true);
        Update();
    }

    public static void Hide() {
        instance.gameObject.SetActive(false);
    }

    private void Update() {
        // The same tile rounding as GameHandler's clicks.
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        int x = Mathf.RoundToInt(mouseWorldPos.x / 10f), y = Mathf.RoundToInt(mouseWorldPos.y / 10f);
        transform.position = new Vector3(x * 10, y * 10);

        bool canBuild = MapManager.TryGetPositionInfoGlobal(x, y, out MapManager.PositionInfo positionInfo);
        if (canBuild) {
            foreach (Pathfinding.Pos pos in Building.GetBuildPositions(type, positionInfo.localX, positionInfo.localY, layout, recipe)) {
                canBuild &= MapManager.CanBuildAt(pos.x, pos.y, positionInfo.islandId);
            }
        }
        if (fertility.activeSelf) {
            // Harvesters are refused where the fertility is 0.
            int fertilityLevel = Building_Crafter.GetFertilityAtGlobal(x, y, recipe.fertilityType, layout);
            fertilityLabel.SetText("Fertility: " + fertilityLevel);
            canBuild &= fertilityLevel > 0;
        }
        area.color = canBuild ? new Color(0f, 1f, 0f, .4f) : new Color(1f, 0f, 0f, .4f);
    }
}
