namespace notifications.api
{
    /// <summary>
    /// The repeat interval of a repeating notification
    /// </summary>
    public enum RepeatInterval
    {
        /// <summary>
        /// Send as a month interval
        /// </summary>
        Month,
        
        /// <summary>
        /// Send as a day interval
        /// </summary>
        Day,
        
        /// <summary>
        /// Send as an hour interval
        /// </summary>
        Hour,
        
        /// <summary>
        /// Send as a minute interval
        /// </summary>
        Minute,
        
        /// <summary>
        /// Send as a second interval
        /// </summary>
        Second,

        /// <summary>
        /// Sends as a weekly interval
        /// </summary>
        Week,
    }
}
