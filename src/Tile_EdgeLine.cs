/*
 * Draws the border of one map chunk as a single mesh of thin rectangles. Tile_EdgeLine_Manager
 * creates one GameObject per chunk, placed at ten times the chunk's x and y, and calls Init on it.
 * Init sets up the mesh and the UV table and adds a strip for each open side reported by
 * CalcEdges. It then uploads the geometry once through UpdateMesh. Refresh destroys every chunk
 * object and rebuilds them all from the current map.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tile_EdgeLine : MonoBehaviour {

	private Mesh mesh;

	private List<Vector3> vertices;
    private List<Vector2> uvs;
	private List<int> triangles;

	/// <summary>
	/// Number of quads added so far; it keeps the vertex and uv lists at index*4 entries and the
	/// triangle list at index*6.
	/// </summary>
	private int index;

	public Vector2 UVTextureSize = new Vector2 (1, 1);
	public UVVectors[] UVList;
	private Vector2[] presetUV;

	public void Init(MapManager.MapSingle mapSingle) {
		// UVList entries are in pixels of a 32x32 texture; the loop below divides by this size to
		// get 0–1 coordinates.
		UVTextureSize = new Vector2(32, 32);

		List<UVVectors> listVector = new List<UVVectors>();
		listVector.Add(new UVVectors(new Vector2(0, 8), new Vector2(0, 2), new Vector2(1, 2), new Vector2(1, 8)));
		listVector.Add(new UVVectors(new Vector2(24, 1), new Vector2(24, 0), new Vector2(30, 0), new Vector2(30, 1)));

		UVList = listVector.ToArray();

		MeshFilter meshFilter = base.gameObject.GetComponent<MeshFilter>();

		if (meshFilter == null) {
			meshFilter = base.gameObject.AddComponent<MeshFilter>();
		}
		if (base.gameObject.GetComponent<MeshRenderer>() == null) {
			base.gameObject.AddComponent<MeshRenderer>();
		}

		mesh = new Mesh();

		vertices = new List<Vector3>();

		uvs = new List<Vector2>();

		triangles = new List<int>();
		
		mesh.vertices = this.vertices.ToArray();
		mesh.triangles = this.triangles.ToArray();
		mesh.uv = this.uvs.ToArray();
		mesh.RecalculateNormals();

		// Four UVs per UVList entry, stored at material*4 through material*4+3. For example, (0,8)
		// becomes (0, 0.25).
		presetUV = new Vector2[UVList.Length * 4];

		for (int i = 0; i < UVList.Length; i++)
		{
			presetUV[i * 4 + 0] = new Vector2(UVList[i].Vector_1.x / UVTextureSize.x, UVList[i].Vector_1.y / UVTextureSize.y);
			presetUV[i * 4 + 1] = new Vector2(UVList[i].Vector_2.x / UVTextureSize.x, UVList[i].Vector_2.y / UVTextureSize.y);
			presetUV[i * 4 + 2] = new Vector2(UVList[i].Vector_3.x / UVTextureSize.x, UVList[i].Vector_3.y / UVTextureSize.y);
			presetUV[i * 4 + 3] = new Vector2(UVList[i].Vector_4.x / UVTextureSize.x, UVList[i].Vector_4.y / UVTextureSize.y);
		}

		GetComponent<MeshFilter>().mesh = mesh;

		GetComponent<MeshRenderer>().material = (Material)Resource_Loader.Load("Materials/TileSet/Edge_Tileset");
		GetComponent<MeshRenderer>().sortingLayerName = "Background";
		GetComponent<MeshRenderer>().sortingOrder = -4;



		// These are half-extents in skewed mode, so vert makes a strip 10 wide and 0.7 tall, and
		// hor makes one 0.7 wide and 10 tall.
		Vector3 vert = new Vector3(5, 0.35f);
		Vector3 hor = new Vector3(0.35f, 5);

		foreach (var item in mapSingle.CalcEdges())
		{
			if(item.down)
				AddGeneric(-base.transform.position + item.worldPos + new Vector3(0, -5), 0, 0, vert, true);
			if(item.up)
				AddGeneric(-base.transform.position + item.worldPos + new Vector3(0, 5), 0, 0, vert, true);
			if(item.left)
				AddGeneric(-base.transform.position + item.worldPos + new Vector3(-5, 0), 0, 1, hor, true);
			if(item.right)
				AddGeneric(-base.transform.position + item.worldPos + new Vector3(5, 0), 0, 1, hor, true);
		}
		

        UpdateMesh();
    }

	/// <summary>
	/// Appends placeholder slots and then fills them at offsets taken from index. It must run after
	/// Init has created the lists and presetUV. Changes appear only after UpdateMesh is called.
	/// </summary>
	private void AddGeneric(Vector3 pos, float rot, int material, Vector3 baseDir, bool skewed) {

		for (int i = 0; i < 4; i++)
		{
            vertices.Add(Vector3.zero);
        }
        for (int i = 0; i < 4; i++)
        {
            uvs.Add(Vector2.zero);
        }

        for (int i = 0; i < 6; i++)
        {
            triangles.Add(0);
        }

        int realIndexVert = index * 4;

        int zeroIndex = realIndexVert;
        int firstIndex = realIndexVert + 1;
        int secondIndex = realIndexVert + 2;
        int thirdIndex = realIndexVert + 3;

        // In skewed mode, corners 0–3 are (-x,y), (-x,-y), (x,-y), (x,y) around pos, giving an
        // axis-aligned rectangle when rot is 0. The other mode rotates baseDir itself to each
        // corner.
        if (skewed)
        {
            vertices[zeroIndex] = pos + Quaternion.Euler(0, 0, rot) * new Vector3(-baseDir.x, baseDir.y);
            vertices[firstIndex] = pos + Quaternion.Euler(0, 0, rot) * new Vector3(-baseDir.x, -baseDir.y);
            vertices[secondIndex] = pos + Quaternion.Euler(0, 0, rot) * new Vector3(baseDir.x, -baseDir.y);
            vertices[thirdIndex] = pos + Quaternion.Euler(0, 0, rot) * baseDir;
        }
        else
        {
            vertices[secondIndex] = pos + Quaternion.Euler(0, 0, rot - 90) * baseDir;
            vertices[firstIndex] = pos + Quaternion.Euler(0, 0, rot - 180) * baseDir;
            vertices[zeroIndex] = pos + Quaternion.Euler(0, 0, rot - 270) * baseDir;
            vertices[thirdIndex] = pos + Quaternion.Euler(0, 0, rot) * baseDir;
        }

        uvs[zeroIndex] = presetUV[material * 4];
        uvs[firstIndex] = presetUV[material * 4 + 1];
        uvs[secondIndex] = presetUV[material * 4 + 2];
        uvs[thirdIndex] = presetUV[material * 4 + 3];


        int realIndexTri = index * 6;

        // Two triangles, (1,0,3) and (1,3,2), share the diagonal from corner 1 to corner 3 and
        // together fill the quad.
        triangles[realIndexTri + 0] = firstIndex;
        triangles[realIndexTri + 1] = zeroIndex;
        triangles[realIndexTri + 2] = thirdIndex;
        triangles[realIndexTri + 3] = firstIndex;
        triangles[realIndexTri + 4] = thirdIndex;
        triangles[realIndexTri + 5] = secondIndex;


        index++;
    }

    public void UpdateMesh()
    {
        // Vertices are assigned before triangles so the new indices refer to vertices the mesh
        // already has.
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();
    }
}

public static class Tile_EdgeLine_Manager
{
	/// <summary>
	/// Holds one component per map chunk; it stays null until Init runs, so Refresh must not be
	/// called before Init.
	/// </summary>
	public static List<Tile_EdgeLine> tiles;

	public static void Init() {
		tiles = new List<Tile_EdgeLine>();

		int index = 0;
		foreach (var mapChunk in MapManager.GetMap())
		{
			GameObject tileParent = new GameObject();
			tileParent.name = "Tile_EdgeLine_"+index;

			tileParent.transform.parent = GameHandler.instance.transform;
			tileParent.transform.position = new UnityEngine.Vector3(10 * mapChunk.x, 10 * mapChunk.y);

			Tile_EdgeLine tile = tileParent.AddComponent<Tile_EdgeLine>();
			tile.Init(mapChunk);
			tiles.Add(tile);
			index++;
		}
	}

	public static void Refresh() {
		foreach (var item in tiles)
		{
			// Destroy takes effect at the end of the frame, so the old objects still exist briefly
			// while Init builds the new ones.
			GameObject.Destroy(item.gameObject);
		}
		tiles.Clear();
		Init();
	}
}
