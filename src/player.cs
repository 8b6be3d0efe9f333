/*
 * Holds the player's runtime state on a static instance: isLoaded turns false on Awake and true on
 * Start, just before Refresher.Initiate is raised. The review and ad-removal flags live in
 * PlayerPrefs and are saved at once, currency amounts add up in a dictionary, and skins collect
 * without repeats.
 */
using System.Collections.Generic;
using UnityEngine;

public class player : MonoBehaviour {

	public static player ins;
	public static bool isLoaded;

	public player_ship ship = new player_ship();
	public player_setting setting = new player_setting();
	public player_currency currency = new player_currency();
	public player_iap iap = new player_iap();
	public player_skin skin = new player_skin();

	private void Awake() {
		ins = this;
		isLoaded = false;
	}

	// Everything has woken by Start, so the Initiate listeners are all in place.
	private void Start() {
		isLoaded = true;
		Refresher.Initiate.Invoke();
	}
}

[System.Serializable]
public class player_ship {
	public bool moving;
}

public class player_setting {

	public bool reviewed {
		// True only when the stored value is exactly 1; a missing key reads as 0.
		get { return PlayerPrefs.GetInt("player_reviewed") == 1; }
	}

	public void Set_Reviewed(){
		PlayerPrefs.SetInt("player_reviewed", 1);
		PlayerPrefs.Save();
	}

	public void Set_RemoveAD(){
		PlayerPrefs.SetInt("player_removeAD", 1);
		PlayerPrefs.Save();
	}
}

public class player_currency {

	public Dictionary<string, double> amounts = new Dictionary<string, double>();

	public void Add_Mail(CurNumPair pair, Vector3 position, bool mail, string mail_text){
		double now;
		amounts.TryGetValue(pair.currency, out now);
		// TryGetValue leaves now at 0 for a new currency, so the first add stores num: adding 100
		// and then 50 gold gives 150.
		amounts[pair.currency] = now + pair.num;
	}

	public void Adds_Mail(List<CurNumPair> pairs, Vector3 position, bool mail, string mail_text){
		foreach(CurNumPair pair in pairs){
			Add_Mail(pair, position, mail, mail_text);
		}
	}
}

public class player_iap {
	public List<player_iap_element> purchased = new List<player_iap_element>();
}

public class player_iap_element {

	public string name;

	public player_iap_element(data_iap_element product){
		name = product.name;
	}
}

public class player_skin {

	public List<string> owned = new List<string>();

	public void Add(string skin, Vector3 position, bool mail){
		if(!owned.Contains(skin)){
			owned.Add(skin);
		}
	}
}
