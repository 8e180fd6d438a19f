using UnityEngine;

/* Defines a product that can be offered in the store.
*/

[System.Serializable]
public class StoreProduct
{
    /// <summary>
    /// These fields are serialized so Unity can store the product. The public properties only read
    /// them.
    /// </summary>
    [SerializeField] private string _sku;
    [SerializeField] private string _localizedPrice;

    public StoreProduct(string sku, string localizedPrice)
    {
        _sku = sku;
        _localizedPrice = localizedPrice;
    }

    public string Sku { get { return _sku; } }

    /// <summary>
    /// The price to display to the user. Localized to their currency.
    /// 
    /// This property may be null if we are currently fetching store
    /// data from the server.
    /// </summary>
    public string LocalizedPrice { get { return _localizedPrice; } }
}
