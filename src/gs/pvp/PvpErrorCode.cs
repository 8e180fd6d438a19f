/*
 * Lists the error codes for PVP operations, covering event timing, group membership,
 * qualification, retries and reward calculation and acknowledgement.
 */
namespace gs.pvp
{
    public enum PvpErrorCode
    {
        /// <summary>
        /// As the first member without an explicit value, UNKNOWN is 0 and therefore the enum's
        /// default.
        /// </summary>
        UNKNOWN,
        EVENT_NOT_OVER,
        EVENT_OVER,
        EXCEEDED_MAX_GROUP_SIZE,
        GROUP_ASSIGNMENT_OVER,
        INVALID_EVENT,
        MAX_RETRIES_REACHED,
        REWARD_ALREADY_CALCULATED,
        REWARD_TIME_NOT_REACHED,
        USER_ALREADY_IN_GROUP,
        USER_NOT_IN_GROUP,
        FINAL_REWARD_NOT_CALCULATED,
        FINAL_REWARD_ALREADY_ACKED,
        USER_NOT_QUALIFIED
    }
}
