// Stand-in for the app store's billing (in-app purchases). No store here: after the store
// dialog's time every purchase is answered unpaid. Charge is the store's answer; only test code
// (a subclass among the tests) may answer paid. Restore finds nothing to restore. Logs "[billing] ".
using System.Collections.Generic;
using UnityEngine;

public class InApp : Singleton<InApp>
{
    public delegate void PurchaseCallback(string productId, bool didSucceed);

    private const float storeDialogTime = 1f;

    private Queue<KeyValuePair<string, PurchaseCallback>> pending = new Queue<KeyValuePair<string, PurchaseCallback>>();

    void Awake()
    {
        InitInstance();
    }

    public void PurchaceNonConsumable(string productId, PurchaseCallback callback)
    {
        Debug.Log("[billing] purchase " + productId + ": store dialog open");
        pending.Enqueue(new KeyValuePair<string, PurchaseCallback>(productId, callback));
        Invoke("Answer", storeDialogTime);
    }

    public void Restore()
    {
        Debug.Log("[billing] restore: nothing to restore");
    }

    protected virtual bool Charge(string productId)
    {
        return false;
    }

    void Answer()
    {
        KeyValuePair<string, PurchaseCallback> purchase = pending.Dequeue();
        bool paid = Charge(purchase.Key);
        Debug.Log("[billing] purchase " + purchase.Key + ": " + (paid ? "paid" : "not paid"));
        if (purchase.Value != null)
            purchase.Value(purchase.Key, paid);
    }
}
