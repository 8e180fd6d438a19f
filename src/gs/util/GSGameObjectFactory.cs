/*
 * Provides a PopupFactory to callers through a single method.
 */
using gs.popup;
using gs.system;

namespace gs.util
{
    public interface GSGameObjectFactory
    {
        PopupFactory GetPopupFactory();
    }
}
