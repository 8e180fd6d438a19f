/*
 * Shows an animal's story as a horizontally paged scroller. Init reads the animal's rank and
 * stories seen, and hides the close button during early card tutorial steps until a tutorial event
 * shows it again. It then spawns the animal's story asset; the load callback keeps its textures
 * and, only in English, its audio clips. buildScroller creates one page per configured story
 * entry, leaving out crown pages whose hat is already unlocked, and goToDefaultPage picks the
 * opening page from rank, stories seen and that skip count. OnDestroy removes the tutorial event
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AnimalStoryController : MonoBehaviour
{
    public ScrollPagingSnappy ScrollPaging;
    public Text Title;
    public GameObject CloseButton;
    public GameObject Backer;

    private const int MAX_PAGES = 10;

    private Canvas _canvas;
    private AnimalData _animalData;
    private List<Texture> _textures;
    private List<AudioClip> _audioClips;

    private int _animalRank;
    private int _storiesSeen;

    private AnimalController _animalController;

    public void Init(string animalName, AnimalController animalController)
    {
        _animalController = animalController;
        SoundManager.PlaySFX("story_button");

        _canvas = GetComponentInChildren<Canvas>();
        if (_canvas != null)
        {
            _canvas.worldCamera = CameraManager.GetUICamera();
        }

        // Close button stays hidden while the tutorial step is at most 2, until TUTORIAL_PLAYED
        // runs UnhideCloseButton.
        if (CloseButton != null && PlayerState.GetCardTutorialStep() <= 2)
        {
            CloseButton.SetActive(false);
            WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_PLAYED, UnhideCloseButton);
        }

        _animalRank = PlayerState.GetAnimalRank(animalName);
        _storiesSeen = PlayerState.GetStoriesSeen(animalName);

        if (Title != null)
        {
            _animalData = AnimalConfig.instance.GetAnimal(animalName);
            if (_animalData != null)
            {
                // The asset name is the animal's name plus the story suffix. The scroller is built
                // only once that asset loads and carries a texture list.
                string storyAsset = Util.BuildString(_animalData.Name, GameConst.STORY_SUFFIX);

                AssetLoader.Spawn<AssetLoader>(gameObject, storyAsset, (obj) =>
                {
                    if (obj != null)
                    {
                        AnimalStoryTextures locStory = obj.GetComponent<AnimalStoryTextures>();
                        if (locStory != null && locStory.Textures != null)
                        {
                            _textures = locStory.Textures;
                            if (locStory.AudioClips != null)
                            {
                                _audioClips = locStory.AudioClips;
                            }

                            // Any language other than English drops the voice clips, so pages get
                            // no VO.
                            if (I2.Loc.LocalizationManager.CurrentLanguage != "English")
                            {
                                _audioClips = null;
                            }

                            buildScroller();
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Walks the configured story pages in order with two counters. locIndex advances only on
    /// non-crown pages and picks the localized text key, texture and clip. index advances per
    /// created page and sets its x position. Example: config [story, crown with hat unlocked,
    /// story] gives two pages at x 0 and one viewport width, texts _story_0 and _story_1, and
    /// pagesRemoved 1.
    /// </summary>
    private void buildScroller()
    {
        if (ScrollPaging != null && ScrollPaging.HasReferences() && _textures != null)
        {
            int locIndex = 0;
            int index = 0;
            int pagesRemoved = 0;

            for (int storyIndex = 0; storyIndex < GameConfig.instance.AnimalStories.Length; storyIndex++)
            {
                StoryPageModel page = GameConfig.instance.AnimalStories[storyIndex];
                page.AnimalName = _animalData.Name;

                if (page != null)
                {
                    // A crown page whose hat this animal already has is left out and counted for
                    // the default-page calculation.
                    if (page.HasCrown() && PlayerState.IsHatUnlocked(page.CrownName, _animalData.Name))
                    {
                        pagesRemoved++;
                    }
                    else
                    {
                        if (!page.HasCrown())
                        {
                            page.MyText = Localizer.Key(_animalData.Name + "_story_" + locIndex);

                            if (locIndex < _textures.Count)
                            {
                                page.MyTexture = _textures[locIndex];
                            }

                            if (_audioClips != null && locIndex < _audioClips.Count)
                            {
                                page.MyVO = _audioClips[locIndex];
                            }
                            else
                            {
                                page.MyVO = null;
                            }

                            locIndex++;
                        }
                        else
                        {
                            // A crown page that is shown carries no texture and does not consume a
                            // story text index.
                            page.MyTexture = null;
                        }

                        page.SetState(_animalRank, _storiesSeen, index, storyIndex);

                        GameObject go = (GameObject)Instantiate(ScrollPaging.PageItemRef);
                        if (go != null)
                        {
                            go.transform.SetParent(ScrollPaging.ContentPanelRT.transform);

                            if (go.GetComponent<StoryPageView>() != null)
                            {
                                go.GetComponent<StoryPageView>().Init(page, ScrollPaging);

                                var itemRect = go.GetComponent<RectTransform>();
                                if (itemRect != null)
                                {
                                    itemRect.sizeDelta = ScrollPaging.GetViewportSize();

                                    // Pages sit side by side at index × viewport width, each sized
                                    // to the viewport.
                                    itemRect.localPosition = new Vector3(index * itemRect.sizeDelta.x, 0, 0);
                                    itemRect.localScale = Vector3.one;
                                    itemRect.localRotation = Quaternion.Euler(Vector3.zero);
                                }

                                ScrollPaging.AddNavDot(ScrollPaging.NavDotRef, page);
                            }
                            index++;
                        }
                    }
                }
            }

            goToDefaultPage(pagesRemoved, index);
        }
    }

    /// <summary>
    /// Starts from rank − 1 minus skipped pages, lowers it to the adjusted stories-seen count when
    /// that is smaller, then clamps it to the created pages. Example: rank 4, 5 seen, 1 removed and
    /// 6 pages gives min(2, 4) = 2. It also leaves _storiesSeen holding the adjusted count.
    /// </summary>
    private void goToDefaultPage(int pagesRemoved, int pageIndex)
    {
        _storiesSeen = _storiesSeen - pagesRemoved;

        int defaultNavIndex = _animalRank - 1 - pagesRemoved; // animal rank should not count crown page
        if (_storiesSeen < defaultNavIndex)
        {
            defaultNavIndex = _storiesSeen;
        }
        defaultNavIndex = Mathf.Clamp(defaultNavIndex, 0, pageIndex - 1);

        if (_storiesSeen == 7 && pagesRemoved == 2) // special case rank six crown animal - bad data
        {
            defaultNavIndex = 0;
        }

        ScrollPaging.Init(defaultNavIndex);
    }

    public void CloseButtonPressed()
    {
        ClosePanel(true);
    }

    private void UnhideCloseButton(object param = null)
    {
        if (CloseButton != null)
        {
            CloseButton.SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing while ScrollPaging reports scrolling inactive. Otherwise it pops the menu over
    /// 0.25 s and idles the animal once, clearing the reference so a repeat call skips it.
    /// </summary>
    public void ClosePanel(bool moveCameraToOrigin)
    {
        if (ScrollPaging.GetScrollingActive())
        {
            MenuManager.PopMenu(gameObject, 0.25f);

            if (_animalController != null)
            {
                _animalController.GoIdle();
                _animalController = null;
            }
        }
    }

    private void OnDestroy()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_PLAYED, UnhideCloseButton);
    }
}
