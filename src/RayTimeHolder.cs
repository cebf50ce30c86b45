using UnityEngine;

public class RayTimeHolder {
	/*
	 * Holds Ray and frame count when it was sent
	 * Use: clicking on unit buttons
	 * We need to know if the unit we want to select is on the currently clicked position. But the other unit (not selected, 
	 * behind in Z axis) can also be hit by that click. So we check frameCount.
	 * */

	public Ray ray;
	public int frameCount;

	public RayTimeHolder (Ray _ray) {
		ray = _ray;
		// It is stamped with its creation frame, so a consumer can compare it with
		// Time.frameCount.
		frameCount = Time.frameCount;
	}

}
