using UnityEngine;

/// <summary>
/// Error texts shown in the world above a building or route, such as "Building X has no
/// Blueprint!". The caller keeps the returned Single and passes it back to remove the text.
/// </summary>
public static class ErrorMessages {

	public class Single {
		public Transform transform;

		public Single(Transform transform) {
			this.transform = transform;
		}
	}

	private static Transform container;

	public static void Init_Static() {
		container = new GameObject("ErrorMessages").transform;
	}

	public static Single AddMessage(string text, Vector3 worldPosition) {
		GameObject messageObject = new GameObject("ErrorMessage");
		messageObject.transform.SetParent(container);
		messageObject.transform.position = worldPosition;
		messageObject.AddComponent<TextMesh>().text = text;
		messageObject.GetComponent<MeshRenderer>().sortingLayerName = "Text";
		return new Single(messageObject.transform);
	}

	public static void RemoveMessage(Single message) {
		Object.Destroy(message.transform.gameObject);
	}
}
