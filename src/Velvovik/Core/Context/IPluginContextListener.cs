/*
 * Callback contract for objects that receive PluginEvent notifications.
 */
using Velvovik.Core.Context.Models;

namespace Velvovik.Core.Context
{
    public interface IPluginContextListener
    {
        void OnEventReceived(PluginEvent e);
    }
}
