/*
 * Pulses an Image's alpha back and forth between zero and alphaMax, using unscaled time so it
 * keeps running while the game time scale is zero, and calls AlphaFull or AlphaEmpty each time the
 * swing reaches an end.
 */
using UnityEngine;
using UnityEngine.UI;



public class Button_Highlighter : MonoBehaviour {

	private Image image;
	private Color color;

	public float alphaMax = 0.3f;
	public float alphaChanger = 0.4f;

	public MyUtils.DelVoid AlphaFull;
   public MyUtils.DelVoid AlphaEmpty;


	// Use this for initialization
    private void Awake() {
		image = transform.GetComponent<Image>();
		color = image.color;
    }

	void Update () {
		// The sign of alphaChanger sets the direction and is flipped at each bound. For example,
		// at 0.4 per second, a swing from 0 to 0.3 takes 0.75 seconds.
		color.a+=alphaChanger*Time.unscaledDeltaTime;

		if (color.a > alphaMax) {
			color.a = alphaMax;
			alphaChanger*=-1;

			if (AlphaFull!=null) AlphaFull();
		}

		if (color.a < 0) {
			color.a = 0;
			alphaChanger*=-1;

			if (AlphaEmpty!=null) AlphaEmpty();
		}
		
		image.color = color;
	}

	/// <summary>
	/// The new color reaches the Image only on the next Update.
	/// </summary>
	public void SetColor(Color color) {
		this.color = color;
	}

	public void SetAlpha(float alpha) {
		this.color.a = alpha; 
		image.color = color;
	}

	public void SetAlphaChanger(float alphaChanger) {
		this.alphaChanger = alphaChanger;
	}
}
