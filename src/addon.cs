/*
 * Hub for the add-on services: Awake publishes the instance, and Start signs in socially and then
 * initializes purchases and the igaworks add-on.
 */
using UnityEngine;

public class addon : MonoBehaviour
{
	public static addon ins;

	public addon_www www;
	public addon_social social;
	public addon_setting setting;
	public addon_daeri daeri;
	public addon_facebook facebook;
	public addon_iap iap;

	private void Awake ()
	{
		ins = this;
	}

	private void Start ()
	{
		social.SignIn ();
		iap.Initialize ();
		GetComponent<addon_igaworks> ().Initialize ();
	}
}
