using UnityEngine;

public class addon_www : MonoBehaviour
{
	/// <summary>
	/// 진행 중인 스킨 이벤트
	/// </summary>
	public data_events_element events_skin;

	public bool isConnected {
		get {
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}
}
