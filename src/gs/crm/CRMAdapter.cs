/*
 * Declares an adapter that opens a store for the given app id string.
 */
namespace gs.crm
{
    public interface CRMAdapter
    {
        void OpenStore(string appID);
    }
}
