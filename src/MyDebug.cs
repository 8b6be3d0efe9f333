/*
 * Both methods forward a message unchanged to Debug.Log.
 */
using UnityEngine;

public static class MyDebug {

	public static void Log(object message){
		Debug.Log(message);
	}

	public static void print(object message){
		Debug.Log(message);
	}
}
