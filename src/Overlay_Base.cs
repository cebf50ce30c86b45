using UnityEngine;

/// <summary>
/// One mesh of 10x10 quads, one per map cell, cell (x,y) centred on local (x*10, y*10). Each quad
/// shows one UVList rect of the material's atlas. Subclasses fill UVTextureSize and UVList, then
/// call base.Start.
/// </summary>
public abstract class Overlay_Base : MonoBehaviour {

    public delegate int GetInt();

    public GetInt GetMapWidth;
    public GetInt GetMapHeight;
    public MyUtils.DelVoid OnStartFunc;

    public UVVectors[] UVList;
    public Vector2 UVTextureSize = new Vector2(1, 1);

    public int width;
    public int height;

    private Mesh mesh;
    private Vector2[] uvs;
    private Vector2[] presetUV;
    private bool uvsChanged;

    public abstract void ReInit();

    /// <summary>
    /// Rebuilds the mesh at the map's current size, every cell on the first rect.
    /// </summary>
    protected virtual void Start() {
        width = GetMapWidth();
        height = GetMapHeight();

        if (gameObject.GetComponent<MeshFilter>() == null)
            gameObject.AddComponent<MeshFilter>();
        if (gameObject.GetComponent<MeshRenderer>() == null)
            gameObject.AddComponent<MeshRenderer>();

        // Entry k fills slots 4k..4k+3 as normalized UVs, in the corner order of the quads below.
        presetUV = new Vector2[4*UVList.Length];
        for (int i=0;i<UVList.Length;i++) {
            presetUV[4*i+0] = new Vector2(UVList[i].Vector_1.x/UVTextureSize.x, UVList[i].Vector_1.y/UVTextureSize.y);
            presetUV[4*i+1] = new Vector2(UVList[i].Vector_2.x/UVTextureSize.x, UVList[i].Vector_2.y/UVTextureSize.y);
            presetUV[4*i+2] = new Vector2(UVList[i].Vector_3.x/UVTextureSize.x, UVList[i].Vector_3.y/UVTextureSize.y);
            presetUV[4*i+3] = new Vector2(UVList[i].Vector_4.x/UVTextureSize.x, UVList[i].Vector_4.y/UVTextureSize.y);
        }

        Vector3[] vertices = new Vector3[4 * width * height];
        uvs = new Vector2[4 * width * height];
        int[] triangles = new int[6 * width * height];

        for (int x=0;x<width;x++) {
            for (int y=0;y<height;y++) {
                int index = x * height + y;
                int vIndex = index * 4;
                int tIndex = index * 6;
                Vector3 pos = new Vector3(x * 10, y * 10);

                // Top-left, bottom-left, bottom-right, top-right, as in UVVectors.
                vertices[vIndex + 0] = pos + new Vector3(-5, 5);
                vertices[vIndex + 1] = pos + new Vector3(-5, -5);
                vertices[vIndex + 2] = pos + new Vector3(5, -5);
                vertices[vIndex + 3] = pos + new Vector3(5, 5);

                for (int i=0;i<4;i++) {
                    uvs[vIndex + i] = presetUV[i];
                }

                // Clockwise as seen from the camera, so Unity draws the front face.
                triangles[tIndex + 0] = vIndex + 1;
                triangles[tIndex + 1] = vIndex + 0;
                triangles[tIndex + 2] = vIndex + 3;

                triangles[tIndex + 3] = vIndex + 1;
                triangles[tIndex + 4] = vIndex + 3;
                triangles[tIndex + 5] = vIndex + 2;
            }
        }

        mesh = new Mesh();
        // Vertices are set before triangles so that every triangle index refers to an existing
        // vertex when Unity checks it.
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uvs;
        mesh.RecalculateNormals();
        GetComponent<MeshFilter>().mesh = mesh;
        uvsChanged = false;

        if (OnStartFunc != null) OnStartFunc();
    }

    public void SetMaterial(Material material) {
        GetComponent<MeshRenderer>().material = material;
    }

    /// <summary>
    /// The mesh takes the new UVs at the end of the frame, once for all the cells set in it.
    /// Before Start has built the mesh there is nothing to set: a subclass's Start paints its
    /// cells itself (the ground is repainted on the first tick, before its own Start).
    /// </summary>
    public void SetUV(int x, int y, int uvIndex) {
        if (uvs == null) return;
        int vIndex = (x * height + y) * 4;
        for (int i=0;i<4;i++) {
            uvs[vIndex + i] = presetUV[uvIndex * 4 + i];
        }
        uvsChanged = true;
    }

    private void LateUpdate() {
        if (uvsChanged) {
            mesh.uv = uvs;
            uvsChanged = false;
        }
    }
}
