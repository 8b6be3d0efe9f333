/*
 * Logs each purchase's price to Facebook as a KRW amount.
 */
using Facebook.Unity;
using UnityEngine;

public class addon_facebook : MonoBehaviour
{
	public void LogPurchase (data_iap_element product)
	{
		FB.LogPurchase (product.price, "KRW");
	}
}
