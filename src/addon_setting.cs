using UnityEngine;

public class addon_setting : MonoBehaviour
{
	private const string GUID_PRF = "addon_setting_guid";

	/// <summary>
	/// 처음 한 번 만들어 저장해 두는 기기 ID
	/// </summary>
	public string GUID_ID {
		get {
			if (!PlayerPrefs.HasKey (GUID_PRF)) {
				PlayerPrefs.SetString (GUID_PRF, System.Guid.NewGuid ().ToString ());
				PlayerPrefs.Save ();
			}
			return PlayerPrefs.GetString (GUID_PRF);
		}
	}
}
