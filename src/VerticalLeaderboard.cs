/*
 * Adds a rank-climb animation for the local player to the scrolling leaderboard. After the base
 * Init it finds the first local row and whether that row has a new score. The animation starts
 * once: from Init if the component was already enabled, otherwise from OnEnable after Init has
 * run. It scrolls so the player is in view. With a new score it disables scrolling and collects
 * the rows the new score passes, then scales the player up and lifts it over those rows while they
 * slide down one cell each. Rank and score count up, then the row scales back with effects and
 * sounds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VerticalLeaderboard : BasicLeaderboard
{
    protected BasicLeaderboardItem _localPlayer;
    protected bool _isNewScore;
    protected List<BasicLeaderboardItem> _itemsToKnockDown;
    protected bool _animated;
    protected float _beginPos;

    /// <summary>
    /// Not constant: movePlayerUp sets it to 0.2 when no rows are passed, and the shorter time
    /// stays for this instance.
    /// </summary>
    private float ANIMATE_TIME = 1;
    private float SCALEDOWN_TIME = 0.25f;



    public override void Init(List<BasicLeaderboardItem> items)
    {
        base.Init(items);

        foreach (var item in Items)
        {
            if (item.IsLocal)
            {
                _localPlayer = item;

                if (item.IsNewScore())
                {
                    _isNewScore = true;
                }

                break;
            }
        }

        // The _animated flag, set inside startAnimation, keeps the animation to one run per
        // instance.
        if (_enabled && !_animated && _localPlayer != null)
        {
            startAnimation();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // A non-null _rectTransform shows that Init has run, so the row lists and layout it needs
        // are available.
        if (_rectTransform != null && !_animated && _localPlayer != null)
        {
            startAnimation();
        }
    }

    protected void startAnimation()
    {
        _animated = true;

        _beginPos = getBeginScrollPos();
        setScrollPos(_beginPos);

        if (_isNewScore)
        {
            ScrollRect.enabled = false;
            getPlayersToKnockDown();
            // The call is tied to gameObject, so cancelling tweens on destroy also stops it.
            LeanTween.delayedCall(gameObject, 0.1f, scaleUpPlayer);
        }
    }

    protected void scaleUpPlayer()
    {
        // The grid layout is disabled so it does not overwrite the anchoredPosition changes made
        // by the tweens. This class never enables it again.
        _gridLayoutGroup.enabled = false;

        // As the last sibling, the player's row is drawn over the other rows.
        _localPlayer.transform.SetAsLastSibling();

        LeanTween.scale(_localPlayer.gameObject, Vector3.one * 1.15f, SCALEDOWN_TIME)
                 .setEase(LeanTweenType.easeInOutQuad)
                 .setOnComplete(() =>
                {
                    movePlayerUp();
                });
    }

    protected void movePlayerUp()
    {
        var localPlayerHeight = getItemHeight(_localPlayer);

        if (_itemsToKnockDown.Count > 0)
        {
            // The list is built walking upward from the player, so its last entry is the highest
            // row passed; the player ends in that row's place.
            var itemToFocus = _itemsToKnockDown[_itemsToKnockDown.Count - 1];

            var scrollPos = getEndScrollPos(itemToFocus);

            //Move Scrollview up a notch
            LeanTween.value(gameObject, ScrollRect.verticalNormalizedPosition, scrollPos, ANIMATE_TIME)
                     .setEase(LeanTweenType.easeOutExpo)
                     .setOnUpdate(setScrollPos);

            Canvas playerCanvas = null;

            if (_localPlayer != null)
            {
                // An extra Canvas with override sorting makes the rising row and its trail draw
                // above the rest. It is destroyed when the rise completes.
                playerCanvas = _localPlayer.gameObject.AddComponent<Canvas>();
                playerCanvas.overrideSorting = true;
                playerCanvas.sortingLayerName = "Foreground";
                playerCanvas.sortingOrder = 15;
            }

            //animate player going up
            var rtItem = _localPlayer.GetComponent<RectTransform>();
            // Example: cell height 100 with 3 rows passed moves the player 300 units up.
            var endPos = rtItem.anchoredPosition.y + _gridLayoutGroup.cellSize.y * _itemsToKnockDown.Count;

            EffectController trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.LeaderBoardItemMagicDustEffect, _localPlayer.transform.position - Vector3.up * localPlayerHeight, new Quaternion(), -1);
            
            if (trailEffect != null)
            {
                trailEffect.transform.SetParent(_localPlayer.transform);
            }

            SoundManager.PlaySFX("leaderboard_rise");

            LeanTween.value(_localPlayer.gameObject, rtItem.anchoredPosition.y, endPos, ANIMATE_TIME)
                     .setEase(LeanTweenType.easeOutExpo)
                     .setOnUpdate((float value) =>
                     {
                         rtItem.anchoredPosition = new Vector2(rtItem.anchoredPosition.x, value);
                     })
                     .setOnComplete(() =>
                     {
                         if (playerCanvas != null)
                         {
                             Destroy(playerCanvas);
                             playerCanvas = null;
                         }

                         if (trailEffect != null)
                         {
                             trailEffect.StopEffect();
                         }

                         if (ScrollRect != null) ScrollRect.enabled = true;
                     });

            //Animate player's rank ticking up
            LeanTween.value(gameObject, _localPlayer.Rank, itemToFocus.Rank, ANIMATE_TIME)
                     .setEase(LeanTweenType.easeOutExpo)
                     .setOnUpdate((float value) =>
                     {
                         // Example: climbing from rank 7 to rank 4 shows 7, 6, 5, 4 as the eased
                         // value falls.
                         _localPlayer.Rank = Mathf.FloorToInt(value);
                         _localPlayer.RankText.text = _localPlayer.Rank.ToString();
                     });



            for (int i = _itemsToKnockDown.Count - 1; i >= 0; --i)
            {
                var item = _itemsToKnockDown[i];
                var rt = item.GetComponent<RectTransform>();
                var endPos2 = rt.anchoredPosition.y - _gridLayoutGroup.cellSize.y;


                // Index 0 is the row directly above the player, so it starts at once, and higher
                // rows start later on a fourth-power curve. With 4 rows, index 3 gives progress
                // 0.75 and a delay of about 0.32 s, with ANIMATE_TIME 1.
                float progress = (float)i / (float)_itemsToKnockDown.Count;
                float delay = ANIMATE_TIME * progress * progress * progress * progress;
                LeanTween.value(item.gameObject, rt.anchoredPosition.y, endPos2, SCALEDOWN_TIME)
                         .setDelay(delay)
                         .setEase(LeanTweenType.easeInOutQuad)
                         .setOnUpdate((float value) =>
                         {
                             rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, value);
                         })
                         .setOnComplete(() =>
                         {
                             // Each passed row drops one rank when its slide finishes.
                             item.Rank++;
                             item.SetRank();
                         });
            }
        }
        
        if (_itemsToKnockDown.Count == 0)
        {
            // With no rows passed, the score count and the scale-down take 0.2 s instead of 1 s.
            ANIMATE_TIME = 0.2f;

            // No rise runs, so scrolling is re-enabled here.
            if (ScrollRect != null) ScrollRect.enabled = true;
        }

        //Animate Player Score
        LeanTween.value(gameObject, _localPlayer.Score, _localPlayer.NewHighScore(), ANIMATE_TIME)
                 .setEase(LeanTweenType.easeOutExpo)
                 .setOnUpdate((float value) =>
                 {
                     // Rounding up means a value of 1250.2 shows as 1251.
                     _localPlayer.Score = Mathf.CeilToInt(value);
                     _localPlayer.SetScore();
                 });

        //Animate player scaling back down
        LeanTween.scale(_localPlayer.gameObject, Vector3.one, SCALEDOWN_TIME)
                 .setDelay(ANIMATE_TIME)
                 .setEase(LeanTweenType.easeInOutBack)
                 .setOnComplete(() =>
                 {
                     // The scale-down is delayed by ANIMATE_TIME, so it starts when the rise and
                     // count-up end. It then places the landing puff half a row below the player,
                     // refreshes the rank, and adds a medal effect for ranks 1 to 3.
                     var landOffset = localPlayerHeight / 2.0f;
                     ParticleManager.instance.CreateEffect(ParticleManager.instance.LeaderBoardItemMagicPuffEffect, _localPlayer.transform.position - Vector3.up * landOffset, new Quaternion(), -1);

                     SoundManager.PlaySFX("leaderboard_land");

                     _localPlayer.SetRank();

                     if (_localPlayer.Rank <= 3 && _localPlayer.Rank > 0)
                     {
                         if (_localPlayer.RankText != null)
                         {
                             ParticleManager.instance.CreateEffect(ParticleManager.instance.TotemMedalRevealEffect, _localPlayer.RankText.transform.position, new Quaternion(), -1);
                         }
                     }
                 });

    }

    protected void getPlayersToKnockDown()
    {
        // Walks upward from the row above the player while those rows score below the new high
        // score. Example: rows scoring 900, 800, 700 above a player going from 600 to 750 collect
        // only the 700 row. A tie stops the walk, and a player not found in Items gives an empty
        // list.
        int index = Items.IndexOf(_localPlayer);
        index--;

        _itemsToKnockDown = new List<BasicLeaderboardItem>();
        while (index >= 0 && Items[index].Score < _localPlayer.NewHighScore())
        {
            _itemsToKnockDown.Add(Items[index]);
            --index;
        }
    }

    protected void setScrollPos(float value)
    {
        if (ScrollRect != null)
        {
            ScrollRect.verticalNormalizedPosition = value;
        }
    }

    protected float getBeginScrollPos()
    {
        float scrollPos = 0.0f;

        if (_rectTransform != null && _localPlayer != null)
        {
            //Getting viewport height
            float viewHeight = _rectTransform.rect.height;

            //Getting distance from the top of the content to the player
            var cellHeight = _gridLayoutGroup.cellSize.y;
            // Example: viewport 400, cell 100, top padding 20, player at index 5: y = 500 + 20 +
            // 150 - 400 = 270. With content 1020 high, scrollable height is 620, and 1 - 270/620
            // is about 0.56. Normalized 1 is the top of the list and 0 the bottom.
            float y = Items.IndexOf(_localPlayer) * cellHeight + _gridLayoutGroup.padding.top;

            //Adding 1.5 times cell size to put player up a notch
            y += 1.5f * cellHeight;
            y -= viewHeight;

            //Getting scroll content height
            float height = ScrollRect.content.rect.height;
            height -= viewHeight;

            scrollPos = Mathf.Clamp01(1.0f - y / height);
        }

        return scrollPos;
    }

    protected float getEndScrollPos(BasicLeaderboardItem item)
    {
        float scrollPos = 0;
        if (item != null)
        {
            var rt = item.GetComponent<RectTransform>();
            if (rt != null)
            {
                //Getting viewport height
                float viewHeight = _rectTransform.rect.height;

                //Getting item height
                float height2 = rt.rect.height;

                //Getting distance from the top of the content to the item
                var cellHeight = _gridLayoutGroup.cellSize.y;
                float y = Items.IndexOf(item) * cellHeight + _gridLayoutGroup.padding.top;
                // The item's top offset minus its own height. The Max below keeps the end position
                // at or above the begin position, so the view only scrolls upward.
                y -= height2;

                //Getting scroll content height
                float height = ScrollRect.content.rect.height;
                height -= viewHeight;

                scrollPos = Mathf.Clamp01(1.0f - y / height);
                scrollPos = System.Math.Max(_beginPos, scrollPos);
            }
        }

        return scrollPos;
    }

    protected float getItemHeight(BasicLeaderboardItem item)
    {
        float height = 0;
        if (item != null)
        {
            RectTransform rt;
            if ((item != null) && ((rt = item.GetComponent<RectTransform>()) != null))
            {
                Vector3[] worldCorners = new Vector3[4];
                rt.GetWorldCorners(worldCorners);
                // Corners 0 and 1 are bottom-left and top-left, so this is the row height in world
                // units, used to offset the particle effects.
                height = (worldCorners[1] - worldCorners[0]).y;
            }
        }
        return height;
    }
}
