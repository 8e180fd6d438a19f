/*
 * Stores a storekit provider can target; VelvoVikAppStore uses Google and reports it through
 * ToString.
 */
namespace Velvovik.Storekit.api
{
    public enum StorekitStore
    {
        Google,
        Amazon,
        iOS,
        Fake,
    }
}
