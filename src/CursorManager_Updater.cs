/*
 * Drives the static CursorManager by calling its Update once per frame.
 */
using UnityEngine;

public class CursorManager_Updater : MonoBehaviour
{
	public CursorManager_Updater()
	{
	}

	private void Update()
	{
		CursorManager.Update();
	}
}
