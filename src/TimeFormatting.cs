/*
 * Extension methods that turn the gap between a DateTime and local DateTime.Now into a short
 * label. MessageDisplayTime measures the time since a moment, and CountdownDisplayTime measures
 * the time left until one. Each uses its largest unit, from weeks down, plus at most one smaller
 * unit, which is dropped when it is zero. Gaps below the smallest unit, including negative ones,
 * return null.
 */
using System;

public static class TimeFormatting
{
    public static string MessageDisplayTime(this DateTime messageTime)
    {
        var diffTime = DateTime.Now - messageTime;

        string output = null;
        // Example: 17 days 5 hours gives "2 wk 3 d". Hours are never shown at the week scale.
        if (diffTime.Days >= 7) {
            int days = diffTime.Days % 7;
            if (days != 0) {
                output = string.Format("{0} wk {1} d", diffTime.Days / 7, days);
            } else {
                output = string.Format("{0} wk", diffTime.Days / 7);
            }
        } else if (diffTime.Days >= 1) {
            // Example: exactly 1 day 0 hours gives "1 d".
            if (diffTime.Hours != 0) {
                output = string.Format("{0} d {1} hr", diffTime.Days, diffTime.Hours);
            } else {
                output = string.Format("{0} d", diffTime.Days);
            }
        } else if (diffTime.Hours >= 1) {
            if (diffTime.Minutes != 0) {
                output = string.Format("{0} hr {1} min", diffTime.Hours, diffTime.Minutes);
            } else {
                output = string.Format("{0} hr", diffTime.Hours);
            }
        } else if (diffTime.Minutes >= 1) {
            // Seconds are ignored here, so anything under one minute, or any time in the future,
            // returns null.
            output = string.Format("{0} min", diffTime.Minutes);
        }

        return output;
    }
    public static string CountdownDisplayTime(this DateTime countdownTime)
    {
        // A moment already past gives a negative span, so no branch matches and null is returned.
        var diffTime = countdownTime - DateTime.Now;

        string output = null;
        if (diffTime.Days >= 7) {
            int days = diffTime.Days % 7;
            if (days != 0) {
                output = string.Format("{0} wk {1} d", diffTime.Days / 7, days);
            } else {
                output = string.Format("{0} wk", diffTime.Days / 7);
            }
        } else if (diffTime.Days >= 1) {
            if (diffTime.Hours != 0) {
                output = string.Format("{0} d {1} hr", diffTime.Days, diffTime.Hours);
            } else {
                output = string.Format("{0} d", diffTime.Days);
            }
        } else if (diffTime.Hours >= 1) {
            if (diffTime.Minutes != 0) {
                output = string.Format("{0} hr {1} min", diffTime.Hours, diffTime.Minutes);
            } else {
                output = string.Format("{0} hr", diffTime.Hours);
            }
        } else if (diffTime.Minutes >= 1) {
            // Unlike MessageDisplayTime, the countdown shows seconds: 2 min 5 s gives "2 min 5 s".
            if (diffTime.Seconds != 0) {
                output = string.Format("{0} min {1} s", diffTime.Minutes, diffTime.Seconds);
            } else {
                output = string.Format("{0} min", diffTime.Minutes);
            }
        } else if (diffTime.Seconds >= 1) {
            output = string.Format("{0} s", diffTime.Seconds);
        }

        return output;
    }

}
