// Stand-in for the third-party bitmap-font asset: a world-space text label. It keeps its font, sorting
// and text, and draws nothing; text reads the text back.
using UnityEngine;

public class BitmapFontLabel : MonoBehaviour {
	public string SortingLayer;
	public int SortingOrder;

	private BitmapFont font;

	public string text { get; private set; }

	public void SetFont(GameObject bitmapFontObject) {
		font = bitmapFontObject.GetComponent<BitmapFont>();
	}

	public void SetText(string text) {
		this.text = text;
	}
}
