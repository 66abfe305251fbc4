// Stand-in for the in-app billing script, not its code: there is no store here. A purchase never
// completes and no local prices are found; only a test's own call completes one, which then
// reports it to the page as the real one would.
using UnityEngine;

public class Purchaser : MonoBehaviour
{
    public static Purchaser instance;

    public string tokenPackID1 = "tokenpack1";
    public string tokenPackID2 = "tokenpack2";
    public string tokenPackID3 = "tokenpack3";
    public string tokenPackID4 = "tokenpack4";
    public string tokenPackID5 = "tokenpack5";
    public string tokenPackID6 = "tokenpack6";

    public string lastRequested { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public void BuyConsumable(string productId)
    {
        lastRequested = productId;
        Debug.Log("BuyProductID FAIL. Not initialized: no store for " + productId);
    }

    public void getLocalIAP()
    {
        Debug.Log("getLocalIAP: no store, no products");
    }

    // For a test alone: the store completes the purchase of productId.
    public void CompletePurchaseForTest(string productId, string receiptId, string purchaseToken)
    {
        obraNo_Site_Loader.instance.iapCallBackToServer(receiptId, productId, purchaseToken, "racegame.stand-in", "");
    }
}
