/*
 * Log severity levels, numbered higher for more severe, from VERBOSE 2 to ASSERT 7.
 */
namespace Velvovik.Core.Context.Models
{
    public enum LogSeverity
    {
        ASSERT  = 7,
        ERROR   = 6,
        WARNING = 5,
        INFO    = 4,
        DEBUG   = 3,
        VERBOSE = 2,
    }
}
