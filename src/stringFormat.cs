using SimpleJSON_Ex;
using UnityEngine;

public static class stringFormat {

	private static JSONNode language;

	// Texts come from Resources/Res/language; a missing key shows as the key itself.
	public static string get_language(string key){
		if(language == null){
			language = JSONNode.Parse(Resources.Load<TextAsset>("Res/language").text);
		}

		string text = language[key].Value;
		return string.IsNullOrEmpty(text) ? key : text;
	}
}
