/*
 * Submits a RatingVote and fetches votes for a list of story ids, reporting through callbacks.
 * Failures arrive as a string.
 */
using System.Collections.Generic;

namespace gs.rating
{
    public interface Rating
    {
        void Vote(RatingVote vote, System.Action successCallback, System.Action<string> failureCallback);
        void GetVotes(List<string> storyIds, System.Action<List<object>> successCallback, System.Action<string> failureCallback);
    }
}
