/*
 * Builds one mesh of textured quads along a map section's edges. Init defines three pixel
 * rectangles on a 32x32 tileset and normalizes their corners into presetUV. It then calls
 * AddGeneric for every edge whose down flag is set, and UpdateMesh copies the vertex, UV and
 * triangle lists into the mesh. AddGeneric appends to those shared lists and uses index to find
 * each new quad's slots, so the lists must exist before any quad is added and UpdateMesh must
 * follow the last one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tile_EdgeSquare : MonoBehaviour {
    Mesh mesh;

    List<Vector3> vertices;
    List<Vector2> uvs;
    List<int> triangles;

    /// <summary>
    /// Count of quads added so far; quad n owns vertices 4n to 4n+3 and triangle entries 6n to
    /// 6n+5.
    /// </summary>
    int index;

    public UVVectors[] UVList;

    private Vector2[] presetUV;
    public Vector2 UVTextureSize = new Vector2(1, 1);

    public Tile_EdgeSquare() {

    }

    public void Init(MapManager.MapSingle mapSingle) {

        UVTextureSize = new Vector2(32, 32);

        List<UVVectors> list = new List<UVVectors>();

        // Pixel y values are written as 32 minus a row counted from the top, so this rectangle
        // spans x 0 to 1 and y 2 to 8.
        list.Add(
            new UVVectors(
                new Vector2(0+0, 32-24),
                new Vector2(0+0, 32-30),
                new Vector2(0+1, 32-30),
                new Vector2(0+1, 32-24)
           )
        );

        list.Add(
            new UVVectors(
                new Vector2(24+0, 32-31),
                new Vector2(24+0, 32-32),
                new Vector2(24+6, 32-32),
                new Vector2(24+6, 32-31)
           )
        );

        list.Add(
            new UVVectors(
                new Vector2(0+0, 32-0),
                new Vector2(0+0, 32-1),
                new Vector2(0+1, 32-1),
                new Vector2(0+1,32-0)
           )
        );

        UVList = list.ToArray();

        // Generate Mesh
        var meshFilter = gameObject.GetComponent<MeshFilter>();
        if (meshFilter == null)
            meshFilter = gameObject.AddComponent<MeshFilter>();
        if (gameObject.GetComponent<MeshRenderer>() == null)
            gameObject.AddComponent<MeshRenderer>();
        mesh = new Mesh();

        vertices = new List<Vector3>();
        uvs = new List<Vector2>();
        triangles = new List<int>();

        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();

        mesh.RecalculateNormals();

        // Each UVList entry becomes four corners divided by the texture size; for example the
        // third entry's (1, 31) becomes (0.03125, 0.96875).
        presetUV = new Vector2[4*UVList.Length];
        for (int i=0;i<UVList.Length;i++) {
            presetUV[4*i+0] = new Vector2(UVList[i].Vector_1.x/UVTextureSize.x, UVList[i].Vector_1.y/UVTextureSize.y);
            presetUV[4*i+1] = new Vector2(UVList[i].Vector_2.x/UVTextureSize.x, UVList[i].Vector_2.y/UVTextureSize.y);
            presetUV[4*i+2] = new Vector2(UVList[i].Vector_3.x/UVTextureSize.x, UVList[i].Vector_3.y/UVTextureSize.y);
            presetUV[4*i+3] = new Vector2(UVList[i].Vector_4.x/UVTextureSize.x, UVList[i].Vector_4.y/UVTextureSize.y);
        }

        GetComponent<MeshFilter>().mesh = mesh;
        GetComponent<MeshRenderer>().material = (Material) Resource_Loader.Load("Materials/TileSet/Edge_Tileset");
        GetComponent<MeshRenderer>().sortingLayerName = "Background";
        GetComponent<MeshRenderer>().sortingOrder = -6;

        // Half-extent of each quad, so the quads added below are 10 by 10 units.
        Vector3 baseDir = new Vector3(5,5);
        foreach (MapManager.MapEdge edge in mapSingle.CalcEdges()) {
            if (edge.down) {
                // Position is taken relative to this object's position and shifted 10 units down,
                // with rotation 0 and the third UV rectangle.
                AddGeneric( - transform.position + edge.worldPos + new Vector3(0,-10), 0, 2, baseDir, true);
            }
        }

        UpdateMesh();
    }

    /// <summary>
    /// In the skewed case the corners are pos plus the rotated (-x,y), (-x,-y), (x,-y) and (x,y) of
    /// baseDir; otherwise baseDir itself is rotated by -270, -180, -90 and 0 degrees. With baseDir
    /// (5,5) and rot 0, both give (-5,5), (-5,-5), (5,-5) and (5,5).
    /// </summary>
    private void AddGeneric(Vector3 pos, float rot, int material, Vector3 baseDir, bool skewed) {

        // These placeholders grow the lists so the indexed writes below stay in range.
        for (int i=0;i<4;i++) {
            vertices.Add(Vector3.zero);
        }

        for (int i=0;i<4;i++) {
            uvs.Add(Vector2.zero);
        }

        for (int i=0;i<6;i++) {
            triangles.Add(0);
        }

        int vIndex = index * 4;

        int vIndex0 = vIndex + 0;
        int vIndex1 = vIndex + 1;
        int vIndex2 = vIndex + 2;
        int vIndex3 = vIndex + 3;

        Vector3 v0, v1, v2, v3;

        if (skewed) {
            v0 = pos + Quaternion.Euler(0,0,rot) * new Vector3(-baseDir.x, baseDir.y);
            v1 = pos + Quaternion.Euler(0,0,rot) * new Vector3(-baseDir.x, -baseDir.y);
            v2 = pos + Quaternion.Euler(0,0,rot) * new Vector3(baseDir.x, -baseDir.y);
            v3 = pos + Quaternion.Euler(0,0,rot) * baseDir;
        } else {
            v2 = pos + Quaternion.Euler(0, 0, rot - 90f) * baseDir;
            v1 = pos + Quaternion.Euler(0, 0, rot - 180f) * baseDir;
            v0 = pos + Quaternion.Euler(0, 0, rot - 270f) * baseDir;
            v3 = pos + Quaternion.Euler(0, 0, rot +  0f) * baseDir;
        }

        vertices[vIndex0] = v0;
        vertices[vIndex1] = v1;
        vertices[vIndex2] = v2;
        vertices[vIndex3] = v3;

        uvs[vIndex0] = presetUV[material * 4 + 0];
        uvs[vIndex1] = presetUV[material * 4 + 1];
        uvs[vIndex2] = presetUV[material * 4 + 2];
        uvs[vIndex3] = presetUV[material * 4 + 3];

        int tIndex = index * 6;

        // Triangles (v1,v0,v3) and (v1,v3,v2) run clockwise with x right and y up, which Unity
        // renders as the front face.
        triangles[tIndex + 0] = vIndex1;
        triangles[tIndex + 1] = vIndex0;
        triangles[tIndex + 2] = vIndex3;

        triangles[tIndex + 3] = vIndex1;
        triangles[tIndex + 4] = vIndex3;
        triangles[tIndex + 5] = vIndex2;

        index++;
    }

    public void UpdateMesh() {
        // Vertices are set before triangles so the new indices never point past the mesh's vertex
        // count.
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();
    }
}
