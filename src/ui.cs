/*
 * Keeps the UI's static instance with a popup queue, a formatted alert and a loading counter;
 * Update shows the spinner on each frame in which the counter is above zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ui : MonoBehaviour {

	public static ui ins;

	public ui_warning warning = new ui_warning();
	public ui_alert alert = new ui_alert();
	public ui_loading loading = new ui_loading();

	private void Awake() {
		ins = this;
	}

	private void Update() {
		loading.spinner.SetActive(loading.num_loadRequest > 0);
	}
}

// Popups wait in a queue; the first one is on screen until one of its buttons closes it.
[System.Serializable]
public class ui_warning {

	public Text text;
	public Text text_yes;
	public Text text_no;

	private class popup {
		public string key, yes, no;
		public UnityAction callback;
	}

	private List<popup> queue = new List<popup>();

	public void Add(string key){
		Add(key, "ok", string.Empty, null);
	}

	public void Add(string key, string yes, string no, UnityAction callback){
		queue.Add(new popup { key = key, yes = yes, no = no, callback = callback });
		// Only a popup added to an empty queue is shown at once; later ones wait until the head is
		// closed.
		if(queue.Count == 1){
			Show();
		}
	}

	private void Show(){
		// Once the queue is empty, a blank popup with null keys sets every text to empty, which
		// clears the display.
		popup now = queue.Count > 0 ? queue[0] : new popup();
		text.text = Language(now.key);
		text_yes.text = Language(now.yes);
		text_no.text = Language(now.no);
	}

	private static string Language(string key){
		return string.IsNullOrEmpty(key) ? string.Empty : stringFormat.get_language(key);
	}

	public void On_Yes(){
		// Read before On_No drops the head, so the callback runs after the next popup is already
		// on screen.
		UnityAction callback = queue[0].callback;
		On_No();
		if(callback != null){
			callback();
		}
	}

	public void On_No(){
		// Throws ArgumentOutOfRangeException when nothing is queued.
		queue.RemoveAt(0);
		Show();
	}
}

[System.Serializable]
public class ui_alert {

	public Text text;

	public void alert(string key, bool localize, params object[] args){
		// For example, alert("score {0}", false, 7) shows "score 7".
		text.text = string.Format(localize ? stringFormat.get_language(key) : key, args);
	}
}

[System.Serializable]
public class ui_loading {

	public GameObject spinner;
	public int num_loadRequest;
}
