/*
 * Forwards IAP setup and purchases to the addon_iap_unity found on the same object in Awake, so
 * Initialize works only after Awake.
 */
using UnityEngine;

public class addon_iap : MonoBehaviour
{
	public bool isInitialized;

	private IGarlicIapInterface worker;

	private void Awake ()
	{
		worker = GetComponent<addon_iap_unity> ();
	}

	public void Initialize ()
	{
		worker.initialize ();
	}

	public void Purchase (data_iap_element product)
	{
		worker.Purchase (product);
	}
}

public interface IGarlicIapInterface
{
	void initialize ();

	void Purchase (data_iap_element product);
}
