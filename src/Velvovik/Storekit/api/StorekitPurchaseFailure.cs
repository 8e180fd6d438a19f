/*
 * Reasons a purchase can fail, passed to IStorekitListener.OnPurchaseFail alongside the error
 * text.
 */
namespace Velvovik.Storekit.api
{
    public enum StorekitPurchaseFailure
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        Unknown
    }
}
