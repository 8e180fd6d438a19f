namespace Velvovik.Core.Context.Models
{
    /// <summary>
    /// An event raised by a native plugin through its context.
    /// </summary>
    public class PluginEvent
    {
    }
}
