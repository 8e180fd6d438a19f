/*
 * Plays the intro video full screen through a MediaPlayerCtrl found in a spawned prefab, then
 * covers it with the leaves transition and ends the state. OnEnter loads the clip and subscribes
 * to the player's ready, first-frame, end and error events. Ready starts playback and first-frame
 * removes the title screen. End, error, skip input, app resume and the time cap in OnUpdate all
 * lead to VideoEndReached. That method runs once, starts the leaves transition and hands off to
 * Shutdown, which destroys the prefab and exits; OnExit then restores world rendering and audio.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class ActionIntroStory : FSMBase
{
    private const string WebURL = "https://cdn.example/fs/safarismash/static/cdn/ss_intro_video.563ac8f31f541ca2c093e7c058be4c29d7fd8819.mp4";

    private VideoPlayer videoPlayer;
    private MediaPlayerCtrl androidVideoPlayer;

    private GameObject androidVideoContainer;

    /// <summary>
    /// Set by the first VideoEndReached call, so that the several end paths start the transition
    /// and Shutdown only once.
    /// </summary>
    private bool isEnding = false;
    /// <summary>
    /// True when the settings menu was open on entry. It selects the leaves-out transition on the
    /// first frame, the in-and-out transition at the end, and a return to the world state in
    /// Shutdown.
    /// </summary>
    private bool isFromSettings = false;

    /// <summary>
    /// Seconds of playback after which an active true soak run skips the video.
    /// </summary>
    private const float SKIP_DELAY_TIME = 3f;

    public override void OnEnter()
    {
        // On platforms other than mobile or the editor, no video is loaded and the end path runs
        // straight away.
        if (VideoEnabled())
        {
            if (MenuManager.GetMenu("SettingsMenu") != null)
            {
                isFromSettings = true;
            }

            GameManager.State = GameState.SAFARI;
            GameManager.HUDState = HUDState.NONE;
            CameraEffects.ShowWorld(false);

            // The prefab hosts the player and also holds the skip hint text that OnUpdate looks
            // up.
            androidVideoContainer = Util.SpawnFromPrefab("Menus/Fullscreen", Vector3.zero, default(Quaternion));
            if (androidVideoContainer != null)
            {
                androidVideoPlayer = androidVideoContainer.GetComponentInChildren<MediaPlayerCtrl>();
                if (androidVideoPlayer != null)
                {
                    androidVideoPlayer.Load(this.GetUrl());
                    androidVideoPlayer.OnReady += VideoReady;
                    androidVideoPlayer.OnVideoFirstFrameReady += VideoFirstFrameReady;
                    androidVideoPlayer.OnEnd += VideoEndReached;
                    androidVideoPlayer.OnVideoError += VideoErrorArg;
                    androidVideoPlayer.m_bLoop = false;
                }

            }
            else
            {
                // Without the fullscreen prefab there is nothing to play, so the end path runs at
                // once.
                VideoEndReached();
            }
        }
        else
        {
            VideoEndReached();
        }
    }

    bool VideoEnabled()
    {
        return Application.isMobilePlatform || Application.isEditor;
    }

    // video is (ready / prepared / started) to play
    private void VideoReady()
    {
        // Audio stays muted until OnExit turns it back on.
        SoundManager.MuteAllAudio = true;

        if (this.androidVideoPlayer != null)
        {
            // If Play throws, the state goes down the normal end path instead of stalling.
            try
            {
                this.androidVideoPlayer.Play();   
            }
            catch
            {
                this.VideoEndReached();
            }
        }
    }

    private void VideoFirstFrameReady()
    {
        // The title screen is removed 0.05 seconds after the first frame is ready. Only then does
        // a run started from settings open the leaves.
        LeanTween.delayedCall_NoObject( .05f, () =>
        {
            CommonStartup.KillTitleScreen();
            if (isFromSettings)
            {
                SafariParkTransitionController.TransitionLeavesOut();
            }
        });


    }

    private void VideoReadyArg(UnityEngine.Video.VideoPlayer player) { VideoReady(); }

    // video is reached (playback / termination / end / end-of-file)
    private void VideoEndReached()
    {
        if (!isEnding)
        {
            isEnding = true;

            if (this.androidVideoPlayer != null)
            {
                // The end handler is detached and playback paused before the transition starts.
                this.androidVideoPlayer.OnEnd -= VideoEndReached;
                this.androidVideoPlayer.Pause();
            }

            // From settings the leaves close and open again; on the startup path they only close.
            // Shutdown runs as the transition callback in both cases.
            if (isFromSettings)
            {
                SafariParkTransitionController.TransitionLeavesInAndOut(Shutdown);
                return;
            }
            else
            {
                SafariParkTransitionController.TransitionLeavesIn(Shutdown, false, false);
            }
                
        }
    }

    private void VideoEndReachedArg(UnityEngine.Video.VideoPlayer player) { VideoEndReached(); }
    /// <summary>
    /// Only the extra error code reaches VideoError, turned into the log message, and the player
    /// argument is null.
    /// </summary>
    private void VideoErrorArg(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra) { VideoError(null, errorCodeExtra.ToString()); }

    private void VideoError(UnityEngine.Video.VideoPlayer player, string errStr)
    {
        if (this.androidVideoPlayer != null)
        {
            this.androidVideoPlayer.Stop();
        }

        // The error is logged as a warning and then handled like a normal end of video.
        Log.Warning(this, errStr);

        this.VideoEndReached();
    }

    public override void OnUpdate()
    {
        float videoTime = 0f;

        if (this.androidVideoPlayer != null)
        {
            // The seek position is in milliseconds and is turned into seconds, so 1500 becomes
            // 1.5.
            videoTime = androidVideoPlayer.GetSeekPosition() / 1000.0f;
        }

        const float _delayUntilInputAllowed = 0.5f;
        // A click after the first half second only reveals the skip hint text in the prefab; it
        // does not skip by itself.
        if (Input.GetMouseButtonDown(0) && videoTime >= _delayUntilInputAllowed)
        {
            Text skipText = androidVideoContainer.GetComponentInChildren<Text>(true);
            if (skipText != null)
            {
                skipText.gameObject.SetActive(true);
            }
        }

        // && binds tighter than ||, so a double tap or Escape skips any time past half a second,
        // while a soak run skips only past SKIP_DELAY_TIME. For example, at 2 seconds a double tap
        // ends the video but soak does not.
        if (InputController.DoubleTap || Input.GetKeyUp(KeyCode.Escape) || GameManager.TrueSoakActive && videoTime > SKIP_DELAY_TIME)
        {
            if (videoTime >= _delayUntilInputAllowed)
            {
                ServiceManager.Analytics.AppItemClicked("introMovie");
                this.VideoEndReached();
            }
        }
        else if (!this.isEnding)
        {
            // Time cap that ends the video at 29.5 seconds of playback, even if the player never
            // raises its end event.
            if (videoTime >= 29.5f) // some reason video is cutting off by 1/2 second
            {
                this.VideoEndReached();
            }
        }
    }

    private void OnApplicationPause(bool bPaused)
    {
        // Pausing the app pauses playback; resuming skips the rest of the video through the end
        // path.
        if(bPaused)
        {
            if (this.videoPlayer != null) { this.videoPlayer.Pause(); }
            if (this.androidVideoPlayer != null) { this.androidVideoPlayer.Pause(); }
        }
        else
        {
            this.VideoEndReached();
        }
    }

    private void Shutdown()
    {
        // Stops the player, detaches its ready, first-frame and end handlers, destroys the prefab
        // and clears both references.
        if (this.androidVideoPlayer != null)
        {
            this.androidVideoPlayer.Stop();
            this.androidVideoPlayer.OnReady -= VideoReady;
            this.androidVideoPlayer.OnVideoFirstFrameReady -= VideoFirstFrameReady;
            this.androidVideoPlayer.OnEnd -= VideoEndReached;
            
            if (androidVideoContainer != null)
            {
                UnityEngine.Object.Destroy(this.androidVideoContainer.gameObject);
            }

            this.androidVideoPlayer = null;

            this.androidVideoContainer = null;
        }

        // Only a run started from settings returns the game to the world state here.
        if (isFromSettings)
        {
            GameManager.State = GameState.WORLD;
        }

        this.ExitState();
    }

    public override void OnExit()
    {
        CommonStartup.instance.PausedEvent.UnRegister(OnApplicationPause);
        CommonStartup.KillTitleScreen();
        // Undoes the hidden world set in OnEnter; the next line undoes the mute set in VideoReady.
        CameraEffects.ShowWorld(true);
        SoundManager.MuteAllAudio = false;
    }

    private string GetUrl()
    {
        string url = string.Empty;

        // Mobile and editor builds load the clip by its local file name; other platforms use the
        // full web address in WebURL.
        if (Application.isMobilePlatform || Application.isEditor)
        {
            string vid = "ss_intro_video.mp4";
            url = vid;
        }
        else
        {
            url = WebURL;
        }

        return url;
    }
}
