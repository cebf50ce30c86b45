using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notifications listed at the side of the screen, newest at the bottom, under the canvas child
/// "SideMessages". Status messages (the 2-argument form) are re-sent every tick, so a kind that is
/// already listed only gets its text refreshed.
/// </summary>
public static class SideMessages {

	public enum Thumb {
		Info,
		Money_Negative,
		Objective,
		Mission,
		Starving,
		WorkersUnpaid,
		ResearcherHouseCollapsed,
		ActiveContractSlots,
		Research,
		Assistant,
		Custom,
	}

	private class Message {
		public Thumb thumb;
		public string text;
		public string spriteName;
		public Transform transform;

		public Message(Thumb thumb, string text, string spriteName) {
			this.thumb = thumb;
			this.text = text;
			this.spriteName = spriteName;
		}
	}

	// The oldest message is dropped once the list is full.
	private const int MAX_MESSAGES = 6;

	private static List<Message> messageList;
	private static Transform container;

	public static void Init_Static() {
		messageList = new List<Message>();
		container = GameHandler.instance.transform.Find("UI").Find("Canvas").Find("SideMessages");
	}

	public static void Add_Message(Thumb thumb, string text) {
		Add_Message(thumb, text, true, null);
	}

	/// <summary>
	/// unique: one message of this kind at most. Otherwise only the same text of the same kind is
	/// not listed twice. spriteName is used by Thumb.Custom.
	/// </summary>
	public static void Add_Message(Thumb thumb, string text, bool unique, string spriteName) {
		foreach (Message message in messageList) {
			if (message.thumb == thumb && (unique || message.text == text)) {
				message.text = text;
				Refresh();
				return;
			}
		}
		if (messageList.Count >= MAX_MESSAGES) {
			RemoveMessage(messageList[0]);
		}
		messageList.Add(new Message(thumb, text, spriteName));
		Refresh();
	}

	public static void RemoveRelatedMessages(Thumb thumb) {
		foreach (Message message in new List<Message>(messageList)) {
			if (message.thumb == thumb) {
				RemoveMessage(message);
			}
		}
		Refresh();
	}

	private static void RemoveMessage(Message message) {
		messageList.Remove(message);
		if (message.transform != null) {
			Object.Destroy(message.transform.gameObject);
		}
	}

	private static Sprite GetSprite(Message message) {
		switch (message.thumb) {
			default:
			case Thumb.Info:
			case Thumb.ActiveContractSlots:
			case Thumb.Assistant:
				return SpriteHolder.GetSprite("dThumb_Info");
			case Thumb.Money_Negative: return SpriteHolder.GetSprite("dThumb_Money_Negative");
			case Thumb.Objective: return SpriteHolder.GetSprite("dThumb_Objective");
			case Thumb.Mission: return SpriteHolder.GetSprite("dThumb_Mission");
			case Thumb.Research: return SpriteHolder.GetSprite("dThumb_Research");
			case Thumb.Starving:
			case Thumb.WorkersUnpaid:
			case Thumb.ResearcherHouseCollapsed:
				return SpriteHolder.GetSprite("dThumb_Warning");
			case Thumb.Custom: return SpriteHolder.GetSprite(message.spriteName);
		}
	}

	/// <summary>
	/// Each message is a "SideMessage" object with its icon and a "Text" child, 40 units below the
	/// one before it.
	/// </summary>
	private static void Refresh() {
		for (int i = 0; i < messageList.Count; i++) {
			Message message = messageList[i];
			if (message.transform == null) {
				GameObject messageObject = new GameObject("SideMessage");
				messageObject.transform.SetParent(container, false);
				messageObject.AddComponent<Image>().sprite = GetSprite(message);

				GameObject textObject = new GameObject("Text");
				textObject.transform.SetParent(messageObject.transform, false);
				textObject.AddComponent<Text>();
				message.transform = messageObject.transform;
			}
			message.transform.localPosition = new Vector3(0, -40 * i);
			message.transform.Find("Text").GetComponent<Text>().text = message.text;
		}
	}

	public static string SaveAll() {
		return MyUtils.Save_List(messageList, delegate (Message message) {
			string[] stringArray = new string[] {
				string.Empty + message.thumb,
				message.text,
				message.spriteName == null ? string.Empty : message.spriteName,
			};
			return string.Join("#SIDEMESSAGE#", stringArray);
		}, "#SIDEMESSAGELIST#");
	}

	public static void LoadAll(string save) {
		messageList = MyUtils.Load_List(save, delegate (string messageSave) {
			string[] saveArray = MyUtils.SplitString(messageSave, "#SIDEMESSAGE#");
			return new Message(MyUtils.GetEnumFromString<Thumb>(saveArray[0]), saveArray[1], saveArray[2] == string.Empty ? null : saveArray[2]);
		}, "#SIDEMESSAGELIST#");
		Refresh();
	}
}
