/*
 * Static events shared by the whole game; player.Start raises Initiate.
 */
using UnityEngine.Events;

public static class Refresher {

	public static UnityEvent UI = new UnityEvent();
	public static UnityEvent Initiate = new UnityEvent();
}
