/*
 * Connects Unity IAP purchases to the game server and grants rewards once the server confirms
 * them. Purchase first asks the server ("getGooglePayLoad") for a developer payload and starts the
 * store purchase with it. ProcessPurchase grants nothing itself: it queues a delegate and answers
 * Pending, and the IE_Update coroutine runs one queued delegate at a time once web, player data
 * and social login are ready. MyProcessPurchase posts the receipt payload to
 * "verifyGooglePayLoad", and the reply decides whether onPurchaseSuccess runs, whether the
 * purchase is confirmed, and the next state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON_Ex;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class addon_iap_unity : MonoBehaviour, IStoreListener, IGarlicIapInterface
{
	/// <summary>
	/// Set in OnInitialized; the price lookups and ConfirmPendingPurchase dereference it, so they
	/// need initialization first.
	/// </summary>
	public IStoreController controller;
	private bool isPendingProcessDone;
	private IEnumerator cor;
	/// <summary>
	/// True from the moment MyProcessPurchase starts until its server callback returns; IE_Update
	/// waits on it, so only one receipt verification is in flight.
	/// </summary>
	private bool isMyPurchaseProcessing;
	/// <summary>
	/// FIFO queue of deferred MyProcessPurchase calls filled by ProcessPurchase; Purchase refuses
	/// new purchases while it is non-empty.
	/// </summary>
	private List<Action> ProcessPurchaseActions = new List<Action> ();

	public State state { get; private set;}

	/// <summary>
	/// processPending holds from initialization until the first new purchase, newPurchasing while
	/// one is in flight, newPurchaseReady after it ends, and newPurchaseBanned blocks Purchase for
	/// the rest of the session.
	/// </summary>
	public enum State
	{
		processPending,
		newPurchaseReady,
		newPurchasing,
		newPurchaseBanned,
	}

	/// <summary>
	/// The four gates are checked again on every pass, so losing any connection pauses the queue;
	/// at most one queued action starts per frame.
	/// </summary>
	private IEnumerator IE_Update ()
	{
		while (true) {
			while (!addon.ins.www.isConnected) {
				yield return null;
			}

			while (!player.isLoaded) {
				yield return null;
			}

			while (!addon.ins.social.isConnected) {
				yield return null;
			}

			while (isMyPurchaseProcessing) {
				yield return null;
			}

			// The invoked action sets isMyPurchaseProcessing at once, so the next pass waits at
			// the gate above until the server answers.
			if (ProcessPurchaseActions.Count > 0) {
				ProcessPurchaseActions [0].Invoke ();
				ProcessPurchaseActions.RemoveAt (0);
			}

			yield return null;
		}
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		addon.ins.iap.isInitialized = true;
		this.controller = controller;
		state = State.processPending;
		// Guard so a repeated OnInitialized does not start a second consumer of the queue.
		if (cor == null) {
			cor = IE_Update ();	
			StartCoroutine (cor);
		}
		MyDebug.Log ("UnityIAP.OnInitialized");
	}

	public void OnInitializeFailed (InitializationFailureReason error)
	{
		MyDebug.Log ("UnityIAP.OnInitializeFailed : " + error);
	}

	/// <summary>
	/// Pending keeps the transaction open in Unity IAP until ConfirmPendingPurchase is called in
	/// MyProcessPurchase's callback.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
	{
		MyDebug.Log ("UnityIAP.ProcessPurchase : " + e);
	
		ProcessPurchaseActions.Add (delegate {
			MyProcessPurchase (e);
		});

		return PurchaseProcessingResult.Pending;
	}

	private void MyProcessPurchase (PurchaseEventArgs e)
	{
		MyDebug.Log ("UnityIAP.MyProcessPurchase : " + e + " / State : " + state);

		isMyPurchaseProcessing = true;
		// Matched by the decrement in the callback, which runs on every response path.
		++ui.ins.loading.num_loadRequest;
		string productId = e.purchasedProduct.definition.id;
		data_iap_element product = data.ins.iap.Get_element (productId);

		string receipt = e.purchasedProduct.receipt;
		// Strips all backslashes and unquotes embedded objects so the nested JSON parses as
		// objects, e.g. "Payload":"{\"json\":...}" becomes "Payload":{"json":...}.
		receipt = receipt.Replace ("\\", string.Empty);
		receipt = receipt.Replace ("\"{", "{");
		receipt = receipt.Replace ("}\"", "}");

		JSONNode jsonNode = JSONNode.Parse (receipt);
		string payload = jsonNode ["Payload"] ["json"].ToString ();

		JSONNode JSON = new JSONClass ();
		JSONNode purchaseData = JSONNode.Parse (payload);

		Action<int, string> callback = delegate (int response_status_code, string www_data) {

			if (response_status_code == 200) {
				if (string.IsNullOrEmpty (www_data)) {
					ui.ins.warning.Add ("warning_iap_banned");
					state = State.newPurchaseBanned;	
				} else {
					JSONNode getJson = JSONNode.Parse (www_data);
					if (getJson ["success"].AsBool == true) {
						onPurchaseSuccess (product);
					} else {
						int detailCode = getJson ["detail"].AsInt;
						// Detail code 5 counts as success only while state is processPending,
						// before any new purchase this session; e.g. 5 during newPurchasing shows
						// the fail alert with code 5.
						if (state == State.processPending) {
							int detailCode_skip = 5;
							if (detailCode == detailCode_skip) {
								onPurchaseSuccess (product);
							} else {
								ui.ins.alert.alert ("alert_daeri_iap_fail", true, detailCode);
							}
						} else {
							ui.ins.alert.alert ("alert_daeri_iap_fail", true, detailCode);
						}
					}
					// Reached for any parsed 200 reply, success or not; an empty body or a non-200
					// status leaves the purchase unconfirmed and bans further purchases.
					controller.ConfirmPendingPurchase (e.purchasedProduct);
				}
			} else {
				ui.ins.warning.Add ("warning_iap_banned");
				state = State.newPurchaseBanned;
			}
			isMyPurchaseProcessing = false;
			--ui.ins.loading.num_loadRequest;
			// Only newPurchasing returns to ready; processPending and newPurchaseBanned stay as
			// they are.
			if (state == State.newPurchasing) {
				state = State.newPurchaseReady;	
			}
		};
		MyDebug.print ("android purchase - sending receipt to daeri!");
		JSON ["purchaseData"] = purchaseData;
		addon.ins.daeri.Post (0, "verifyGooglePayLoad", JSON.ToString (), callback);
	}

	/// <summary>
	/// Releases the newPurchasing lock; the loading counter from Purchase was already decremented
	/// in its callback.
	/// </summary>
	public void OnPurchaseFailed (Product i, PurchaseFailureReason p)
	{
		MyDebug.Log (string.Format ("UnityIAP.OnPurchaseFailed : {0} Failed : {1}", i.metadata.localizedTitle, p));
		if (state == State.newPurchasing) {
			state = State.newPurchaseReady;	
		}
	}

	public string localizedPriceString (string iap_item_name_withoutPrefix)
	{
		return controller.products.WithID (iap_item_name_withoutPrefix).metadata.localizedPriceString;
	}

	public decimal localizedPrice (string iap_item_name_withoutPrefix)
	{
		return controller.products.WithID (iap_item_name_withoutPrefix).metadata.localizedPrice;
	}

	/// <summary>
	/// Registers every configured item as Consumable under name_withoutPrefix, the id that Purchase
	/// and the price lookups pass to the store.
	/// </summary>
	public void initialize ()
	{
		var module = StandardPurchasingModule.Instance ();

		var builder = ConfigurationBuilder.Instance (module);

		foreach (data_iap_element item in data.ins.iap.elements) {
			builder.AddProduct (item.name_withoutPrefix, ProductType.Consumable);
		}
		UnityPurchasing.Initialize (this, builder);
	}

	/// <summary>
	/// Checks run in order and each one returns early; without a social login it starts SignIn, and
	/// the caller must call Purchase again afterwards.
	/// </summary>
	public void Purchase (data_iap_element product)
	{
		if (addon.ins.iap.isInitialized == false) {
			MyDebug.Log ("UnityIAP.Purchase : Not Initialized");
			return;
		}
		if (addon.ins.social.isConnected == false) {
			MyDebug.Log ("UnityIAP.Purchase : Need Social SignIn");
			addon.ins.social.SignIn ();
			return;
		}
		
		if (product.isPurchasable == false) {
			MyDebug.Log ("UnityIAP.Purchase : Cannot Purchase");
 			return;
		}

		if (ProcessPurchaseActions.Count > 0) {
			MyDebug.Log ("UnityIAP.Purchase : Has Process Purchase List : " + ProcessPurchaseActions.Count);
			return;	
		}

		if (state == State.newPurchasing) {
			MyDebug.Log ("UnityIAP.Purchase : " + state);
			return;	
		}

		if (state == State.newPurchaseBanned) {
			ui.ins.warning.Add ("warning_iap_banned");
			MyDebug.Log ("UnityIAP.Purchase : " + state);
			return;	
		}

		state = State.newPurchasing;
		++ui.ins.loading.num_loadRequest;
		JSONNode JSON = new JSONClass ();
		JSON ["userId"] = addon.ins.social.id;
		// itemId is the product's index in data.ins.iap.elements, or -1 when it is not in the
		// list.
		JSON ["itemId"].AsInt = data.ins.iap.elements.IndexOf (product);
		JSON ["price"].AsInt = (int)product.price;

		Action<int, string> callback = delegate (int response_status_code, string www_data) {
			if (response_status_code == 200) {
				JSONNode getJson = JSONNode.Parse (www_data);
				MyDebug.print (getJson ["developerPayLoad"].Value);
				// State stays newPurchasing until MyProcessPurchase's callback or OnPurchaseFailed
				// resets it.
				controller.InitiatePurchase (product.name_withoutPrefix, getJson ["developerPayLoad"].Value);	
			} else {
				Debug.Log ("purchase fail");
				ui.ins.alert.alert ("alert_daeri_needConnect", true);
				if (state == State.newPurchasing) {
					state = State.newPurchaseReady;	
				}
			}
			--ui.ins.loading.num_loadRequest;
		};
		addon.ins.daeri.Post (0, "getGooglePayLoad", JSON.ToString (), callback);
	}

	/// <summary>
	/// Mails the reward and records the purchase only when the product has a non-empty reward and
	/// isPurchasable; every call then sets remove-ads, warns about cloud save and refreshes the UI.
	/// </summary>
	public void onPurchaseSuccess (data_iap_element product)
	{
		MyDebug.Log ("Purchase Success / product : " + product);

		if (product != null) {
			MyDebug.Log ("Purchase Success / product : " + product.name_withoutPrefix);	
		}

		if (product.reward != null && product.reward.Count != 0) {
			if (product.isPurchasable == true) {
				player.ins.currency.Adds_Mail (product.reward, Vector3.zero, true, stringFormat.get_language ("mail_shop_overflow"));
				player.ins.iap.purchased.Add (new player_iap_element (product));
			}
		}

		data_events_element Event_now = addon.ins.www.events_skin;
		if (Event_now != null) {
			MyDebug.Log ("Event_now : " + Event_now.name
			+ ", product name : " + product.name
			+ ", name_withoutprefix : " + product.name_withoutPrefix);
			double num = 0;
			// Only ids event_001 to event_012 add every skin of the current skin event; other ids
			// add none here.
			switch (product.name_withoutPrefix) {
			case "event_001":
			case "event_002":
			case "event_003":
			case "event_004":
			case "event_005":
			case "event_006":
			case "event_007":
			case "event_008":
			case "event_009":
			case "event_010":
			case "event_011":
			case "event_012":
				if (Event_now.skins != null && Event_now.skins.Count != 0) {
					int count = Event_now.skins.Count;
					for (int i = 0; i < count; ++i) {
						player.ins.skin.Add (Event_now.skins [i], Vector3.zero, true);
					}
				}
				break;
			}
			MyDebug.Log ("Event_num: " + num);
			CurNumPair pair = new CurNumPair (Event_now.currency, num);
			player.ins.currency.Add_Mail (pair, Vector3.zero, true, stringFormat.get_language ("mail_shop_overflow"));
		}

		addon.ins.facebook.LogPurchase (product);
		player.ins.setting.Set_RemoveAD ();
		addon.ins.daeri.Cloud_Save_Warn ();
		Refresher.UI.Invoke ();
	}

	public void onPurchaseFailed (data_iap_element product)
	{

	}

	public void tryRestore ()
	{
	}

	private void doRestore ()
	{
	}
}
