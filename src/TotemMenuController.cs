/*
 * Builds and animates a post-level friends leaderboard, shown as a scrolling stack of rows. Start
 * chooses the data source. It fetches real friend scores through the social service, builds a
 * generated board when debug testing or the fake-leaderboard config flag is on, or otherwise
 * closes the panel. Both builders create a visible row and a layout-only fake bar for each entry,
 * record them in _entries and _localPlayer, size ScrollPanel and then call StartAnimation. On a
 * new high score the local player's row climbs up one rank per step while the scroll view tweens
 * toward it; otherwise the view jumps straight to the player's position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TotemMenuController : MonoBehaviour
{
    public Canvas MainCanvas;
    public GameObject TotemAnimalPrefab;
    public GameObject TotemAnimalFakePrefab;
    public Camera MainCamera;
    public RectTransform ScrollPanel;
    public Canvas ScrollLowCanvas;
    public Canvas ScrollMidCanvas;
    public RectTransform FakeScrollPanel;
    public ScrollRect ScrollView;
    public Image ScrollCollider;
    public Text LevelText;

    [Header("Debug Testing")]
    public bool DebugTestingOn = false;
    public int DebugEntryAmount = 10;
    public int DebugPlayerRank = 3;
    public GameObject DebugRefreshButton;
    public ParticleManager ParticleMangerPrefab;

    private PlayerLevelInfo[] _leaderboard;
    /// <summary>
    /// Every row controller created by the last build, in rank order; UpdateEntries and
    /// GetScrollViewValue both depend on its Count.
    /// </summary>
    private List<TotemAnimalController> _entries;
    /// <summary>
    /// The local player's row; StartAnimation does nothing while this is null.
    /// </summary>
    private TotemAnimalController _localPlayer;
    /// <summary>
    /// Decides whether the climb animation plays; the fake and debug path forces it to true.
    /// </summary>
    private bool _isNewHigh = false;

    /// <summary>
    /// Height in panel units of one row; ScrollPanel's height is the number of built rows times
    /// this, so 7 rows give 336.
    /// </summary>
    private const float _elementHeight = 48;
    /// <summary>
    /// When more rows than this must be climbed, StepAnimation lengthens the scroll tween by 0.03 s
    /// for each extra row.
    /// </summary>
    private const int _baseMaxMovementAmount = 20;

    private void Start()
    {
        // Created before any branch runs so that the builders' null checks on _entries pass.
        _entries = new List<TotemAnimalController>();

        if (MainCanvas != null)
        {
            MainCanvas.worldCamera = CameraManager.GetUICamera();
        }

        if (MainCamera != null)
        {
            MainCamera.transform.position = CameraManager.GetCameraPosition();
            MainCamera.transform.rotation = CameraManager.GetCameraRotation();
        }

        if (LevelText != null)
        {
            LevelText.text = Localizer.Key("level_title_v0", GameManager.PostGameInfo.level.ToString());
        }

        // Real scores are used only when the player is connected to social or CanJam is set and
        // the fake flag is off; this branch returns, so the debug path below never runs in that
        // case.
        if (ServiceManager.SocialService.IsSocialConnected || GameManager.CanJam)
        {
            if (!GameConfig.instance.FAKE_TOTEM_LEADERBOARD)
            {
                _isNewHigh = GameManager.PostGameInfo.newHighScore;

                var socialPlayerList = ServiceManager.SocialService.AppFriends;
                var hasValidSocialPlayer = ServiceManager.SocialService.IsSocialConnected || GameManager.CanJam;
                // With no friends there is nothing to rank, so the panel closes instead of waiting
                // for scores.
                if (hasValidSocialPlayer && socialPlayerList != null && socialPlayerList.Any())
                {
                    OnAppFriendsUpdated();
                }
                else
                {
                    ClosePanel();
                }

                if (DebugRefreshButton != null)
                {
                    DebugRefreshButton.SetActive(false);
                }

                if (BoardUtil.BoardRoot != null)
                {
                    BoardUtil.BoardRoot.SetActive(false);
                }
                
                return;
            }
        }

        // Reached when there is no social connection, or when the fake flag is set; any other case
        // closes the panel.
        if(DebugTestingOn || GameConfig.instance.FAKE_TOTEM_LEADERBOARD)
        {
            // The generated board needs a ParticleManager, so one is spawned from the prefab when
            // none exists in the scene.
            if (ParticleManager.instance == null) {
                ParticleManager particleManager = Instantiate(ParticleMangerPrefab);
                if (particleManager == null)
                {
                    Log.Warning(this, "Debug Test Mode: Failed to instantiate particle manager");
                }
            }

            // Forced to true so that generated data always shows the climb.
            _isNewHigh = true;

            // The refresh button is shown only for debug testing, not for the fake board.
            if (DebugRefreshButton != null && !GameConfig.instance.FAKE_TOTEM_LEADERBOARD)
            {
                DebugRefreshButton.SetActive(true);
            }

            // The local player's rank must fall inside the generated list, for example rank 3 of
            // 10.
            if (DebugPlayerRank <= DebugEntryAmount)
            {
                TestLeaderboard();
            }
            else
            {
                Log.Warning(this, "DebugPlayerRank must be lower or equal to DebugEntryAmount!");
            }
        }
        else
        {
            ClosePanel();
        }

        // Hides the board in every branch that reaches this point, including the branch that just
        // closed the panel.
        if(BoardUtil.BoardRoot != null)
        {
            BoardUtil.BoardRoot.SetActive(false);
        }
    }

    private void OnAppFriendsUpdated()
    {
        // Requests the scores for the level just played; the results arrive asynchronously in
        // OnStatsReceived.
        ServiceManager.SocialService.GetSocialHighScoresForLevel(
            GameManager.PostGameInfo.level, true, PlayerState.MaxLevelCompleted, OnStatsReceived);
    }

    private void OnStatsReceived(LevelScoresResult result)
    {
        // Any response other than Ok leaves the panel open with no rows and no animation.
        if (result.Response == ResponseCode.Ok)
        {
            _leaderboard = result.LevelScores;
            RefreshLeaderboardElements();
        }
    }

    private void RefreshLeaderboardElements()
    {
        // If any reference is missing, no rows are built, but the scroll reset and StartAnimation
        // below still run; StartAnimation then does nothing because _localPlayer is unset.
        if (_leaderboard != null && TotemAnimalPrefab != null && TotemAnimalFakePrefab != null &&
            _entries != null && ScrollPanel != null && FakeScrollPanel != null)
        {
            var actualEntries = 0;
            // The local player's 1-based rank, which stays 0 until that row is reached; each row
            // is given the value known at the moment it is created.
            var localPlayerIndex = 0;
            for (var i = 0; i < _leaderboard.Length; i++)
            {
                var isLocalPlayer = false;
                SocialFriend socialData = null;
                PlayerData playerData = null;

                if (_leaderboard[i] != null)
                {
                    // The local row is built from the player's own state rather than from the
                    // friends list, and falls back to a locally built profile when MyProfile is
                    // null.
                    if (_leaderboard[i].IsMyInfo)
                    {
                        isLocalPlayer = true;
                        var creature = PlayerState.GetFavoriteCreature();
                        localPlayerIndex = i + 1;

                        socialData = ServiceManager.SocialService.MyProfile;
                        if (socialData == null)
                        {
                            string id = ServiceManager.M3AClient.ClientId;
                            socialData = new SocialFriend(id, Localizer.Key("you"), ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(id), false);
                        }

                        playerData = new PlayerData(
                            "local",
                            PlayerState.MaxLevelCompleted,
                            creature,
                            PlayerState.GetFavoriteHat(creature),
                            Localizer.Key("you"),
                            PlayerState.IsSpecialProp(creature),
                            1
                        );
                    }
                    else
                    {
                        var friendId = _leaderboard[i].FriendId;
                        // Other rows are matched to the cached friends list by id. An entry with
                        // no match keeps socialData null and gets no row, although later rows
                        // still use their leaderboard position i + 1 as their rank.
                        var leaderboardItem = ServiceManager.SocialService.AppFriends.FirstOrDefault(f => f.MySocialFriend.Id == friendId);

                        if (leaderboardItem != null)
                        {
                            socialData = leaderboardItem.MySocialFriend;
                            playerData = leaderboardItem.MyPlayerData;
                        }
                    }
                }
                
                if (socialData != null)
                {
                    actualEntries++;

                    // Each entry gets a fake bar in FakeScrollPanel, which is handed to the row in
                    // Init, and a visible row on one of two canvases.
                    GameObject fakeBar = Instantiate(TotemAnimalFakePrefab);
                    if (fakeBar != null)
                    {
                        fakeBar.transform.SetParent(FakeScrollPanel);
                    }

                    GameObject newElement = Instantiate(TotemAnimalPrefab);
                    if (newElement != null)
                    {
                        // The local row sits on the mid canvas, apart from the others;
                        // UpdateMidCanvas later turns off that canvas's sorting override.
                        if (isLocalPlayer)
                        {
                            if (ScrollMidCanvas != null)
                            {
                                newElement.transform.SetParent(ScrollMidCanvas.transform);
                            }
                        }
                        else if (ScrollLowCanvas != null)
                        {
                            newElement.transform.SetParent(ScrollLowCanvas.transform);
                        }

                        Util.ResetTransformLocal(newElement);

                        TotemAnimalController controller = newElement.GetComponent<TotemAnimalController>();
                        if (controller != null)
                        {
                            controller.Init(ScrollPanel, i + 1, _leaderboard[i].HighScore, socialData, playerData, _leaderboard.Length, fakeBar, localPlayerIndex, _isNewHigh);
                            _entries.Add(controller);

                            // Only the first row flagged as the player's own is kept as the local
                            // player.
                            if (isLocalPlayer && _localPlayer == null)
                            {
                                _localPlayer = controller;
                            }
                        }
                    }
                }
            }
            
            // Only built rows are counted, so skipped entries take up no space.
            ScrollPanel.sizeDelta = new Vector2(ScrollPanel.sizeDelta.x, actualEntries * _elementHeight);
        }

        if (ScrollView != null)
        {
            // A normalized position of 0 is the bottom of a ScrollRect, so the view starts at the
            // lowest ranks.
            ScrollView.verticalNormalizedPosition = 0;
        }
        StartAnimation();
    }

    /// <summary>
    /// Generates the same structure as RefreshLeaderboardElements from random data. The local
    /// player sits at DebugPlayerRank, placeholder rivals fill every other slot, and each row gets
    /// a random score from 1000 to 9999.
    /// </summary>
    public void TestLeaderboard()
    {
        if (TotemAnimalPrefab != null && TotemAnimalFakePrefab != null && _entries != null && ScrollPanel != null && FakeScrollPanel != null)
        {
            var actualEntries = 0;
            // Cleared so that a debug refresh does not keep controllers whose objects
            // OnDebugRefreshPressed destroyed.
            _entries.Clear();

            var localPlayerIndex = 0;
            // For the fake board the player is always first and the list has 10 to 14 rows,
            // because the integer form of Random.Range excludes its upper bound.
            if(GameConfig.instance.FAKE_TOTEM_LEADERBOARD == true)
            {
                DebugPlayerRank = 1;
                DebugEntryAmount = UnityEngine.Random.Range(10, 15);
            }
            for (var i = 0; i < DebugEntryAmount; i++)
            {
                var isLocalPlayer = false;
                SocialFriend socialData = null;
                PlayerData playerData = null;

                if (i == DebugPlayerRank - 1)
                {
                    isLocalPlayer = true;
                    localPlayerIndex = i + 1;
                    string creature = PlayerState.GetFavoriteCreature();
                    
                    // Falls back to a default creature so that the local row always has an animal
                    // to show.
                    if (string.IsNullOrEmpty(creature))
                    {
                        creature = "animalLion";
                    }

                    socialData = new SocialFriend("local", "you", null, false);
                    playerData = new PlayerData(
                        "local",
                        PlayerState.MaxLevelCompleted,
                        creature,
                        PlayerState.GetFavoriteHat(creature),
                        Localizer.Key("you"),
                        PlayerState.IsSpecialProp(creature),
                        1
                    );
                }
                else
                {
                    socialData = new SocialFriend("person", "person" + UnityEngine.Random.Range(0, 10), null, false);
                    playerData = new PlayerData("person", 100, "animalLion", null, "person" + UnityEngine.Random.Range(0, 10), false, 1);
                }

                if (socialData != null)
                {
                    actualEntries++;

                    GameObject fakeBar = Instantiate(TotemAnimalFakePrefab);
                    if (fakeBar != null)
                    {
                        fakeBar.transform.SetParent(FakeScrollPanel);
                    }

                    GameObject newElement = Instantiate(TotemAnimalPrefab);
                    if (newElement != null)
                    {
                        if (isLocalPlayer)
                        {
                            if (ScrollMidCanvas != null)
                            {
                                newElement.transform.SetParent(ScrollMidCanvas.transform);
                            }
                        }
                        else if (ScrollLowCanvas != null)
                        {
                            newElement.transform.SetParent(ScrollLowCanvas.transform);
                        }
                        Util.ResetTransformLocal(newElement);

                        TotemAnimalController controller = newElement.GetComponent<TotemAnimalController>();
                        if (controller != null)
                        {
                            controller.Init(ScrollPanel, i + 1, UnityEngine.Random.Range(1000, 10000), socialData, playerData, DebugEntryAmount, fakeBar, localPlayerIndex, _isNewHigh);
                            _entries.Add(controller);

                            // Unlike the real builder, each local row found here replaces
                            // _localPlayer, which matters across refreshes.
                            if (isLocalPlayer)
                            {
                                _localPlayer = controller;
                            }
                        }
                    }
                }
            }

            ScrollPanel.sizeDelta = new Vector2(ScrollPanel.sizeDelta.x, actualEntries * _elementHeight);

            if (ScrollView != null)
            {
                ScrollView.verticalNormalizedPosition = 0;
            }

            // This call sits inside the guard, so nothing animates when a reference is missing.
            StartAnimation();
        }
    }

    public void ClosePanel()
    {
        SoundManager.PlaySFX("popup_close");
        // Pops the menu by its registered name.
        MenuManager.PopMenu("TotemMenu", 0.01f, false);
    }

    public void OnBoastPressed()
    {
        // Without score tiers, nothing is published and the panel stays open.
        if (GameManager.PostGameInfo.scoreTiers != null)
        {
            var starRating = 0;
            // Counts how many of the first three tiers the score reaches; for example, tiers 1000,
            // 2000 and 3000 with a score of 2500 give 2 stars.
            var maxStars = Mathf.Min(GameManager.PostGameInfo.scoreTiers.Length, 3);
            for (var i = 0; i < maxStars; i++)
            {
                if (GameManager.PostGameInfo.score >= GameManager.PostGameInfo.scoreTiers[i])
                {
                    starRating++;
                }
            }

            ServiceManager.SocialService.PublishBoastScore(starRating, GameManager.PostGameInfo.score, GameManager.PostGameInfo.level, null);

            ClosePanel();
        }
    }

    public void OnDebugRefreshPressed()
    {
        // Stops tweens on this object before the rows are rebuilt.
        LeanTween.cancel(gameObject);

        // Acts only when DebugTestingOn is set; the fake-board path has no refresh.
        if (DebugTestingOn)
        {
            if (FakeScrollPanel != null)
            {
                // Destroy takes effect at the end of the frame, so the old rows are still present
                // while TestLeaderboard adds the new ones.
                foreach (Transform t in FakeScrollPanel)
                {
                    Destroy(t.gameObject);
                }
            }

            if (ScrollLowCanvas != null)
            {
                foreach (Transform t in ScrollLowCanvas.transform)
                {
                    Destroy(t.gameObject);
                }
            }

            if (ScrollMidCanvas != null)
            {
                foreach (Transform t in ScrollMidCanvas.transform)
                {
                    Destroy(t.gameObject);
                }
            }

            if (DebugPlayerRank <= DebugEntryAmount)
            {
                TestLeaderboard();
            }
            else
            {
                Log.Warning(this, "DebugPlayerRank must be lower or equal to DebugEntryAmount!");
            }
        }
    }

    private void StartAnimation()
    {
        if (_localPlayer != null && _entries != null)
        {
            SoundManager.PlaySFX("leaderboard_rise");

            // Places the local row before deciding how to animate.
            _localPlayer.InitLocalPosition();
            // The climb runs only with a new high score, more than one row and at least one row
            // below the player's LocalRankIndex. For example, 10 rows with index 9 leave none
            // below, so the view just jumps.
            if (_entries.Count > 1 && _entries.Count - (_localPlayer.LocalRankIndex + 1) > 0 && _isNewHigh)
            {
                if (ScrollCollider != null)
                {
                    // Blocks touches on the scroll area during the climb; UpdateMidCanvas turns
                    // input back on.
                    ScrollCollider.raycastTarget = false;
                }

                StartCoroutine(StepAnimation());
            }
            else
            {
                _localPlayer.UpdateRankVisuals(_localPlayer.LocalRankIndex + 1);

                if (ScrollView != null)
                {
                    ScrollView.verticalNormalizedPosition = GetScrollViewValue();
                }
            }
        }
    }

    private IEnumerator StepAnimation()
    {
        // Waits for the end of the frame so the newly built rows have been laid out before their
        // positions are used.
        yield return new WaitForEndOfFrame();
        
        // Snaps every row into place instantly as the starting state.
        UpdateEntries(0.01f, true);

        if (_localPlayer != null && _entries != null)
        {
            // The number of rows the player passes; 10 rows with LocalRankIndex 2 give 7.
            var amountMoving = _entries.Count - (_localPlayer.LocalRankIndex + 1);

            var animMultiplier = 1f;
            // Climbs of two rows or fewer run at half time, matching the halving in
            // AnimateTotemScroll.
            if(amountMoving <= 2)
            {
                animMultiplier = 0.5f;
            }

            var animDuration = 0.3f;
            if (amountMoving > 0)
            {
                // The total movement duration is split evenly across the steps, so 7 moving rows
                // get one seventh each.
                animDuration = GameConfig.instance.UI.TotemMovementDuration / amountMoving;
            }

            float addedDuration = 0;
            if (amountMoving > _baseMaxMovementAmount)
            {
                // For example, 25 moving rows add 0.03 × 5 = 0.15 s to the scroll tween.
                addedDuration = 0.03f * (amountMoving - _baseMaxMovementAmount);
            }

            _localPlayer.MoveLocalUpToPosition(addedDuration, amountMoving);
            AnimateTotemScroll(addedDuration, amountMoving);
            // The extra 0.2 s matches the start delay of the scroll tween.
            yield return new WaitForSeconds(GameConfig.instance.UI.TotemAnimationDelay + 0.2f);

            if (_localPlayer != null)
            {
                // One step per rank from CurrentRankIndex down to LocalRankIndex + 1. In each step
                // the fake bar moves up one slot, the layout gets a frame to update, then every
                // row tweens to its new place over at least 0.5 s times the multiplier.
                for (int i = _localPlayer.CurrentRankIndex; i > _localPlayer.LocalRankIndex; i--)
                {
                    _localPlayer.MoveFakeLocalUp();
                    
                    yield return new WaitForEndOfFrame();

                    UpdateEntries(Mathf.Max(0.5f, animDuration) * animMultiplier);

                    // The next step starts halfway through this tween, so the steps overlap.
                    yield return new WaitForSeconds(animDuration * 0.5f * animMultiplier);
                }

                SoundManager.PlaySFX("leaderboard_land", 0.5f);
            }
        }
    }

    private void UpdateEntries(float animDuration, bool instant = false)
    {
        if (_entries != null)
        {
            for (var i = 0; i < _entries.Count; i++)
            {
                // Each row moves to its current place over animDuration.
                _entries[i].UpdatePosition(animDuration, instant);
            }
        }
    }

    /// <summary>
    /// Tweens the scroll position from the bottom up to GetScrollViewValue over
    /// TotemMovementDuration plus addedDuration, halved for climbs of two rows or fewer.
    /// </summary>
    public void AnimateTotemScroll(float addedDuration,  int amountMoving)
    {
        if (ScrollView != null)
        {
            SoundManager.PlaySFX("leaderboard_rise");

            var scrollValue = GetScrollViewValue();
            var duration = GameConfig.instance.UI.TotemMovementDuration + addedDuration;

            if(amountMoving <= 2)
            {
                duration *= 0.5f;
            }

            LeanTween.value(ScrollView.gameObject, 0, scrollValue, duration)
                     .setDelay(0.2f)
                     .setEase(LeanTweenType.easeInOutQuart)
                     .setOnUpdate(ScrollCallback)
                     .setOnComplete(() =>
                     {
                         // One second after the scroll lands, UpdateMidCanvas restores sorting and
                         // input.
                         Util.Invoke(this, UpdateMidCanvas, 1f);
                     });
        }
    }

    private void UpdateMidCanvas()
    {
        if (ScrollMidCanvas != null)
        {
            // Returns the local row's canvas to normal sorting after the climb.
            ScrollMidCanvas.overrideSorting = false;
        }

        if (ScrollCollider != null)
        {
            ScrollCollider.raycastTarget = true;
        }
    }

    private void ScrollCallback(float value)
    {
        if (ScrollView != null)
        {
            ScrollView.verticalNormalizedPosition = value;
        }
    }

    /// <summary>
    /// Maps the player's rank index to a normalized scroll position, where 1 is the top, and snaps
    /// near the ends. With 10 rows, index 2 gives 0.8, which snaps to 1; index 8 gives 0.2 with 2
    /// rows below, which snaps to 0. With 20 rows, index 15 gives 0.25 with 5 rows below and stays
    /// unchanged.
    /// </summary>
    private float GetScrollViewValue()
    {
        var scrollValue = 0f;
        if (_localPlayer != null && _entries != null && _entries.Count > 0)
        {
            scrollValue = 1f - ((float) _localPlayer.LocalRankIndex / _entries.Count);
            if (scrollValue >= 0.6f && _localPlayer.LocalRankIndex <= 3)
            {
                scrollValue = 1f;
            }
            else if (scrollValue <= 0.3f)
            {
                var amountLower = _entries.Count - _localPlayer.LocalRankIndex;
                if (amountLower <= 4)
                {
                    scrollValue = 0f;
                }
            }
        }
        return scrollValue;
    }

    private void OnDestroy()
    {
        // Cancels the tweens and the delayed UpdateMidCanvas call so that they do not act on this
        // object after it is destroyed.
        LeanTween.cancel(gameObject);

        StopCoroutine(StepAnimation());
        Util.CancelInvoke(this, UpdateMidCanvas);

        if (ScrollView != null)
        {
            LeanTween.cancel(ScrollView.gameObject);
        }
    }
}
