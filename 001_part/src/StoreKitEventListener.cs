/*
 * Declares store result codes, with positive values for success and negative values for each kind
 * of failure; the class has no behavior of its own.
 */
using UnityEngine;

public class StoreKitEventListener : MonoBehaviour
{
	public const int SUCCESS = 1;
	public const int SUCCESS_RECEIPTVALIDATIONSUCCESSFUL = 10;
	public const int FAIL_RESTORETRANSACTIONS = -1;
	public const int FAIL_PURCHASECANCELLED = -2;
	public const int FAIL_PURCHASEFAILED = -3;
	public const int FAIL_PRODUCTLISTREQUESTFAILED = -4;
	public const int FAIL_RECEIPTVALIDATIONFAILED = -5;
}
