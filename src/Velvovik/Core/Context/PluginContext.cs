namespace Velvovik.Core.Context
{
    /// <summary>
    /// The context a native plugin is initialized with. No native plugin is present in this build.
    /// </summary>
    public class PluginContext
    {
    }
}
