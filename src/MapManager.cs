/*
 * Keeps every island of the level as a MapSingle in a static list whose index is the island's
 * islandId. It reads and writes the level text: islands are separated by '#', and each island is a
 * grid of fertility cells followed by one comma-separated header line. It answers tile queries
 * about land, roads, buildings and fertility. Init loads the islands first, then builds the ship
 * lattice in Pathfinding, then the coast edge list, because both of those read the whole island
 * list. RefreshPathfinding turns walkable buildings into a reduced land graph of corners,
 * junctions and ends. Build-area overlays and input/output markers are also driven from here, with
 * marker transforms held in inputOutput until hidden.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static state: map and mapEdgeList exist only after Init, and most members index map directly, so
/// nothing here works before Init runs.
/// </summary>
public static class MapManager {

    /// <summary>
    /// Ties a global tile to the island that contains it. For tiles outside every island,
    /// TryGetPositionInfoGlobal fills islandId 0 with local coordinates equal to the global ones.
    /// </summary>
    public struct PositionInfo {
        public int islandId;
        public int localX;
        public int localY;
        public int globalX;
        public int globalY;
        /// <summary>
        /// The argument order is global x and y, then local x and y, which differs from the field
        /// order.
        /// </summary>
        public PositionInfo(int islandId, int globalX, int globalY, int localX, int localY) {
            this.islandId = islandId;
            this.globalX = globalX;
            this.globalY = globalY;
            this.localX = localX;
            this.localY = localY;
        }
    }

    /// <summary>
    /// One island: its tile origin (x, y), per-tile grids indexed [localX, localY], port anchor and
    /// colonize cost. World positions are tile coordinates times 10, as in corners and
    /// GetCenterPos.
    /// </summary>
    public class MapSingle {

        /// <summary>
        /// Holds the port anchor in local tiles, its facing, and the goods the port starts with.
        /// Save and the string constructor are the two ends of one text round trip.
        /// </summary>
        public class PortInfo {
            public int x;
            public int y;
            public Building.Layout layout;
            public GoodsGroup goods;

            /// <summary>
            /// A new port anchor starts with an empty GoodsGroup.
            /// </summary>
            public PortInfo(int x, int y, Building.Layout layout) {
                this.x = x;
                this.y = y;
                this.layout = layout;
                this.goods = new GoodsGroup();
            }

            /// <summary>
            /// Parses the fields written by Save. Any layout text other than L, R, U or D falls
            /// through the default label to Left.
            /// </summary>
            public PortInfo(int x, int y, string layout, string goodsGroupSave) {
                this.x = x;
                this.y = y;
                switch (layout) {
                    default:
                    case "L":   this.layout = Building.Layout.Left;    break;
                    case "R":   this.layout = Building.Layout.Right;   break;
                    case "U":   this.layout = Building.Layout.Up;      break;
                    case "D":   this.layout = Building.Layout.Down;    break;
                }

                // Goods use ':' and '+' as separators, so their text can sit inside the
                // comma-separated island header without splitting it.
                goods = GoodsGroup.Load_Separator(goodsGroupSave, ":", "+");
            }

            public Pathfinding.Pos GetPos() {
                return new Pathfinding.Pos(x, y);
            }

            public string Save() {
                string layoutStr;
                switch (this.layout) {
                    default:
                    case Building.Layout.Left:  layoutStr = "L"; break;
                    case Building.Layout.Right: layoutStr = "R"; break;
                    case Building.Layout.Up:    layoutStr = "U"; break;
                    case Building.Layout.Down:  layoutStr = "D"; break;
                }
                // Example: x 5, y 7, facing Up gives "5,7,U," followed by the goods text. These
                // four pieces become header fields 4 to 7 of the island line.
                return x + "," + y + "," + layoutStr + "," + goods.Save_Separator(":", "+");
            }

        }

        /// <summary>
        /// The live port building, assigned by SetPort. It is null until then, and
        /// IsIslandColonized tests exactly that.
        /// </summary>
        public Building_Port port;
        /// <summary>
        /// The ship-graph node created for this island by SetupPathfindingNodes.
        /// </summary>
        public PathNode portPathNode;

        /// <summary>
        /// Both constructors take map.Count, so the id equals the list position only while islands
        /// are appended in order.
        /// </summary>
        public int islandId;
        /// <summary>
        /// The text id used to find the island by string. Both constructors give island 0 the id
        /// "0".
        /// </summary>
        public string islandIdString;
        public int x;
        public int y;
        public int width;
        public int height;
        /// <summary>
        /// Building occupancy per tile; null means the tile is empty.
        /// </summary>
        public MapNode[,] map;
        /// <summary>
        /// Eight world points, the four corners and four edge midpoints, which GetActiveIsland
        /// compares against the camera.
        /// </summary>
        public Vector3[] corners;
        public PortInfo portInfo;

        /// <summary>
        /// One grid per fertility goods type. Loaded values are single digits, 0 to 9.
        /// </summary>
        public Dictionary<GoodsType, int[,]> fertility;
        public bool[,] landMap;
        /// <summary>
        /// Road flags that are saved and loaded. They are separate from the Building_Road objects
        /// that HasRoadAt checks.
        /// </summary>
        public bool[,] roadMap;

        public Structs.TokenCost colonizeCost;

        /// <summary>
        /// Expects fertility rows, one per line, with the header as the last line. The header holds
        /// x, y, width and height (fields 0-3), port x, y, layout and goods (4-7), five colonize
        /// tokens (8-12), the road list (13) and the id string (14).
        /// </summary>
        public MapSingle(string islandText) {
            this.islandId = MapManager.map.Count;
            string[] islandContent = islandText.Split('\n');
            string[] headerContent = islandContent[islandContent.Length - 1].Split(',');
            this.x = int.Parse(headerContent[0]);
            this.y = int.Parse(headerContent[1]);
            this.width = int.Parse(headerContent[2]);
            this.height = int.Parse(headerContent[3]);
            this.portInfo = new PortInfo(
                int.Parse(headerContent[4]),
                int.Parse(headerContent[5]),
                headerContent[6],
                headerContent[7]
            );

            this.colonizeCost = new Structs.TokenCost(
                int.Parse(headerContent[8]),
                int.Parse(headerContent[9]),
                int.Parse(headerContent[10]),
                int.Parse(headerContent[11]),
                int.Parse(headerContent[12])
            );

            // SetupMap must run before SetupRoadMap, because it allocates roadMap at the parsed
            // width and height.
            SetupMap(islandContent);

            // The road field gets an empty-string fallback, and SetupRoadMap returns early on
            // empty text, so the island loads with no roads.
            MyUtils.StringArrPushIfIndex(13, ref headerContent, string.Empty);
            string roadMapSave = headerContent[13];
            SetupRoadMap(roadMapSave);

            // When field 14 is absent, as in text written by Save, a fresh long id is supplied.
            // Island 0 is forced to "0" either way.
            MyUtils.StringArrPushIfIndex(14, ref headerContent, MyUtils.GetIdStringLong());
            if (this.islandId == 0) {
                headerContent[14] = "0";
            }
            this.islandIdString = headerContent[14];
        }

        /// <summary>
        /// Creates an island with no land, roads, buildings or fertility values; the caller
        /// supplies placement, port and cost.
        /// </summary>
        public MapSingle(int x, int y, int width, int height, PortInfo portInfo, Structs.TokenCost colonizeCost) {
            this.islandId = MapManager.map.Count;
            if (this.islandId == 0) {
                islandIdString = "0";
            } else {
                // GetUniqueId compares against the islands already in the list, so this island's
                // id differs from all of theirs.
                islandIdString = MapManager.GetUniqueId();
            }
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.portInfo = portInfo;
            this.colonizeCost = colonizeCost;

            map = new MapNode[width, height];
            landMap = new bool[width, height];
            roadMap = new bool[width, height];

            for (int i = 0; i < width; i++) {
                for (int j = 0; j < height; j++) {
                    map[i, j] = null;
                    landMap[i, j] = false;
                    roadMap[i, j] = false;
                }
            }

            // Example: x 2, y 3, width 4, height 6 gives (20,30), (20,90), (20,60), (60,90),
            // (60,30), (60,60), (40,30), (40,90). Halves use float division, so odd sizes land on
            // half tiles.
            corners = new Vector3[] {
                new Vector3(x * 10, y * 10),
                new Vector3(x * 10, (y + height) * 10),
                new Vector3(x * 10, (y + height/2f) * 10),
                new Vector3((x + width) * 10, (y + height) * 10),
                new Vector3((x + width) * 10, y * 10),
                new Vector3((x + width) * 10, (y + height/2f) * 10),
                new Vector3((x + width/2f) * 10, y * 10),
                new Vector3((x + width/2f) * 10, (y + height) * 10)
            };

            fertility = new Dictionary<GoodsType, int[,]>();
            foreach (GoodsType fertilityType in GoodsType.GetFertilityTypes()) {
                fertility[fertilityType] = new int[width, height];
            }
        }

        /// <summary>
        /// Reads "X.Y:" entries as written by SaveRoadMap. The last split piece is skipped,
        /// matching the ':' written after every entry. Coordinates must lie inside the current
        /// width and height.
        /// </summary>
        private void SetupRoadMap(string roadMapSave) {
            if (roadMapSave == null || roadMapSave == string.Empty)
                return;
            
            string[] splitRoadMapSave = MyUtils.SplitString(roadMapSave, ":");
            for (int i=0; i<splitRoadMapSave.Length-1; i++) {
                string roadSingleString = splitRoadMapSave[i];   // X.Y
                string[] coordinateSplit = MyUtils.SplitString(roadSingleString, ".");
                int x = int.Parse(coordinateSplit[0]);
                int y = int.Parse(coordinateSplit[1]);
                roadMap[x, y] = true;
            }
        }

        /// <summary>
        /// Rebuilds every grid at the current width and height, which clears buildings and roads.
        /// It then fills land and fertility from the text rows. The last element of islandContent
        /// is treated as the header and never read as a row.
        /// </summary>
        private void SetupMap(string[] islandContent) {
            map = new MapNode[width, height];
            landMap = new bool[width, height];
            roadMap = new bool[width, height];
            for (int i = 0; i < width; i++) {
                for (int j = 0; j < height; j++) {
                    map[i, j] = null;
                    landMap[i, j] = false;
                    roadMap[i, j] = false;
                }
            }

            corners = new Vector3[] {
                new Vector3(x * 10, y * 10),
                new Vector3(x * 10, (y + height) * 10),
                new Vector3(x * 10, (y + height/2f) * 10),
                new Vector3((x + width) * 10, (y + height) * 10),
                new Vector3((x + width) * 10, y * 10),
                new Vector3((x + width) * 10, (y + height/2f) * 10),
                new Vector3((x + width/2f) * 10, y * 10),
                new Vector3((x + width/2f) * 10, (y + height) * 10)
            };

            fertility = new Dictionary<GoodsType, int[,]>();
            foreach (GoodsType fertilityType in GoodsType.GetFertilityTypes()) {
                fertility[fertilityType] = new int[width, height];
            }

            // Cells missing from the text stay "0", so short rows or too few lines load as empty
            // tiles. Text beyond width or height is dropped by the bounds test below.
            string[,] fertilityFile = new string[width, height];
            for (int i=0; i < fertilityFile.GetLength(0); i++) {
                for (int j=0; j < fertilityFile.GetLength(1); j++) {
                    fertilityFile[i, j] = "0";
                }
            }

            for (int i=0; i<islandContent.Length-1; i++) {
                string[] lineContent = islandContent[i].Split(',');
                for (int j=0; j<lineContent.Length; j++) {
                    if (j < fertilityFile.GetLength(0) && i < fertilityFile.GetLength(1)) {
                        // Line index i is the y coordinate and column j is the x coordinate, so
                        // each text row is one y.
                        fertilityFile[j, i] = lineContent[j];
                    }
                }
            }

            for (int i=0; i<fertilityFile.GetLength(0); i++) {
                for (int j=0; j<fertilityFile.GetLength(1); j++) {
                    if (fertilityFile[i, j] != "0") {
                        // A cell is a run of two-character pairs: one letter for the type, then
                        // one digit for the value. Example: "L1" marks land. A fertility letter
                        // followed by 3 and then "L1" sets that type's fertility to 3 and also
                        // marks land. "L0" leaves the tile as no land.
                        for (int charIndex=0; charIndex<fertilityFile[i, j].Length; charIndex+=2) {
                            string type_str = fertilityFile[i, j].Substring(charIndex, 1);
                            int value = int.Parse(fertilityFile[i, j].Substring(charIndex+1, 1));

                            if (type_str == "L") {
                                landMap[i, j] = (value == 1);
                            } else {
                                fertility[Fertility_StringToGoodsType(type_str)][i, j] = value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the list index and always draws a new unique id string, including for id 0.
        /// </summary>
        public void SetMapId(int id) {
            this.islandId = id;
            this.islandIdString = MapManager.GetUniqueId();
        }

        /// <summary>
        /// Random.Range with int bounds excludes the maximum, so dir is 0 to 3 quarter turns.
        /// </summary>
        public void RotateRandom() {
            int dir = Random.Range(0, 4);
            Rotate(dir);
        }

        /// <summary>
        /// Each pass turns the grids a quarter turn: old tile (x, y) moves to (height-1-y, x), and
        /// width and height swap. Example: width 3, height 2; old (0,0) lands at (1,0) in a 2 by 3
        /// grid.
        /// </summary>
        public void Rotate(int dir) {
            for (int count=0; count<dir; count++) {
                int newWidth = this.height;
                int newHeight = this.width;
                MapNode[,] newMap = new MapNode[newWidth, newHeight];
                bool[,] newLandMap = new bool[newWidth, newHeight];
                bool[,] newRoadMap = new bool[newWidth, newHeight];

                for (int i = 0; i < newWidth; i++) {
                    for (int j = 0; j < newHeight; j++) {
                        newMap[i,j] = this.map[j,this.height-1-i];
                        newLandMap[i,j] = this.landMap[j,this.height-1-i];
                        newRoadMap[i,j] = this.roadMap[j,this.height-1-i];
                    }
                }

                // Rotate PortInfo
                switch (this.portInfo.layout) {
                    // Every facing uses the same anchor mapping, (height-y-4, x) with the height
                    // before the swap, then steps the facing once. Example: height 20, port (5,7)
                    // facing Right becomes (9,5) facing Up.
                    case Building.Layout.Right:
                        // Layout.Right => Layout.Up
                        int tmp_x = this.height-this.portInfo.y-4;
                        int tmp_y = this.portInfo.x;
                        this.portInfo.layout = Building.Layout.Up;
                        this.portInfo.x = tmp_x;
                        this.portInfo.y = tmp_y;
                        break;
                    case Building.Layout.Up:
                        // Layout.Up => Layout.Left
                        tmp_x = this.height-this.portInfo.y-4;
                        tmp_y = this.portInfo.x;
                        this.portInfo.layout = Building.Layout.Left;
                        this.portInfo.x = tmp_x;
                        this.portInfo.y = tmp_y;
                        break;
                    case Building.Layout.Left:
                        // Layout.Left => Layout.Down
                        tmp_x = this.height-this.portInfo.y-4;
                        tmp_y = this.portInfo.x;
                        this.portInfo.layout = Building.Layout.Down;
                        this.portInfo.x = tmp_x;
                        this.portInfo.y = tmp_y;
                        break;
                    case Building.Layout.Down:
                        // Layout.Down => Layout.Right
                        tmp_x = this.height-this.portInfo.y-4;
                        tmp_y = this.portInfo.x;
                        this.portInfo.layout = Building.Layout.Right;
                        this.portInfo.x = tmp_x;
                        this.portInfo.y = tmp_y;
                        break;
                }

                // The fields change only after the copies are built, so each pass reads the
                // previous orientation throughout.
                this.width = newWidth;
                this.height = newHeight;
                this.map = newMap;
                this.landMap = newLandMap;
                this.roadMap = newRoadMap;
            }

            // Corners and fertility are rebuilt even when dir is 0. Fertility grids come back
            // zeroed at the new size rather than turned with the other grids.
            corners = new Vector3[] {
                new Vector3(x * 10, y * 10),
                new Vector3(x * 10, (y + height) * 10),
                new Vector3(x * 10, (y + height/2f) * 10),
                new Vector3((x + width) * 10, (y + height) * 10),
                new Vector3((x + width) * 10, y * 10),
                new Vector3((x + width) * 10, (y + height/2f) * 10),
                new Vector3((x + width/2f) * 10, y * 10),
                new Vector3((x + width/2f) * 10, (y + height) * 10)
            };

            fertility = new Dictionary<GoodsType, int[,]>();
            foreach (GoodsType fertilityType in GoodsType.GetFertilityTypes()) {
                fertility[fertilityType] = new int[width, height];
            }
        }

        /// <summary>
        /// The centre in world units: the midpoint of the tile extent times 10, the same result as
        /// GetCenterPos.
        /// </summary>
        public Vector3 GetCenterVector3() {
            return new Vector3(x * 10 + (width / 2f) * 10, y * 10 + (height / 2f) * 10);
        }

        /// <summary>
        /// Replaces any existing grid for this type with zeros sized to the current island.
        /// </summary>
        public void AddNewFertility(GoodsType goodsType) {
            fertility[goodsType] = new int[width, height];
        }

        public PortInfo GetPortInfo() {
            return portInfo;
        }

        /// <summary>
        /// Anchors outside the island are ignored without notice, and the facing is left unchanged.
        /// </summary>
        public void MovePort(Pathfinding.Pos pos) {
            if (pos.x < 0 || pos.y < 0 || pos.x >= this.width || pos.y >= this.height)
                return;

            portInfo.x = pos.x;
            portInfo.y = pos.y;
        }

        /// <summary>
        /// Only the tile origin changes; the local grids are untouched.
        /// </summary>
        public void ModifyOrigin(Pathfinding.Pos pos) {
            this.x = pos.x;
            this.y = pos.y;
        }

        /// <summary>
        /// Round-trips land and fertility through their own text form so SetupMap can crop or pad
        /// them to the new size. SaveFertilityMap ends with a newline, so the split's final empty
        /// string fills the header slot that SetupMap skips. Buildings and roads are cleared in the
        /// process.
        /// </summary>
        public void ModifySize(Pathfinding.Pos pos) {
            string fertilityMapContent = SaveFertilityMap();

            this.width = pos.x;
            this.height = pos.y;

            string[] testFertilityMapContentSplit = fertilityMapContent.Split('\n');

            SetupMap(testFertilityMapContentSplit);
        }

        private GoodsType Fertility_StringToGoodsType(string str) {
            return GoodsType.GetGoodsTypeWithFertilityString(str);
        }

        private string Fertility_GoodsTypeToString(GoodsType goodsType) {
            return goodsType.fertilityString;
        }

        /// <summary>
        /// Builds the cell text that SetupMap reads: type letter plus value for each non-zero
        /// fertility, then "L1" for land, or "0" when nothing applies. Values must stay 0 to 9 to
        /// reload, because SetupMap reads one digit per value.
        /// </summary>
        private string GetFertilitySaveStringAt(int x, int y) {
            string txt = string.Empty;
            foreach (GoodsType fertilityType in GoodsType.GetFertilityTypes()) {
                if (fertility[fertilityType][x, y] != 0) {
                    txt += Fertility_GoodsTypeToString(fertilityType) + fertility[fertilityType][x, y];
                }
            }
            if (landMap[x, y])
                txt += "L1";
            if (txt == string.Empty)
                return "0";
            return txt;
        }

        /// <summary>
        /// Entries are "x.y:" in column-major order; an island without roads yields an empty
        /// string.
        /// </summary>
        private string SaveRoadMap() {
            string txt = string.Empty;
            for (int i=0; i<this.width; i++) {
                for (int j=0; j<this.height; j++) {
                    if (roadMap[i, j]) {
                        txt += i + "." + j + ":";
                    }
                }
            }
            return txt;
        }

        /// <summary>
        /// Writes one line per y, with cells joined by commas and each line ending in a newline.
        /// Trimming the last comma of a line needs a width of at least 1.
        /// </summary>
        private string SaveFertilityMap() {
            string txt = string.Empty;
            for (int j=0; j<this.height; j++) {
                for (int i=0; i<this.width; i++) {
                    txt += GetFertilitySaveStringAt(i, j) + ",";
                }
                txt = txt.Substring(0, txt.Length - 1);
                txt += "\n";
            }
            return txt;
        }

        /// <summary>
        /// Outputs the fertility rows, then the header line. Example for a 2 by 1 island at (3,4)
        /// with only its second tile land: "0,L1\n3,4,2,1," then the port text, the five tokens,
        /// "," and the road text. The '#' between islands is added by the static save methods.
        /// </summary>
        public string Save() {
            string txt = string.Empty;

            txt += SaveFertilityMap();

            txt = txt + (x + "," + y + "," + width + "," + height + "," + portInfo.Save() + "," + 
                        colonizeCost.token1 + "," + colonizeCost.token2 + "," + colonizeCost.token3 + "," + colonizeCost.token4 + "," + colonizeCost.token5);
            txt = txt + "," + SaveRoadMap();
            return txt;
        }

        /// <summary>
        /// Emits one MapEdge per land tile, flagging each side whose neighbour is outside the grid
        /// or not land. The world position is the tile's global corner times 10.
        /// </summary>
        public List<MapEdge> CalcEdges() {
            List<MapEdge> mapEdgeList = new List<MapEdge>();
            for (int i=0; i<this.width; i++) {
                for (int j=0; j<this.height; j++) {
                    if (!HasLand(i, j)) continue;
                
                    bool left = false, right = false, down = false, up = false;
                    if (i-1 < 0)
                        left = true;
                    if (i+1 >= this.width)
                        right = true;
                    if (j-1 < 0)
                        down = true;
                    if (j+1 >= this.height)
                        up = true;
                    if (!HasLand(i-1, j))
                        left = true;
                    if (!HasLand(i+1, j))
                        right = true;
                    if (!HasLand(i, j+1))
                        up = true;
                    if (!HasLand(i, j-1))
                        down = true;

                    mapEdgeList.Add(new MapEdge(this.islandId, new Pathfinding.Pos(i, j), new Vector3((i+(x)) * 10, (j+(y)) * 10), left, right, down, up));
                }
            }
            return mapEdgeList;
        }

        /// <summary>
        /// Tiles outside the grid count as no land, which CalcEdges and CanBuildAt rely on at the
        /// borders.
        /// </summary>
        public bool HasLand(int x, int y) {
            if (x < 0 || x >= this.width || y < 0 || y >= this.height)
                return false;
            return this.landMap[x, y];
        }

        /// <summary>
        /// True whenever a grid exists for the type, even if every value in it is zero.
        /// </summary>
        public bool HasFertility(GoodsType goodsType) {
            return fertility.ContainsKey(goodsType);
        }

        /// <summary>
        /// There is no bounds check here, so callers must pass local coordinates inside the island.
        /// </summary>
        public void AddRoad(int x, int y) {
            roadMap[x, y] = true;
        }

        public void RemRoad(int x, int y) {
            roadMap[x, y] = false;
        }

        /// <summary>
        /// The bounds come from the array itself, so they follow the new sizes after Rotate or
        /// ModifySize.
        /// </summary>
        public bool HasRoadAt_Bool(int x, int y) {
            if (x < 0 || y < 0 || x >= roadMap.GetLength(0) || y >= roadMap.GetLength(1))
                return false;
            return roadMap[x, y];
        }

        public PathNode GetPortPathNode() {
            return this.portPathNode;
        }

        /// <summary>
        /// Computed from portInfo and the island origin, whether or not a port building exists.
        /// </summary>
        public Pathfinding.Pos GetShipPosition_Int() {
            return Building_Port.GetShipPosition_Int(this.portInfo.layout, this.portInfo.x, this.portInfo.y, GetOrigin());
        }

        /// <summary>
        /// Prefers the built port's own ship position; otherwise it derives one from portInfo, the
        /// same way GetShipPosition_Int does.
        /// </summary>
        public Vector3 GetShipPosition() {
            if (this.port != null) {
                return this.port.GetShipPosition();
            }
            return Building_Port.GetShipPosition(this.portInfo.layout, this.portInfo.x, this.portInfo.y, GetOrigin());
        }

        /// <summary>
        /// Asks Building.Build for a port at the stored anchor and facing on this island. The
        /// island counts as colonized only once SetPort stores the port.
        /// </summary>
        public void Colonize() {
            Building.Build(Building.Type.Port, this.portInfo.x, this.portInfo.y, this.portInfo.layout, true, null, false, false, Building_House.Type.Worker, this.islandId, true);
        }

        public Vector3 GetCenterPos() {
            return new Vector3((this.x + this.width / 2f) * 10, (this.y + this.height / 2f) * 10);
        }   

        public Building_Port GetPort() {
            return this.port;
        }

        /// <summary>
        /// Copies the goods held in portInfo into the given port on every call.
        /// </summary>
        public void SetPort(Building_Port port) {
            this.port = port;
            
            for (int i=0; i<this.portInfo.goods.Length; i++) {
                Goods goods = this.portInfo.goods[i];
                port.AddGoods(goods);
            }
        }

        public bool IsIslandColonized() {
            return (port != null);
        }

        public Pathfinding.Pos GetOrigin() {
            return new Pathfinding.Pos(this.x, this.y);
        }

        /// <summary>
        /// Collects empty land tiles and hands them, with landMap, to the red-only overlay, then
        /// redraws the input/output markers.
        /// </summary>
        public void ShowBuildAreaOnlyRed() {
            List<Pathfinding.Pos> buildableNodes = new List<Pathfinding.Pos>();

            for (int i=0; i<this.width; i++) {
                for (int j=0; j<this.height; j++) {
                    if (CanBuildAt(i, j))
                        buildableNodes.Add(new Pathfinding.Pos(i, j));
                }
            }

            Overlay_Building_Area_Manager.ShowOnlyRed(this.islandId, buildableNodes, this.landMap);
            MapManager.ShowInputOutput();
        }

        /// <summary>
        /// Same collection as ShowBuildAreaOnlyRed, but shown with the normal overlay.
        /// </summary>
        public void ShowBuildArea() {
            List<Pathfinding.Pos> buildableNodes = new List<Pathfinding.Pos>();

            for (int i=0; i<this.width; i++) {
                for (int j=0; j<this.height; j++) {
                    if (CanBuildAt(i, j))
                        buildableNodes.Add(new Pathfinding.Pos(i, j));
                }
            }

            Overlay_Building_Area_Manager.Show(this.islandId, buildableNodes, this.landMap);
            MapManager.ShowInputOutput();
        }

        /// <summary>
        /// Overlay_Building_Area_Manager.Hide takes no island argument, and
        /// MapManager.HideBuildArea calls this once per island.
        /// </summary>
        public void HideBuildArea() {
            Overlay_Building_Area_Manager.Hide();
            MapManager.HideInputOutput();
        }

        public int GetMapWidth() {
            return this.width;
        }

        public int GetMapHeight() {
            return this.height;
        }

        /// <summary>
        /// A tile is buildable only if it is inside the grid, is land, and has no building
        /// recorded.
        /// </summary>
        public bool CanBuildAt(int x, int y) {
            if (OutOfBounds(x, y))          return false;
            if (!this.HasLand(x, y))        return false;
            return (this.map[x, y] == null);
        }

        /// <summary>
        /// Overwrites whatever node was at the tile.
        /// </summary>
        public void AddBuildingAt(int x, int y, Building building) {
            map[x, y] = new MapNode(building);
        }

        public void DelBuildingAt(int x, int y) {
            map[x, y] = null;
        }

        /// <summary>
        /// Picks the land graph's vertices in global coordinates. These are every walkable tile
        /// that is a building's special position, plus every walkable tile that is not the middle
        /// of a straight corridor. Example: a straight east-west road of five tiles with nothing
        /// above or below yields only its two end tiles; a T junction adds the junction tile.
        /// </summary>
        private List<Pathfinding.Pos> GetAllNodes() {
            List<Pathfinding.Pos> nodes = new List<Pathfinding.Pos>();
            for (int x=0; x<this.width; x++) {
                for (int y=0; y<this.height; y++) {
                    if (IsWalkable(x, y)) {
                        Pathfinding.Pos globalPos = new Pathfinding.Pos(x + this.x, y + this.y);

                        bool isSpecialPosition = false;
                        // Scans every building instance, on any island, for each walkable tile;
                        // positions are compared globally.
                        foreach(Building building in Building.instanceList) {
                            if (building.IsSpecialPosition(globalPos)) {
                                isSpecialPosition = true;
                                break;
                            }
                        } 

                        if (isSpecialPosition) {
                            nodes.Add(globalPos);
                        } else {
                            // Connection on left and right.
                            if (IsWalkable(x-1, y) && IsWalkable(x+1, y)) {
                                // A tile with walkable neighbours on both sides but none above or
                                // below is a pass-through and gets no vertex.
                                if (!IsWalkable(x, y+1) && !IsWalkable(x, y-1)) {
                                    continue;
                                }
                            }
                            // Connection on up and down.
                            if (IsWalkable(x, y+1) && IsWalkable(x, y-1)) {
                                if (!IsWalkable(x-1, y) && !IsWalkable(x+1, y)) {
                                    continue;
                                }
                            }
                            // Corners, junctions, dead ends and isolated walkable tiles reach this
                            // point.
                            nodes.Add(globalPos);
                        }
                    }
                }
            }
            return nodes;
        }

        /// <summary>
        /// Uses the reduced vertex set from GetAllNodes. con1 to con4 are the nearest vertex to the
        /// left, right, up (y+1) and down (y-1).
        /// </summary>
        public List<Pathfinding.Node> GetAllConnections() {
            return GetAllConnections(GetAllNodes());
        }

        /// <summary>
        /// Each direction walks tile by tile over this island's walkable tiles and stops at the
        /// first vertex it finds. A non-walkable tile or the island edge leaves that connection
        /// null. Example: vertices at x 2 and x 6 on one road row link to each other, since tiles 3
        /// to 5 are walkable but are not vertices. IndexOf is a linear search, so cost grows with
        /// the vertex count times the walk length.
        /// </summary>
        private List<Pathfinding.Node> GetAllConnections(List<Pathfinding.Pos> nodes) {
            List<Pathfinding.Node> refNodes = new List<Pathfinding.Node>();
            foreach (Pathfinding.Pos pos in nodes) {
                Pathfinding.Node refNode = new Pathfinding.Node() { pos = pos };

                Pathfinding.Pos posX = pos;
                posX.x--;
                while (IsWalkable_Global(posX.x, posX.y)) {
                    if (nodes.IndexOf(posX) != -1) {
                        refNode.con1 = posX;
                        break;
                    }
                    posX.x--;
                }

                posX = pos;
                posX.x++;
                while (IsWalkable_Global(posX.x, posX.y)) {
                    if (nodes.IndexOf(posX) != -1) {
                        refNode.con2 = posX;
                        break;
                    }
                    posX.x++;
                }

                posX = pos;
                posX.y++;
                while (IsWalkable_Global(posX.x, posX.y)) {
                    if (nodes.IndexOf(posX) != -1) {
                        refNode.con3 = posX;
                        break;
                    }
                    posX.y++;
                }

                posX = pos;
                posX.y--;
                while (IsWalkable_Global(posX.x, posX.y)) {
                    if (nodes.IndexOf(posX) != -1) {
                        refNode.con4 = posX;
                        break;
                    }
                    posX.y--;
                }

                refNodes.Add(refNode);
            }

            return refNodes;
        }

        /// <summary>
        /// Walkable needs a building whose IsWalkable returns true; empty tiles are never walkable.
        /// </summary>
        private bool IsWalkable(int x, int y) {
            if (OutOfBounds(x, y))
                return false;
            return (map[x, y] != null) && (map[x, y].building.IsWalkable());
        }

        /// <summary>
        /// Converts global to local with this island's origin, so a walk never continues into
        /// another island.
        /// </summary>
        private bool IsWalkable_Global(int x, int y) {
            return IsWalkable(x - this.x, y - this.y);
        }

        public bool OutOfBounds(int x, int y) {
            return (x < 0 || x >= this.width || y < 0 || y >= this.height);
        }

        /// <summary>
        /// Returns null for out-of-range tiles as well as for empty ones.
        /// </summary>
        public Building GetBuildingAt(int x, int y) {
            if (OutOfBounds(x, y) || map[x, y] == null) {
                return null;
            }
            return map[x, y].building;
        }

    }

    /// <summary>
    /// Tile occupancy record holding only the building reference.
    /// </summary>
    public class MapNode {
        public Building building;

        public MapNode(Building building) {
            this.building = building;
        }
    }

    /// <summary>
    /// Islands in islandId order; index access throughout assumes each id matches its position.
    /// </summary>
    private static List<MapSingle> map;
    /// <summary>
    /// Coast tiles of all islands, rebuilt as a whole by CalcEdges.
    /// </summary>
    private static List<MapEdge> mapEdgeList;
    
    /// <summary>
    /// Optional callback that runs once at the end of the next Init and is then cleared.
    /// </summary>
    public static MyUtils.DelVoid FixMapIdStrings; 

    /// <summary>
    /// A land tile of one island, with a flag for each side that faces non-land or the grid edge.
    /// pos is local, and worldPos is in global world units.
    /// </summary>
    public struct MapEdge {
        public bool left, right, down, up;
        public int islandId;
        public Pathfinding.Pos pos;
        public Vector3 worldPos;
        
        public MapEdge(int islandId, Pathfinding.Pos pos, Vector3 worldPos, bool left, bool right, bool down, bool up) {
            this.islandId = islandId;
            this.pos = pos;
            this.worldPos = worldPos;
            this.left = left;
            this.right = right;
            this.down = down;
            this.up = up;
        }
    }

    /// <summary>
    /// Text after the last '#' is ignored, matching the '#' the save methods write after every
    /// island, so a string with no '#' loads no islands. The order matters: each MapSingle takes
    /// its id from map.Count, and the ship graph and edges read the full list.
    /// </summary>
    public static void Init(string levelString) {
        map = new List<MapSingle>();

        string[] mapStrArr = levelString.Split('#');
        for (int i=0; i<mapStrArr.Length-1; i++) {
            map.Add(new MapSingle(mapStrArr[i]));
        }

        // The cached maximum sizes must be recomputed for the new island set.
        Reset_Cached();

        inputOutput = new List<Transform>();

        SetupPathfindingNodes();
        CalcEdges();

        // The callback runs after all islands and ids exist, then is dropped so a later Init does
        // not run it again.
        if (FixMapIdStrings != null)
            FixMapIdStrings();
        FixMapIdStrings = null;
    }

    /// <summary>
    /// -1 marks "not computed"; computed values are world units and never negative, since
    /// GetMaxWidth and GetMaxHeight start from 0.
    /// </summary>
    private static float maxWidthCached = -1f;
    private static float maxHeightCached = -1f;

    /// <summary>
    /// Writes x and y into mapSingle before testing, so the candidate keeps the tried position even
    /// when false is returned. Each existing island gets its own random margin of 9 to 38 tiles,
    /// because Random.Range excludes 30.
    /// </summary>
    public static bool CanPlaceMapSingle(MapSingle mapSingle, int x, int y) {
        mapSingle.x = x;
        mapSingle.y = y;

        int borderMargin = 9;

        int margin = borderMargin;

        foreach (MapSingle island in MapManager.map) {
            // Define randomize margin
            margin = borderMargin + Random.Range(0, 30);

            // boundaries via Rect    
            Rect newIsland = new Rect(mapSingle.x - margin, mapSingle.y - margin, mapSingle.width + margin, mapSingle.height + margin);
            // Both rectangles start margin tiles below and left of the origin, and their size
            // grows by the same margin, so the far edges stay at x + width and y + height.
            // Example: island x 10, width 5, margin 9 spans 1 to 15.
            Rect currIsland = new Rect(island.x - margin, island.y - margin, island.width + margin, island.height + margin);

            if (newIsland.Overlaps(currIsland) || currIsland.Overlaps(newIsland)) {
                return false;
            }

            Pathfinding.Pos newMapMin = new Pathfinding.Pos(mapSingle.x, mapSingle.y);
            Pathfinding.Pos currMapMin = new Pathfinding.Pos(island.x, island.y);
            Pathfinding.Pos newMapMax = new Pathfinding.Pos(mapSingle.x + mapSingle.width, mapSingle.y + mapSingle.height);
            Pathfinding.Pos currMapMax = new Pathfinding.Pos(island.x + island.width, island.y + island.height);

            // The four checks reject placement when either island's min or max corner lies inside
            // or on the other island's bounds.
            if (newMapMin.x >= currMapMin.x && newMapMin.y >= currMapMin.y && newMapMin.x <= currMapMax.x && newMapMin.y <= currMapMax.y)
                return false;
            
            if (currMapMin.x >= newMapMin.x && currMapMin.y >= newMapMin.y && currMapMin.x <= newMapMax.x && currMapMin.y <= newMapMax.y)
                return false;

            if (newMapMax.x >= currMapMin.x && newMapMax.y >= currMapMin.y && newMapMax.x <= currMapMax.x && newMapMax.y <= currMapMax.y)
                return false;

            if (currMapMax.x >= newMapMin.x && currMapMax.y >= newMapMin.y && currMapMax.x <= newMapMax.x && currMapMax.y <= newMapMax.y)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the first island whose rectangle contains the global tile.
    /// </summary>
    public static bool TryGetPositionInfoGlobal(int x, int y, out PositionInfo positionInfo) {
        foreach (MapSingle mapSingle in map) {
            Pathfinding.Pos islandOrigin = mapSingle.GetOrigin();
            if (x >= islandOrigin.x && y >= islandOrigin.y && x < islandOrigin.x + mapSingle.width && y < islandOrigin.y + mapSingle.height) {
                positionInfo = new PositionInfo(mapSingle.islandId, x, y, x - islandOrigin.x, y - islandOrigin.y);
                return true;
            }
        }
        // On a miss, islandId is 0 and local equals global, so callers must check the return
        // value.
        positionInfo = new PositionInfo(0, x, y, x, y);
        return false;
    }

    public static bool ExistsMapSingleFromIdString(string islandIdString) {
        return (GetMapSingleFromIdString(islandIdString) != null);
    }

    /// <summary>
    /// Linear scan that logs and returns null when no island has the id.
    /// </summary>
    public static MapSingle GetMapSingleFromIdString(string islandIdString) {
        foreach (MapSingle islandSingle in map) {
            if (islandSingle.islandIdString == islandIdString) {
                return islandSingle;
            }
        }

        Debug.Log("GetMapSingleFromIdString(" + islandIdString + ");");
        return null;
    }

    public static string GetIslandIdStringFromId(int islandId) {
        return map[islandId].islandIdString;
    }

    /// <summary>
    /// Returns 0 after logging when no island matches, which is the same value as island 0.
    /// </summary>
    public static int GetIslandIdFromIdString(string islandIdString) {
        foreach (MapSingle islandSingle in map) {
            if (islandSingle.islandIdString == islandIdString) {
                return islandSingle.islandId;
            }
        }

        Debug.Log("GetIslandIfFromIdString(" + islandIdString + ");");
        return 0;
    }

    /// <summary>
    /// Draws new ids until no loaded island holds one; isUnique is true only after a pass
    /// finds no match.
    /// </summary>
    public static string GetUniqueId() {
        // With no islands loaded, the first draw is accepted.
        string idString = MyUtils.GetIdStringLong();
        bool isUnique = true;
        do {
            isUnique = true;
            foreach (MapSingle mapSingle in map) {
                if (mapSingle.islandIdString == idString) {
                    isUnique = false;
                    idString = MyUtils.GetIdStringLong();
                    break;
                }
            }
        } while (!isUnique);
        return idString;
    }

    /// <summary>
    /// Loads the map string of the current scenario.
    /// </summary>
    public static void Init() {
        Init(Scenario_Info.map);
    }

    /// <summary>
    /// Gives every island a zeroed grid for the type, replacing any existing one.
    /// </summary>
    public static void AddNewFertility(GoodsType goodsType) {
        foreach (MapSingle mapSingle in map) {
            mapSingle.AddNewFertility(goodsType);
        }
    }

    /// <summary>
    /// Only the coast edges are recomputed; the ship graph built in Init is left as it was.
    /// </summary>
    public static void AddMap(MapSingle mapSingle) {
        map.Add(mapSingle);

        CalcEdges();
    }

    /// <summary>
    /// Keeps island 0 and removes index 1 repeatedly, letting the rest shift down, until only one
    /// island remains.
    /// </summary>
    public static void ClearMapExceptFirst() {
        while (map.Count >= 2) {
            map.RemoveAt(1);
        }

        CalcEdges();
    }

    public static void ClearMap() {
        map.Clear();

        CalcEdges();
    }

    public static Structs.TokenCost GetColonizeCost(int islandId) {
        return map[islandId].colonizeCost;
    }

    public static MapSingle.PortInfo GetPortInfo(int islandId) {
        return map[islandId].GetPortInfo();
    }

    public static void AddRoad(int x, int y, int islandId) {
        map[islandId].AddRoad(x, y);
    }

    public static void RemRoad(int x, int y, int islandId) {
        map[islandId].RemRoad(x, y);
    }

    public static bool HasRoadAt_Bool(int x, int y, int islandId) {
        return map[islandId].HasRoadAt_Bool(x, y);
    }

    public static List<MapEdge> GetMapEdgetList() {
        return mapEdgeList;
    }

    /// <summary>
    /// Clears and refills the edge list from every island; an empty map gives an empty list.
    /// </summary>
    public static void CalcEdges() {
        mapEdgeList = new List<MapEdge>();
        foreach(MapSingle mapSingle in map) {
            mapEdgeList.AddRange(mapSingle.CalcEdges());
        }
    }

    /// <summary>
    /// Produces the text that Init reads: each island's Save followed by '#'.
    /// </summary>
    public static string Scenario_SaveMap() {
        string txt = string.Empty;
        foreach (MapSingle mapSingle in map) {
            txt += mapSingle.Save() + "#";
        }
        return txt;
    }

    /// <summary>
    /// Writes the same text to Resources/Levels/&lt;scenario name&gt;.txt under
    /// Application.dataPath, overwriting any existing file.
    /// </summary>
    public static void SaveLevel() {
        string d = Application.dataPath + "/Resources/Levels/";
        string fileName = d + Scenario.name + ".txt";
        string txt = string.Empty;
        foreach (MapSingle mapSingle in map) {
            txt += mapSingle.Save() + "#";
        }
        System.IO.File.WriteAllText(fileName, txt);
        Debug.Log("Saved!");
    }

    /// <summary>
    /// Returns 0 outside the island or when the type has no grid; islandId itself must be valid.
    /// </summary>
    public static int GetFertilityAt(int islandId, int x, int y, GoodsType goodsType) {
        if (map[islandId].OutOfBounds(x, y)) {
            return 0;
        }
        if (!HasFertility(islandId, goodsType))
            return 0;
        return GetFertilityMap(islandId, goodsType)[x, y];
    }

    public static bool HasFertility(int islandId, GoodsType goodsType) {
        return map[islandId].HasFertility(goodsType);
    }

    /// <summary>
    /// Returns the live array, so writes to it change the island.
    /// </summary>
    public static int[,] GetFertilityMap(int islandId, GoodsType goodsType) {
        return map[islandId].fertility[goodsType];
    }

    public static bool[,] GetLandMap(int islandId) {
        return map[islandId].landMap;
    }

    public static bool[,] GetRoadMap(int islandId) {
        return map[islandId].roadMap;
    }

    /// <summary>
    /// Step of the ship lattice, in tiles.
    /// </summary>
    private const int SHIP_SPACING = 5;
    /// <summary>
    /// Link radius from a port's ship node to lattice nodes, as measured by PathNode.GetDistance.
    /// </summary>
    private const float SPACING_MAX_DISTANCE = 75f;

    /// <summary>
    /// Lays a ship grid every SHIP_SPACING tiles from (0,0) to two spacings past the far edge of
    /// the furthest island, so a port facing out beyond it still has water nodes near its ship.
    /// A point is kept only if it and the eight points 2 tiles away lie outside every island
    /// rectangle.
    /// </summary>
    private static void SetupPathfindingNodes() {
        // Each run creates a fresh Pathfinding instance that replaces GameState.ShipPathfinding.
        Pathfinding pathFinding = new Pathfinding(false);
        GameState.ShipPathfinding = pathFinding;

        // Test each generic node for a valid placement
        int maxWidth = GetMaxWidth() + 2 * SHIP_SPACING;
        int maxHeight = GetMaxHeight() + 2 * SHIP_SPACING;
        // Indexed by raw tile coordinates; only multiples of SHIP_SPACING are ever filled.
        PathNode[,] arrNodes = new PathNode[maxWidth, maxHeight];
        List<Pathfinding.Pos> generatedNodes = new List<Pathfinding.Pos>();
        for (int x=0; x<maxWidth; x+=SHIP_SPACING) {
            for (int y=0; y<maxHeight; y+=SHIP_SPACING) {
                // Check if is not inside island
                if (!IsPositionInsideIsland(x, y)) {
                    // Example: lattice point (10,10) is kept only if it and the eight points at
                    // offsets of 2, from (8,8) to (12,12), lie outside every island.
                    int SPACING = 2;
                    if (!IsPositionInsideIsland(x - SPACING, y) && !IsPositionInsideIsland(x + SPACING, y) &&
                        !IsPositionInsideIsland(x, y + SPACING) && !IsPositionInsideIsland(x, y - SPACING) &&
                        !IsPositionInsideIsland(x - SPACING, y - SPACING) && !IsPositionInsideIsland(x - SPACING, y + SPACING) &&
                        !IsPositionInsideIsland(x + SPACING, y - SPACING) && !IsPositionInsideIsland(x + SPACING, y + SPACING)) {
                        arrNodes[x, y] = pathFinding.AddNode_Instance(x, y);
                        generatedNodes.Add(new Pathfinding.Pos(x, y));
                    }
                }
            }
        }
        // Next setup valid connection to the others nodes
        for (int x=0; x<maxWidth; x+=SHIP_SPACING) {
            for (int y=0; y<maxHeight; y+=SHIP_SPACING) {
                PathNode pathNode = arrNodes[x, y];
                if (pathNode != null) {
                    // Each kept point links to its kept neighbours one step away; both points of a
                    // pair visit each other, so each pair gets a call from both ends.
                    if (x-SHIP_SPACING >= 0 && arrNodes[x-SHIP_SPACING, y] != null) {
                        pathNode.AddConnection(arrNodes[x-SHIP_SPACING, y], true);
                    }
                    if (x+SHIP_SPACING < maxWidth && arrNodes[x+SHIP_SPACING, y] != null) {
                        pathNode.AddConnection(arrNodes[x+SHIP_SPACING, y], true);
                    }
                    if (y+SHIP_SPACING < maxHeight && arrNodes[x, y+SHIP_SPACING] != null) {
                        pathNode.AddConnection(arrNodes[x, y+SHIP_SPACING], true);
                    }
                    if (y-SHIP_SPACING >= 0 && arrNodes[x, y-SHIP_SPACING] != null) {
                        pathNode.AddConnection(arrNodes[x, y-SHIP_SPACING], true);
                    }
                }
            }
        }

        // First create the anchor points for the ports
        foreach (MapSingle mapSingle in map) {
            // Each island gets its own node at the integer ship position, placed in the world by
            // GetShipPosition.
            Pathfinding.Pos portPos = mapSingle.GetShipPosition_Int();
            PathNode portNode = pathFinding.AddNode_Instance(portPos.x, portPos.y);
            mapSingle.portPathNode = portNode;
            portNode.vector = mapSingle.GetShipPosition();
            // Then link to nearby nodes
            foreach (Pathfinding.Pos generatedNodePos in generatedNodes) {
                // Only distance decides which lattice nodes get linked to the port node.
                if (portNode.GetDistance(arrNodes[generatedNodePos.x, generatedNodePos.y]) < SPACING_MAX_DISTANCE) {
                    portNode.AddConnection(arrNodes[generatedNodePos.x, generatedNodePos.y], true);
                }
            }
        }
    }

    public static PathNode GetPortPathNode(int islandId) {
        return map[islandId].portPathNode;
    }

    /// <summary>
    /// Tests island rectangles rather than landMap, so non-land tiles within an island's bounds
    /// still count as inside.
    /// </summary>
    public static bool IsPositionInsideIsland(int x, int y) {
        foreach (MapSingle mapSingle in map) {
            if (x >= mapSingle.x && x < mapSingle.x + mapSingle.width && y >= mapSingle.y && y < mapSingle.y + mapSingle.height) {
                return true;
            }
        }
        return false;
    }

    public static void Reset_Cached() {
        MapManager.maxWidthCached = -1;
        MapManager.maxHeightCached = -1;
    }

    /// <summary>
    /// Example: a furthest island edge at tile 120 gives 1200. Only Reset_Cached clears the cached
    /// value.
    /// </summary>
    public static float GetMaxWidthCached() {
        if (MapManager.maxWidthCached == -1)
            MapManager.maxWidthCached = GetMaxWidth() * 10;
        return MapManager.maxWidthCached;
    }

    public static float GetMaxHeightCached() {
        if (MapManager.maxHeightCached == -1)
            MapManager.maxHeightCached = GetMaxHeight() * 10;
        return MapManager.maxHeightCached;
    }

    /// <summary>
    /// The furthest x + width over all islands, or 0 when there are none.
    /// </summary>
    public static int GetMaxWidth() {
        int width = 0;
        foreach (MapSingle mapSingle in map) {
            if (mapSingle.x + mapSingle.width > width) {
                width = mapSingle.x + mapSingle.width;
            }
        }
        return width;
    }

    public static int GetMaxHeight() {
        int height = 0;
        foreach (MapSingle mapSingle in map) {
            if (mapSingle.y + mapSingle.height > height) {
                height = mapSingle.y + mapSingle.height;
            }
        }
        return height;
    }

    public static int GetColonyCount() {
        int count = 0;
        foreach(MapSingle mapSingle in map) {
            if (mapSingle.IsIslandColonized()) {
                count++;
            }
        }
        return count;
    }

    public static void Colonize(int islandId) {
        MapSingle mapSingle = map[islandId];
        mapSingle.Colonize();
    }

    public static bool IsIslandColonized(int islandId) {
        return map[islandId].IsIslandColonized();
    }

    public static bool IsIslandColonized(string islandIdString) {
        return GetMapSingleFromIdString(islandIdString).IsIslandColonized();
    }

    /// <summary>
    /// Picks the island whose corner point is closest to camPos, checking all eight points of every
    /// island; on a tie the earlier point wins. It needs at least one island, because it starts
    /// from map[0].
    /// </summary>
    public static int GetActiveIsland(Vector3 camPos) {
        int islandId = 0, islandsCount = map.Count;
        Vector3 disPos = map[0].corners[0];

        for (int i=0; i<islandsCount; i++) {
            foreach(Vector3 pos in map[i].corners){
                if (Vector3.Distance(camPos, pos) < Vector3.Distance(camPos, disPos)) {
                    islandId = i;
                    disPos = pos;
                }
            }   
        }

        return islandId;
    }

    public static List<MapSingle> GetMap() {
        return MapManager.map;
    }

    public static void SetPort(int islandId, Building_Port port) {
        map[islandId].SetPort(port);
    }

    public static Building_Port GetPort(int islandId) {
        return map[islandId].GetPort();
    }

    public static int GetIslandCount() {
        return map.Count;
    }

    public static Vector3 GetCenterPos(int islandId) {
        return map[islandId].GetCenterPos();
    }

    /// <summary>
    /// -1 means the active island from GameState.
    /// </summary>
    public static Pathfinding.Pos GetOrigin(int mapId=-1) {
        if (mapId == -1)
            mapId = GameState.activeIslandId;

        return map[mapId].GetOrigin();
    }

    /// <summary>
    /// Throws NullReferenceException when the id string matches no island, since the lookup returns
    /// null.
    /// </summary>
    public static Pathfinding.Pos GetOrigin(string mapIdString) {
        return GetMapSingleFromIdString(mapIdString).GetOrigin();
    }

    /// <summary>
    /// Marker transforms spawned by ShowInputOutput. Init creates the list, and it must exist
    /// before Show or Hide is called.
    /// </summary>
    public static List<Transform> inputOutput;

    /// <summary>
    /// Harvester recipes in Crafter mode show the fertility overlay for the recipe's type together
    /// with the red-only area. Every other case hides fertility and shows the normal area.
    /// </summary>
    public static void ShowBuildArea(GameHandler.BuildMode buildMode, Crafting.Recipe recipe) {
        if (buildMode == GameHandler.BuildMode.Crafter && recipe.IsHarvester()) {
            // Show Fertility
            Fertility_Visual_Manager.Show(recipe.fertilityType);
            foreach (MapSingle mapSingle in map) {
                mapSingle.ShowBuildAreaOnlyRed();
            }
        } else {
            Fertility_Visual_Manager.Hide();
            foreach (MapSingle mapSingle in map) {
                mapSingle.ShowBuildArea();
            }
        }
    }

    public static void HideBuildArea() {
        foreach (MapSingle mapSingle in map) {
            mapSingle.HideBuildArea();
        }
        Fertility_Visual_Manager.Hide();
    }

    /// <summary>
    /// Clears the old markers first so repeated calls do not stack them. It then spawns one marker
    /// per special position of every building on every island.
    /// </summary>
    public static void ShowInputOutput() {
        // Show Inputs Outputs
        MapManager.HideInputOutput();
        foreach (Building building in Building.instanceList) {
            List<SpecialPosition> specialPositions = building.GetSpecialPositions();
            foreach (SpecialPosition specialPosition in specialPositions) {
                Transform ioReference = Object.Instantiate(Resource_Loader.Load("pfInputOutput", null)) as Transform;
                ioReference.position = specialPosition.GetWorldVectorInsideHalf();

                SpriteAnimator spriteAnim = ioReference.Find("Sprite").GetComponent<SpriteAnimator>();
                switch (specialPosition.type) {
                    case SpecialPosition.Type.Input:
                        spriteAnim.Setup(SpriteHolder.i.sInput, 10);
                        break;
                    case SpecialPosition.Type.Output:
                        spriteAnim.Setup(SpriteHolder.i.sOutput, 10);
                        break;

                    // The sprite is set only for these three types.
                    case SpecialPosition.Type.None:
                        spriteAnim.Setup(SpriteHolder.i.sInputOutput, 10);
                        break;
                }

                ioReference.localEulerAngles = specialPosition.GetRotationEulerVector();
                inputOutput.Add(ioReference);
            }
        }
    }

    /// <summary>
    /// Destroys the GameObjects and empties the list, so a second call does nothing.
    /// </summary>
    public static void HideInputOutput() {
        foreach (Transform ioReference in inputOutput) {
            Object.Destroy(ioReference.gameObject);
        }
        inputOutput.Clear();
    }

    public static int GetMapWidth(int islandId=0) {
        return map[islandId].GetMapWidth();
    }

    public static int GetMapHeight(int islandId=0) {
        return map[islandId].GetMapHeight();
    }

    /// <summary>
    /// -1 selects the active island, as in GetOrigin.
    /// </summary>
    public static bool CanBuildAt(int x, int y, int mapId) {
        if (mapId == -1)
            mapId = GameState.activeIslandId;

        return map[mapId].CanBuildAt(x, y);
    }

    public static void AddBuildingAt(int x, int y, Building building, int mapId) {
        if (mapId == -1)
            mapId = GameState.activeIslandId;

        map[mapId].AddBuildingAt(x, y, building);
    }

    public static void DelBuildingAt(int x, int y, int mapId) {
        if (mapId == -1)
            mapId = GameState.activeIslandId;

        map[mapId].DelBuildingAt(x, y);
    }

    /// <summary>
    /// Concatenates each island's vertices; links never cross islands, because every walk stays on
    /// one island.
    /// </summary>
    public static List<Pathfinding.Node> GetAllConnections() {
        List<Pathfinding.Node> refNodes = new List<Pathfinding.Node>();
        foreach(MapSingle mapSingle in map) {
            foreach(Pathfinding.Node refNode in mapSingle.GetAllConnections()) {
                refNodes.Add(refNode);
            }
        }
        return refNodes;
    }

    /// <summary>
    /// Clears the whole land graph first, then rebuilds it.
    /// </summary>
    public static void RebuildPathfinding() {
        Pathfinding.ClearPathfinding();
        RefreshPathfinding();
    }

    /// <summary>
    /// Needs two passes: the first creates every vertex and strips its old links, so the second can
    /// find any target with GetNodeAt. Listeners of Pathfinding_Refresh are notified once all links
    /// are in place.
    /// </summary>
    public static void RefreshPathfinding() {
        Pathfinding.ClearCache();

        List<Pathfinding.Node> refNodes = GetAllConnections();

        // Reset
        foreach (Pathfinding.Node refNode in refNodes) {
            PathNode pNode = Pathfinding.AddNode(refNode.pos.x, refNode.pos.y);
            pNode.DelAllConnections();
        }

        foreach (Pathfinding.Node refNode in refNodes) {
            PathNode pNode = Pathfinding.GetNodeAt(refNode.pos.x, refNode.pos.y);
            if (refNode.con1 != null) pNode.AddConnection(Pathfinding.GetNodeAt(refNode.con1.Value.x, refNode.con1.Value.y));
            if (refNode.con2 != null) pNode.AddConnection(Pathfinding.GetNodeAt(refNode.con2.Value.x, refNode.con2.Value.y));
            if (refNode.con3 != null) pNode.AddConnection(Pathfinding.GetNodeAt(refNode.con3.Value.x, refNode.con3.Value.y));
            if (refNode.con4 != null) pNode.AddConnection(Pathfinding.GetNodeAt(refNode.con4.Value.x, refNode.con4.Value.y));
        }

        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Pathfinding_Refresh);
    }

    /// <summary>
    /// Finds the island that holds the global tile, then reads its local grid; returns null when no
    /// island covers the tile.
    /// </summary>
    public static Building GetBuildingAtGlobal(int x, int y) {
        PositionInfo positionInfo;
        if (MapManager.TryGetPositionInfoGlobal(x, y, out positionInfo)) {
            return map[positionInfo.islandId].GetBuildingAt(positionInfo.localX, positionInfo.localY);
        }
        return null;
    }

    public static Building GetBuildingAt(int x, int y, int islandId) {
        return map[islandId].GetBuildingAt(x, y);
    }

    /// <summary>
    /// Converts global to local using the island's origin.
    /// </summary>
    public static bool HasRoadAt_Global(int x, int y, int islandId) {
        Pathfinding.Pos origin = GetOrigin(islandId);
        return HasRoadAt(x - origin.x, y - origin.y, islandId);
    }

    /// <summary>
    /// Tests the building grid for a Building_Road, not roadMap.
    /// </summary>
    public static bool HasRoadAt(int x, int y, int islandId) {
        if (map[islandId].GetBuildingAt(x, y) != null) {
            return (map[islandId].GetBuildingAt(x, y) is Building_Road);
        }
        return false;
    }

    /// <summary>
    /// x and y are local to islandId and are shifted by its origin to match the global special
    /// positions; only buildings on that island are checked. The out list is always created, and it
    /// is empty when false is returned.
    /// </summary>
    public static bool IsInputOrOutput(int x, int y, int islandId, out List<SpecialPosition> retSpecialPositions) {
        retSpecialPositions = new List<SpecialPosition>();
        foreach (Building building in Building.instanceList) {
            if (building.islandId != islandId) {
                continue;
            }
            Pathfinding.Pos origin = GetOrigin(islandId);
            List<SpecialPosition> specialPositions = building.GetSpecialPositions();
            foreach (SpecialPosition specialPosition in specialPositions) {
                if (specialPosition.pos.x == x + origin.x && specialPosition.pos.y == y + origin.y) {
                    retSpecialPositions.Add(specialPosition);
                }
            }
        }
        return (retSpecialPositions.Count > 0);
    }

}
