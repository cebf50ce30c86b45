// Stand-in for the third-party bitmap-font asset: a font object holding its BMFont description and
// page texture. It draws nothing.
using UnityEngine;

public class BitmapFont : MonoBehaviour {
	public TextAsset FontDescription;
	public TextAsset RetinaFontDescription;
	public Texture2D FontTexture;
	public Texture2D RetinaFontTexture;
}
