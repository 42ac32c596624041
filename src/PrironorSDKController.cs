/*
 * Holds a single eagerly created instance for purchase-related SDK calls. ShowAlert forwards the
 * localized no-network text to the SDK whatever its argument, and GetProductPrice returns the id
 * it was given.
 */
using LitJson;
using Prironor.HTTP;

public class PrironorSDKController
{
    private static PrironorSDKController _instance = new PrironorSDKController();
    public static PrironorSDKController GetInstance()
    {
        return _instance;
    }
    public System.Action<string[]> OnGetRestoreProductIdSuccess;
    public void PurchaseProduct(string productId, RequestDelegate reqDelegate)
    {
    }
    public void GetProductInfo(string productIds)
    {
    }

    public void ShowAlert(string info = null)
    {
        SDKUnityCore.instance.ShowAlert(HLocalizationManager.Localize("tip_net_not_connect"));
    }
    public string GetProductPrice(string produceId)
    {
        return produceId;
    }
    public void CheckRestore()
    {
    }
    public void ShowBBS()
    {
    }
}
