/*
 * Wraps Unity's Social local user, exposing sign-in state, id and name; SignIn only logs whether
 * authentication succeeded.
 */
using UnityEngine;

public class addon_social : MonoBehaviour
{
	public bool isConnected {
		get {
			return Social.localUser.authenticated;
		}
	}

	public string id {
		get {
			return Social.localUser.id;
		}
	}

	public string nickname {
		get {
			return Social.localUser.userName;
		}
	}

	public void SignIn ()
	{
		Social.localUser.Authenticate (delegate (bool success) {
			MyDebug.Log ("addon_social.SignIn : " + success);
		});
	}
}
