/*
 * Drives the turtle track strip. The local player's marker is not moved, while two background
 * tiles scroll left by ShiftAmount on each step taken on the infinite path and wrap around to seem
 * endless. Opponents from the cached end-of-content leaderboard are cloned from the local marker,
 * placed ahead by score, and scroll with the track until the steps pass them. Rivals whose score
 * falls inside the current companion path also get a marker on the matching board tile. OnDestroy
 * cancels the tweens and removes the clones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TurtleTracksUI : MonoBehaviour
{
    public Text TimerText;
    public PlayerOnTrack LocalPlayer;
    public Transform OppenentsT;
    public GameObject BG1;
    private RectTransform rt1;
    private RepeatedTrack track1;
    public GameObject BG2;
    private RectTransform rt2;
    private RepeatedTrack track2;
    private float width;
    public float ShiftAmount;
    public float ShiftDuration;
    private List<GameObject> _opponents = new List<GameObject>();
    private InfinitePathTracker _tracker;
    private int count;

    public void Start()
    {
        // Load the local player on to the turtle track
        if (LocalPlayer != null)
        {
            LocalPlayer.Init(ServiceManager.SocialService.MyProfile, 0, true);
        }
        
        // Setup the path tiles
        if (BG1 != null)
        {
            rt1 = BG1.GetComponent<RectTransform>();
            track1 = BG1.GetComponent<RepeatedTrack>();
        }
        if (BG2 != null)
        {
            rt2 = BG2.GetComponent<RectTransform>();
            track2 = BG2.GetComponent<RepeatedTrack>();
        }
        // Lays the tiles side by side, BG1's left edge at 0 and BG2's one width further, which
        // loop relies on when it swaps them.
        if (rt1 != null && rt2 != null)
        {
            width = rt1.rect.width;
            rt1.offsetMin = new Vector2(0, 0);
            rt2.offsetMin = new Vector2(width, 0);
        }
        if (track1 != null)
        {
            track1.Init(count, 2);
        }
        if (track2 != null)
        {
            track2.Init(count, 0);
        }

        _tracker = BoardUtil.InGameModel.MyInfinitePathTracker;
        if (_tracker != null)
        {
            _tracker.StepTakenEvent.Register(onStepTaken);
        }

        // Load any rivals on to the turtle track
        loadPlayers();
        AddRivalFriendsMarkersOnBoard();
    }

    public void AddRivalFriendsMarkersOnBoard()
    {
        if (BoardUtil.IsInfinitePath() && BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyBoardModel != null && BoardUtil.InGameModel.MyBoardModel.CompanionPath != null && _tracker != null)
        {
            List<Vector2Int> path = BoardUtil.InGameModel.MyBoardModel.CompanionPath;
            // sPos is the steps already taken and fPos the step at the last path tile; 10 steps
            // and a 6-tile path give 10 to 15.
            int sPos = _tracker.StepsTaken;
            int fPos = sPos + path.Count - 1;
            
            if (track1 != null && track2 != null && _opponents != null)
            {
                foreach (GameObject playerGO in _opponents)
                {
                    if (playerGO != null)
                    {
                        PlayerOnTrack player = playerGO.GetComponent<PlayerOnTrack>();

                        // Only scores strictly between the ends qualify, so ind runs from 1 to
                        // path.Count - 2; with sPos 10, a score of 12 maps to path[2].
                        if (player != null && player.Score() < fPos && player.Score() > sPos)
                        {
                            int ind = player.Score() - sPos;

                            if (BoardUtil.BoardView != null)
                            {
                                TileView tile = BoardUtil.BoardView.GetTile(path[ind].x, path[ind].y);

                                if (tile != null)
                                {
                                    GameObject go = Util.SpawnFromPrefab("Prefabs/MatchMarathonFriendIconBoard", tile.transform.position);

                                    if (go != null)
                                    {
                                        player.FriendIconBoard = go;

                                        ProfilePicture pp = go.GetComponentInChildren<ProfilePicture>();

                                        if (pp != null)
                                        {
                                            SpriteRenderer sr = pp.GetComponent<SpriteRenderer>();
                                            if (sr != null)
                                            {
                                                // The board icon takes the sprite of the clone's
                                                // Image, so it matches the track marker.
                                                Image img = player.GetComponent<Image>();

                                                if (img != null && img.sprite != null)
                                                {
                                                    sr.sprite = img.sprite;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void onStepTaken(int steps)
    {       
        if (LocalPlayer != null)
        {
            LocalPlayer.animateFollowThrough();
        }

        // Shift the turtle track
        if (BG1 != null && BG2 != null)
        {
            shift(BG1.gameObject, rt1);
            shift(BG2.gameObject, rt2);

            // Both tiles move one ShiftAmount, and once ShiftDuration has passed, loop moves any
            // tile that has gone fully off the left edge.
            LeanTween.delayedCall(gameObject, ShiftDuration, loop);
        }

        // Shift the opponents along with the track
        if (_opponents != null)
        {
            for (int i = 0; i < _opponents.Count; i++)
            {
                GameObject playerGO = _opponents[i];

                if (playerGO != null)
                {                    
                    PlayerOnTrack player = playerGO.GetComponent<PlayerOnTrack>();

                    // An opponent scrolls while the reported steps stay at most its score + 1, so
                    // with score 5 it moves on steps up to 6 and after that is no longer moved.
                    if (player != null && steps <= player.Score() + 1)
                    {
                        shift(playerGO, playerGO.GetComponent<RectTransform>());
                    }
                }
            }
        }        
    }
    
    private void shift(GameObject bg, RectTransform rt)
    {
        if(bg != null && rt != null)
        {
            float moved = 0f;
            // A shift only changes anchoredPosition, so each call moves a full ShiftAmount on top
            // of any shift still running.
            LeanTween.value(bg, 0f, ShiftAmount, ShiftDuration)
                .setEase(LeanTweenType.easeInOutSine)
                .setOnUpdate((float value) =>
                {
                    // Subtracting only the change since the last update makes the eased tween
                    // total exactly ShiftAmount: values 0.2, 0.7 and 1.0 move 0.2, 0.5 and 0.3.
                    rt.anchoredPosition = new Vector2(rt.anchoredPosition.x - (value - moved), rt.anchoredPosition.y);
                    moved = value;
                });
        }
    }

    private void loop()
    {
        if (rt1 != null)
        {
            // A tile whose left edge reaches -width is off screen, so it is placed one width right
            // of the other tile and re-initialized; with width 800 it lands at the other's x +
            // 800.
            if (rt1.offsetMin.x <= -width)
            {
                rt1.anchoredPosition = new Vector2(rt2.anchoredPosition.x + width, 0);
                track1.Init(count, 0);
            }
        }
        if (rt2 != null)
        {
            if (rt2.offsetMin.x <= -width)
            {
                rt2.anchoredPosition = new Vector2(rt1.anchoredPosition.x + width, 0);
                track2.Init(count, 0);
            }
        }
    }
    private List<BasicLeaderboardModel> getPlayersOnTrack()
    {
        int mostOffendingPlayer = 0;

        List<BasicLeaderboardModel> playersAhead = new List<BasicLeaderboardModel>();

        EndOfContentEvent contentEvent = EndOfContentEvent.Get();
        if (contentEvent != null)
        {
            for (int i = contentEvent.CachedLeaderboard.Count - 1; i >= 0; i--)
            {
                BasicLeaderboardModel playerModel = contentEvent.CachedLeaderboard[i];

                if (playerModel != null)
                {
                    // Walks the leaderboard from its last entry and skips any score equal to the
                    // last added one or up to two below it. Scores met as 12, 11, 10, 7 keep 12
                    // and 7, and a first score of 0 is skipped.
                    if (playerModel.Score != mostOffendingPlayer && playerModel.Score != mostOffendingPlayer - 1 && playerModel.Score != mostOffendingPlayer - 2)
                    {
                        mostOffendingPlayer = playerModel.Score;
                        playersAhead.Add(playerModel);
                    }
                }
            }
        }

        return playersAhead;
    }
    private void loadPlayers()
    {
        List<BasicLeaderboardModel> playersAhead = getPlayersOnTrack();
        foreach (BasicLeaderboardModel playerModel in playersAhead)
        {
            // Each opponent is a clone of the local marker, made active and then moved under
            // OppenentsT.
            GameObject go = (GameObject)Instantiate(LocalPlayer.gameObject, transform);
            if (go != null)
            {
                go.name = "Opponent";
                _opponents.Add(go);
                go.SetActive(true);

                RectTransform rt = go.GetComponent<RectTransform>();
                if (rt != null)
                {
                    rt.SetParent(OppenentsT);
                    rt.position = LocalPlayer.transform.position;
                    // Placed right of the local marker by ShiftAmount times score plus one; with
                    // ShiftAmount 100 and score 4 that is 500, which onStepTaken takes back one
                    // ShiftAmount per step.
                    rt.anchoredPosition = new Vector2(rt.anchoredPosition.x + (ShiftAmount * (playerModel.Score + 1)), rt.anchoredPosition.y);
                }

                PlayerOnTrack pot = go.GetComponent<PlayerOnTrack>();
                if (pot != null)
                {
                    pot.Init(playerModel.Player.MySocialFriend, playerModel.Score, false); // Use the score
                }
            }
        }
    }
    private void OnDestroy()
    {
        // Stops the pending loop call and the tile tweens, then each opponent's tweens before its
        // clone is destroyed, so no update callback runs on removed objects.
        LeanTween.cancel(gameObject);

        if (BG1 != null)
        {
            LeanTween.cancel(BG1.gameObject);
        }
        if(BG2 != null)
        {
            LeanTween.cancel(BG2.gameObject);
        }

        if (_opponents != null)
        {
            for (int i = 0; i < _opponents.Count; i++)
            {
                GameObject playerGO = _opponents[i];

                if (playerGO != null)
                {
                    LeanTween.cancel(playerGO);
                    Destroy(playerGO);
                }
            }

            _opponents.Clear();
        }
    }
}
