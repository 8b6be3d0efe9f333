/*
 * Posts a JSON body to the address with the api name appended, running as a coroutine, and gives
 * the callback the response code and text once the request finishes; Cloud_Save_Warn queues a
 * warning popup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class addon_daeri : MonoBehaviour
{
	/// <summary>
	/// 게임 서버 주소, api 이름이 뒤에 붙는다
	/// </summary>
	public string address;

	public void Post (int type, string api, string json, Action<int, string> callback)
	{
		StartCoroutine (IE_Post (api, json, callback));
	}

	private IEnumerator IE_Post (string api, string json, Action<int, string> callback)
	{
		UnityWebRequest www = UnityWebRequest.Post (address + api, json, "application/json");
		yield return www.SendWebRequest ();
		callback ((int)www.responseCode, www.downloadHandler.text);
	}

	public void Cloud_Save_Warn ()
	{
		ui.ins.warning.Add ("warning_cloud_save");
	}
}
