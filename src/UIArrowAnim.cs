/*
 * Bobs the child transforms named Icon and Highlighter up and down between minPos and maxPos. Both
 * move together along y at posChanger units per second of unscaled time, so they keep moving while
 * the game is paused.
 */
using UnityEngine;

public class UIArrowAnim : MonoBehaviour
{
	public UIArrowAnim()
	{
	}

	private Transform icon;
	private Transform highlighter;

	public float posChanger = 20f;
	private Vector3 localPos;
	private Vector3 offset;
	public float minPos = 20f;
	public float maxPos = 30f;
	private Canvas myCanvas;

	private void Awake()
	{
		icon = transform.Find("Icon");
		highlighter = transform.Find("Highlighter");
	}

	private void Start()
	{
		localPos = new Vector3(0, maxPos);
		icon.localPosition = localPos;
		highlighter.localPosition = localPos;
	}

	private void Update()
	{
		localPos.y += posChanger * Time.unscaledDeltaTime;
		// Reverses direction and clamps at each bound; at 20 units per second, a 10-unit range
		// takes half a second each way.
		if (localPos.y > maxPos) {
			posChanger *= -1f;
			localPos.y = maxPos;
		}
		if (localPos.y < minPos) {
			posChanger *= -1f;
			localPos.y = minPos;
		}
		icon.localPosition = localPos;
		highlighter.localPosition = localPos;
	}
}
