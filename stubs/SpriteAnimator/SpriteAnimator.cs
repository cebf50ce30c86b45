// Stand-in for the third-party sprite animator asset: loops an array of sprites at a frame rate on
// the SpriteRenderer of its GameObject.
using UnityEngine;

public class SpriteAnimator : MonoBehaviour {
	private Sprite[] frames;
	private int frameRate;
	private float timer;
	private SpriteRenderer spriteRenderer;

	public void Setup(Sprite[] frames, int frameRate) {
		this.frames = frames;
		this.frameRate = frameRate;
		timer = 0f;
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	private void Update() {
		if (frames == null || frames.Length == 0) {
			return;
		}
		timer += Time.deltaTime;
		spriteRenderer.sprite = frames[(int)(timer * frameRate) % frames.Length];
	}
}
