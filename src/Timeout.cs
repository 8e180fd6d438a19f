using System;

public class Timeout
{
    private DateTime _timeToTimeout;
    bool _isTimerRunning;

    public Timeout()
    {
        //initialize to an expired state
    }


    /// <summary>
    /// Gets a value indicating whether the timeout is complete.
    /// </summary>
    /// <value>
    ///  <c>true</c> if this instance is complete; otherwise, <c>false</c>.
    /// </value>
    public bool IsComplete
    {
        get
        {
            bool retVal = true;
            if (this._isTimerRunning)
            {
                // Expiry is compared in UTC, so local time zone changes do not move it. Once
                // expired, the timer stops itself, so Begin may follow without Complete.
                retVal = this._timeToTimeout < DateTime.UtcNow;

                if (retVal)
                {
                    this._isTimerRunning = false;
                }
            }
            return retVal;
        }
    }

    public void Begin(float seconds)
    {	
		// Begin needs a stopped timer: call Complete first, or let IsComplete report true.
		Assert.That(!this._isTimerRunning, "You should call complete before restarting the timeout.");
        _isTimerRunning = true;
        _timeToTimeout = DateTime.UtcNow + TimeSpan.FromSeconds(seconds);
    }

    public void Complete()
    {
        this._isTimerRunning = false;
    }
}
