/*
 * Forwards Unity lifecycle events and push and popup requests from addon_igaworks to a platform
 * worker that calls the IGAWorks plugins. The worker is constructed as addon_igaworks_android;
 * addon_igaworks_base gives no-op defaults, and addon_igaworks_ios overrides the same hooks with
 * iOS plugin calls. Pause events reach the worker only after Initialize, and the push preference
 * lives in PlayerPrefs.
 */
using AdPopcornSDK;
using IgaworksUnityAOS;
using UnityEngine;

public class addon_igaworks : MonoBehaviour
{
	public const string POPUP_KEY = "test_adrift";
	/// <summary>
	/// Stored value 0 means push enabled and 1 disabled, so a device with no key reads as enabled.
	/// </summary>
	private const string PUSH_ENABLED_PRF = "addon_igaworks_push";

	/// <summary>
	/// Keeps session calls from reaching the plugin before Initialize has started it.
	/// </summary>
	private bool initialized;
	private addon_igaworks_base Worker = new addon_igaworks_android ();

	private void Awake ()
	{
		Worker.Awake ();
	}

	public void Initialize ()
	{
		Worker.Initialize (push_enabled);
		initialized = true;
	}

	private void OnApplicationPause (bool pauseStatus)
	{
		if (!initialized) {
			return;
		}
		Worker.OnApplicationPause (pauseStatus);
	}

	public void LiveOpsPopupGetPopupsResponded ()
	{
		// Acts only with the iOS worker; the Android worker shows its popup from its own resource
		// event instead.
		if (Worker is addon_igaworks_ios) {
			((addon_igaworks_ios)Worker).LiveOpsPopupGetPopupsResponded ();
		}
	}

	public void Set_Push ()
	{
		// Goes through the property, so the flipped value is saved and passed to the worker.
		push_enabled = !push_enabled;
	}

	public bool push_enabled {
		get {
			// The first read writes the default 0, so a fresh install starts with push enabled.
			if (!PlayerPrefs.HasKey (PUSH_ENABLED_PRF)) {
				PlayerPrefs.SetInt (PUSH_ENABLED_PRF, 0);
				PlayerPrefs.Save ();
			}
			return PlayerPrefs.GetInt (PUSH_ENABLED_PRF) == 0;
		}
		set {
			PlayerPrefs.SetInt (PUSH_ENABLED_PRF, (value ? 0 : 1));
			PlayerPrefs.Save ();
			Worker.Set_PushState (value);
		}
	}

	public void Popup ()
	{
		Worker.Show_Popup ();
	}

	public void Godmod_Popup ()
	{
		Popup ();
	}
}

public class addon_igaworks_base
{
	public virtual void Awake ()
	{
		//NOP
	}

	public virtual void Initialize (bool push_enabled)
	{
		//NOP
	}

	public virtual void OnApplicationPause (bool pauseStatus)
	{
		//NOP
	}

	public virtual void Set_PushState (bool push_enabled)
	{
		//NOP
	}

	public virtual void Show_Popup ()
	{
		//NOP
	}
}

public class addon_igaworks_android : addon_igaworks_base
{
	public override void Awake ()
	{
		IgaworksUnityPluginAOS.InitPlugin ();
	}

	/// <summary>
	/// Starts the app, sets the user id, initializes LiveOps and subscribes to the popup resource
	/// event before starting the session and applying the push preference; the handler shows the
	/// popup whatever success flag it receives.
	/// </summary>
	public override void Initialize (bool push_enabled)
	{
		IgaworksUnityPluginAOS.Common.startApplication ();
		IgaworksUnityPluginAOS.Common.setUserId (addon.ins.setting.GUID_ID);

		IgaworksUnityPluginAOS.LiveOps.initialize ();
		IgaworksUnityPluginAOS.LiveOps.setNotificationIconName ("ic_white");
		IgaworksUnityPluginAOS.OnRequestPopupResource += (success) => {
			IgaworksUnityPluginAOS.LiveOps.showPopUp (addon_igaworks.POPUP_KEY);
		};

		IgaworksUnityPluginAOS.Common.startSession ();
		IgaworksUnityPluginAOS.LiveOps.enableService (push_enabled);
	}

	public override void OnApplicationPause (bool pauseStatus)
	{
		// Pausing ends the session; resuming starts a new one and resumes LiveOps.
		if (pauseStatus) {
			MyDebug.Log ("endSession");
			IgaworksUnityPluginAOS.Common.endSession ();
		} else {
			MyDebug.Log ("startSession");
			IgaworksUnityPluginAOS.Common.startSession ();
			IgaworksUnityPluginAOS.LiveOps.resume ();
		}
	}

	public override void Set_PushState (bool push_enabled)
	{
		IgaworksUnityPluginAOS.LiveOps.enableService (push_enabled);
	}

	public override void Show_Popup ()
	{
		// Only requests the resource; the popup appears when OnRequestPopupResource fires.
		IgaworksUnityPluginAOS.LiveOps.requestPopupResource ();
	}
}

public class addon_igaworks_ios : addon_igaworks_base
{
	private const string IGAW_MEDIA_ID = "YOUR_IGAW_MEDIA_ID";
	private const string IGAW_APP_KEY = "YOUR_IGAW_APP_KEY";
	private const string CALLBACK_HANDLER = "Addon";

	/// <summary>
	/// Registers CALLBACK_HANDLER with both plugins and then applies the saved push preference
	/// through Set_PushState.
	/// </summary>
	public override void Initialize (bool push_enabled)
	{
		MyDebug.Log ("IGAW:Initialize");
		IgaworksCorePluginIOS.IgaworksCoreWithAppKey (IGAW_MEDIA_ID, IGAW_APP_KEY);
		IgaworksCorePluginIOS.SetCallbackHandler (CALLBACK_HANDLER);
		IgaworksCorePluginIOS.SetLogLevel (2);
		IgaworksCorePluginIOS.SetIgaworksCoreDelegate ();
		IgaworksCorePluginIOS.SetUserId (addon.ins.setting.GUID_ID);

		LiveOpsPluginIOS.LiveOpsSetCallbackHandler (CALLBACK_HANDLER);
		LiveOpsPluginIOS.LiveOpsInitPush ();
		Set_PushState (push_enabled);
	}

	public override void Set_PushState (bool push_enabled)
	{
		MyDebug.Log ("IGAW:Set_PushState" + push_enabled);
		LiveOpsPluginIOS.LiveOpsSetRemotePushEnable (push_enabled);
	}

	public override void Show_Popup ()
	{
		// First of two steps: the popup is shown only when LiveOpsPopupGetPopupsResponded is
		// called after this request.
		LiveOpsPluginIOS.LiveOpsPopupGetPopups ();
	}

	public void LiveOpsPopupGetPopupsResponded ()
	{
		MyDebug.Log ("IGAW:LiveOpsPopupGetPopupsRespondedtest_adrift");
		LiveOpsPluginIOS.LiveOpsPopupShowPopups (addon_igaworks.POPUP_KEY);
	}
}
