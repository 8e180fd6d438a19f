/*
 * Kinds of store product: consumable, non-consumable, subscription, or Unknown.
 */
namespace Velvovik.Storekit.api
{
    public enum StorekitProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
        Unknown,
    }
}
