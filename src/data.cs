/*
 * Parses the Res/data_iap text resource into a product table when data wakes, and keeps it on a
 * static instance. The root is read as an array of products, each carrying a reward array of
 * currency and count, and Get_element returns the first product whose unprefixed name matches, or
 * null.
 */
using System.Collections.Generic;
using SimpleJSON_Ex;
using UnityEngine;

public class data : MonoBehaviour {

	public static data ins;

	public data_iap iap = new data_iap();

	private void Awake() {
		ins = this;
		// A missing resource makes Resources.Load return null, so reading its text throws here.
		iap.Load(JSONNode.Parse(Resources.Load<TextAsset>("Res/data_iap").text));
	}
}

public class data_iap {

	public List<data_iap_element> elements = new List<data_iap_element>();

	public void Load(JSONNode json){
		for(int i = 0 ; i < json.Count ; i++){
			elements.Add(new data_iap_element(json[i]));
		}
	}

	public data_iap_element Get_element(string name_withoutPrefix){
		return elements.Find(element => element.name_withoutPrefix == name_withoutPrefix);
	}
}

public class data_iap_element {

	public string name;
	public string name_withoutPrefix;
	public float price;
	public bool isPurchasable;
	public List<CurNumPair> reward = new List<CurNumPair>();

	public data_iap_element(JSONNode json){
		name = json["name"].Value;
		name_withoutPrefix = json["name_withoutPrefix"].Value;
		// Read as an integer, so any fractional price is lost before it is stored as a float.
		price = json["price"].AsInt;
		isPurchasable = json["isPurchasable"].AsBool;

		for(int i = 0 ; i < json["reward"].Count ; i++){
			reward.Add(new CurNumPair(json["reward"][i]["currency"].Value, json["reward"][i]["num"].AsInt));
		}
	}
}

public class data_events_element {
	public string name;
	public List<string> skins = new List<string>();
	public string currency;
}

public class CurNumPair {

	public string currency;
	public double num;

	public CurNumPair(string currency, double num){
		this.currency = currency;
		this.num = num;
	}
}
