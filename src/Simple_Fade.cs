/*
 * Fades the renderer material's alpha from start toward end at alphaSpeed per second, after an
 * optional delay, on a white color. When it reaches end it clamps the alpha and turns itself off.
 * reset restarts the fade, and the fade overloads set new values and restart it.
 */
using UnityEngine;

public class Simple_Fade : MonoBehaviour {
	
	public float alphaSpeed = -0.5f;
	public float start = 1.0f;
	public float end;
	public float delay;
	public bool active = true;
	private Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	/// <summary>
	/// Keeps the first delay so that reset can apply it again.
	/// </summary>
	private float saveDelay;

	void Awake() {
		saveDelay = delay;
		color = new Color(1.0f, 1.0f, 1.0f, start);
		renderer.material.color = color;
	}

	void Update () {
		if (!active)
			return;

		if (delay > 0) {
			delay-=Time.deltaTime;
		}
		else {
			color.a+=alphaSpeed*Time.deltaTime;
			renderer.material.color = color;
			
			// The sign of alphaSpeed sets which way to test. For example, start 1, end 0 and speed
			// -0.5 finish two seconds after the delay.
			if ( (alphaSpeed < 0 && color.a <= end) || (alphaSpeed > 0 && color.a >= end) ) {
				color.a = end;
				renderer.material.color = color;
				active = false;
			}
		}
	}

	public void reset() {
		color = new Color(1.0f, 1.0f, 1.0f, start);
		renderer.material.color = color;
		delay = saveDelay;
		active = true;
	}

	public void fade(float _start, float _end, float _alphaSpeed) {
		// Same values leave a running fade untouched, so repeated calls do not restart it.
		if (start == _start && end == _end && alphaSpeed == _alphaSpeed) {
			return;
		}

		start = _start;
		end = _end;
		alphaSpeed = _alphaSpeed;
		reset();
	}

	public void fade(float _end, float _alphaSpeed) {
		// This overload always restarts, from whatever alpha is current.
		start = color.a;
		end = _end;
		alphaSpeed = _alphaSpeed;
		reset();
	}
}
