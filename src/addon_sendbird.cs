/*
 * Connects in-game chat to a SendBird channel, formats incoming messages into a bounded
 * list_message history and keeps a per-device block list. Connect logs in with the social id and
 * nickname, joins the channel and wires handlers that set isConnected and isConnecting and add
 * text through Add_Text. Send and OnMessageRecieved share a '<'-separated format whose fields
 * depend on the channel url. The block list is loaded in Start and saved on pause and quit, and a
 * coroutine disconnects when internet reachability changes between 10-second samples; ver
 * increments on every stored line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SendBird;
using SendBird.Model;
using SimpleJSON_Ex;
using UnityEngine;

public class addon_sendbird : MonoBehaviour
{
	private const string APP_ID = "YOUR_SENDBIRD_APP_ID";

	/// <summary>
	/// Compared with channel.url to pick the message format; KOREAN also needs a non-empty room.
	/// </summary>
	public const string KOREAN = "korean_android";
	public const string KOREAN_EVENT = "korean_event";
	/// <summary>
	/// Sender name whose messages are shown whole in green with no sender id, so they cannot be
	/// blocked from the chat list.
	/// </summary>
	public const string GMONLY = "<GMONLY>";
	
	/// <summary>
	/// Room in which senders appear under a random six-digit number instead of their nickname.
	/// </summary>
	private const string QNA = "#QNA";

	public List<addon_sendbird_ban> list_ban = new List<addon_sendbird_ban> ();
	public int randomId;
	/// <summary>
	/// Add_Text keeps only this many newest lines; with 0 every new line is dropped at once.
	/// </summary>
	public int list_message_max;
	private int list_ban_max = 100;

	[HideInInspector]
	public string id {
		get {
			return addon.ins.social.id;
		}
	}

	public Channel channel { get; private set; }

	public string room { get; private set; }

	private void Start ()
	{
		Load ();
		StartCoroutine (checkNetworkConnection ());
	}

	private void OnApplicationQuit ()
	{
		Save ();
		Disconnect ();
	}

	private void OnApplicationPause (bool isPaused)
	{
		if (isPaused) {
			Save ();
		}
	}

	private void Load ()
	{
		// Stored as a JSON array of {"id","nickname"} objects; an empty or missing value gives an
		// empty list.
		string json = PlayerPrefs.GetString ("sendbird_ban");
		list_ban = new List<addon_sendbird_ban> ();
		if (!string.IsNullOrEmpty (json)) {
			JSONNode node = JSONNode.Parse (json);
			int count = node.Count;
			for (int i = 0; i < count; ++i) {
				list_ban.Add (new addon_sendbird_ban (node [i]));
			}
		}
	}

	private void Save ()
	{
		JSONNode node = new JSONArray ();
		int count = list_ban.Count;
		for (int i = 0; i < count; ++i) {
			// Index -1 appends to a SimpleJSON array.
			node [-1] = list_ban [i].toJson;
		}
		PlayerPrefs.SetString ("sendbird_ban", node.ToString ());
		PlayerPrefs.Save ();
	}

	public bool isConnecting { get; private set; }

	public bool isConnected { get; private set; }

	/// <summary>
	/// Returns silently when KOREAN has no room or when the social id or nickname is empty; all
	/// handlers are set before SendBirdSDK.Connect.
	/// </summary>
	public void Connect (string room, string channel)
	{
		if ((channel == KOREAN) && string.IsNullOrEmpty (room)) {
			return;
		}
		if (string.IsNullOrEmpty (id)) {
			return;
		}

		if (string.IsNullOrEmpty (addon.ins.social.nickname)) {
			return;
		}
		this.room = room;

		if (room == QNA) {
			// Range's upper bound is exclusive, giving 0 to 999999; Send pads it, e.g. 42 becomes
			// "000042".
			randomId = UnityEngine.Random.Range (0, 1000000);
		}

		SendBirdSDK.Init (APP_ID);
		SendBirdSDK.Login (id, addon.ins.social.nickname);
		SendBirdSDK.Join (channel);

		SendBirdEventHandler eventHandler = new SendBirdEventHandler ();
		eventHandler.OnConnect += delegate (object sender, OnConnectEventArgs e) {
			// Clears old history, then tells the next network check to resample reachability
			// instead of comparing, so a change around connect time does not drop the new
			// connection.
			list_message.Clear ();

			this.channel = e.Channel;
			MyDebug.print(this.channel.url);
			if (this.channel.url == KOREAN_EVENT) {
				Add_Text (string.Format ("<blue>{0}</blue> {1}", this.channel.name, stringFormat.get_language ("connected")));
			} else {
				Add_Text (string.Format ("<blue>{0}</blue> {1}", room, stringFormat.get_language ("connected")));
			}
			isConnected = true;
			isConnecting = false;
			networkState_passCheck = true;
		};
		eventHandler.OnError += delegate (object sender, OnErrorEventArgs e) {
			if (e.Exception != null) {
				Add_Text (e.Exception.StackTrace);
			}
			isConnected = false;
			isConnecting = false;
		};
		eventHandler.OnChannelLeft += delegate (object sender, ChannelEventArgs e) {
			Disconnect ();
		};
		eventHandler.OnMessageReceived += OnMessageRecieved;
		eventHandler.OnBroadcastMessageReceived += delegate(object sender, MessageModelEventArgs e) {
			BroadcastMessage message = e.Message as BroadcastMessage;
			Add_Text (string.Format ("<green>{0}</green>", message.message));
		};
		eventHandler.OnSystemMessageReceived += delegate(object sender, MessageModelEventArgs e) {
			// System messages are shown only on the event channel.
			if (this.channel.url == KOREAN_EVENT) {
				SystemMessage message = e.Message as SystemMessage;
				Add_Text (string.Format ("<green>{0}</green>", message.message));
			}
		};
		eventHandler.OnAllDataReceived += delegate(object sender, AllDataReceivedEventArgs e) {
		};
		eventHandler.OnMessageDelivery += delegate(object sender, MessageDeliveryEventArgs e) {
		};
		SendBirdSDK.SetEventHandler (eventHandler);
		isConnecting = true;
		SendBirdSDK.Connect ();
	}

	public void Disconnect ()
	{
		// Only calls the SDK when connected or connecting, but always resets state; the cleared
		// room means no KOREAN message matches until the next Connect.
		if (isConnected || isConnecting) {
			SendBirdSDK.Disconnect ();
			Add_Text ("Disconnected");
		}
		isConnecting = false;
		isConnected = false;
		room = string.Empty;
		channel = null;
	}

	public void Send (string message)
	{
		// Users cannot add fields to the '<'-separated format, e.g. "a<b" is sent as "a b".
		message = message.Replace ('<', ' ');

		string _nickname = addon.ins.social.nickname;

		if (room == QNA) {
			_nickname = randomId.ToString ("000000");
		}

		// Event channel sends "nick<msg", KOREAN sends "room<nick<msg"; any other channel sends
		// nothing.
		if (channel.url == KOREAN_EVENT) {
			SendBirdSDK.SendMessage (string.Format ("{0}<{1}", _nickname, message));
		} else if (channel.url == KOREAN) {
			SendBirdSDK.SendMessage (string.Format ("{0}<{1}<{2}", room, _nickname, message));
		}
	}

	public void OnMessageRecieved (object sender, MessageModelEventArgs e)
	{
		Message _message = e.Message as Message;
		string _id = _message.GetSenderId ();
		if (!Has_Ban (_id)) {
			if (channel.url == KOREAN) {
				string[] parts = _message.message.Split (new char[]{ '<' });
				// Fewer than three parts: only GM messages are shown, whole. Otherwise only the
				// current room's messages, e.g. "r1<Tom<hi" in room r1 shows "<blue>Tom:</blue>
				// hi"; parts after the third are ignored.
				if (parts.Length <= 2) {
					if (_message.sender.name == GMONLY) {
						Add_Text (string.Format ("<green>{0}</green>", _message.message), string.Empty, string.Empty);
					}
				} else {
					if (room == parts [0]) {
						if (_message.sender.name == GMONLY) {
							Add_Text (string.Format ("<green>{0}</green>", parts [2]), string.Empty, string.Empty);
						} else {
							string nickname = parts [1];
							Add_Text (string.Format ("<blue>{0}:</blue> {1}", nickname, parts [2]), _id, nickname);
						}
					}
				}
			} else if (channel.url == KOREAN_EVENT) {
				if (_message.sender.name == GMONLY) {
					Add_Text (string.Format ("<green>{0}</green>", _message.message), string.Empty, string.Empty);
				} else {
					// Part 0 is the nickname and part 1 the text; a message without '<' is not
					// shown.
					string[] parts = _message.message.Split (new char[]{ '<' });
					if (parts.Length > 1) {
						Add_Text (string.Format ("<blue>{0}:</blue> {1}", parts [0], parts [1]), _id, parts [0]);
					}
				}
			}
		}
	}

	public int ver { get; private set; }

	[HideInInspector]
	public List<addon_sendbird_message> list_message = new List<addon_sendbird_message> ();

	public void Add_Text (string text)
	{
		Add_Text (text, string.Empty, string.Empty);
	}

	/// <summary>
	/// Empty text is ignored; e.g. with max 50 and 51 lines, the single oldest line is removed.
	/// </summary>
	public void Add_Text (string text, string id, string nickname)
	{
		if (string.IsNullOrEmpty (text)) {
			return;
		}
		list_message.Add (new addon_sendbird_message (id, nickname, text));
		int remove = list_message.Count - list_message_max;
		if (remove > 0) {
			list_message.RemoveRange (0, remove);
		}
		++ver;
	}

	private bool networkState_passCheck;
	private NetworkReachability networkState;

	private IEnumerator checkNetworkConnection ()
	{
		networkState = Application.internetReachability;
		while (true) {
			yield return new WaitForSeconds (10);
			if (networkState_passCheck) {
				networkState = Application.internetReachability;
				networkState_passCheck = false;
			} else {
				// A change in reachability, such as Wi-Fi to carrier data, ends the chat
				// connection.
				NetworkReachability next = Application.internetReachability;
				if (networkState != next) {
					Disconnect ();
				}
				networkState = next;
			}
		}
	}

	/// <summary>
	/// Ignores empty ids and duplicates and refuses past list_ban_max; additions reach PlayerPrefs
	/// only on the next Save.
	/// </summary>
	public void Add_Ban (string id, string nickname)
	{
		if (string.IsNullOrEmpty (id)) {
			return;
		}
		if (Has_Ban (id)) {
			return;
		}
		if (list_ban.Count >= list_ban_max) {
			ui.ins.alert.alert ("alert_addon_sendbird_ban_max", true);
			return;
		}
		list_ban.Add (new addon_sendbird_ban (id, nickname));
		ui.ins.alert.alert ("alert_addon_sendbird_ban", true);
	}

	public void Remove_Ban (string id)
	{
		// Returns right after Remove so the foreach does not continue over the changed list, which
		// would throw.
		foreach (addon_sendbird_ban ban in list_ban) {
			if (ban.id == id) {
				list_ban.Remove (ban);
				ui.ins.alert.alert ("alert_addon_sendbird_ban_cancel", true);
				Refresher.UI.Invoke ();
				return;
			}
		}
	}

	public bool Has_Ban (string id)
	{
		// An empty id never counts as blocked.
		if (id == string.Empty) {
			return false;
		}
		foreach (addon_sendbird_ban ban in list_ban) {
			if (ban.id == id) {
				return true;
			}
		}
		return false;
	}
}

[Serializable]
public class addon_sendbird_ban
{
	public string id;
	public string nickname;

	public addon_sendbird_ban (string id, string nickname)
	{
		this.id = id;
		this.nickname = nickname;
	}

	public addon_sendbird_ban (JSONNode json)
	{
		id = json ["id"].Value;
		nickname = json ["nickname"].Value;
	}

	public JSONNode toJson {
		get {
			JSONNode json = new JSONClass ();
			json ["id"] = id;
			json ["nickname"] = nickname;
			return json;
		}
	}
}

/// <summary>
/// id and nickname are empty for lines that did not come from another user.
/// </summary>
public struct addon_sendbird_message
{
	public string id;
	public string nickname;
	public string text;

	public addon_sendbird_message (string id, string nickname, string text)
	{
		this.text = text;
		this.id = id;
		this.nickname = nickname;
	}
}
