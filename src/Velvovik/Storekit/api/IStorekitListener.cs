/*
 * Callbacks a storekit provider raises for initialization, purchases, consumption, restores and
 * store-initiated purchases. VelvoVikAppStore implements it, turning initialize outcomes into
 * product lists and purchase outcomes into events.
 */
namespace Velvovik.Storekit.api
{
    public interface IStorekitListener
    {
        void OnPurchaseSuccess(StorekitProduct product);

        void OnPurchaseFail(StorekitProduct product, StorekitPurchaseFailure failureReason, string error);

        void OnConsumeSuccess(StorekitProduct product);

        void OnConsumeFail(string error, StorekitProduct product);

        void OnPurchasesRestoreSuccess();

        void OnPurchasesRestoreFail(string error);

        void OnInitializeSuccess();

        void OnInitializeFail(string error);

        void OnPurchaseInitiatedFromStore(StorekitProduct product);
    }
}
