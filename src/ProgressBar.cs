/*
 * Shows a loading overlay with a percentage while the asset manager is busy. A busy event starts
 * updateMeter, which reschedules itself about 30 times a second. The overlay appears once the
 * manager has been busy longer than the threshold, at once while a download is active, or at once
 * after ForceOn. Idle stops the loop and restores the threshold, and an error shows a
 * retry-or-reset warning.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {
    public static ProgressBar instance; // Singleton

    public GameObject Canvas;
    /// <summary>
    /// OnManagerBusy reads this flag; while it is false, busy events start no polling.
    /// </summary>
    public static bool Enabled;
    public Text LoadingText; // The text next to it

    /// <summary>
    /// realtimeSinceStartup at the last busy event; the show delay is measured from it.
    /// </summary>
    float BusyTime;
    const float DEFAULT_THRESHOLD = 2f;
    const float UpdateRate = 1.0f / 30.0f;
    const float TryAgainDelay = 3f;
    /// <summary>
    /// Seconds of busy time before the overlay shows. A negative value shows it at once with empty
    /// text.
    /// </summary>
    float _threshold = DEFAULT_THRESHOLD;
    float _currentProgress = 0;

    void Awake() {
		instance = this;

		// Turn off canvas, which turns off images
		if (Canvas != null) {
			Canvas.SetActive(false);
		}

		// Watch AssetManager for state changes
		if (ServiceManager.AssetManager != null) {
			ServiceManager.AssetManager.BusyEvent.Register(OnManagerBusy);
			ServiceManager.AssetManager.IdleEvent.Register(OnManagerIdle);
			ServiceManager.AssetManager.ErrorEvent.Register(OnManagerError);
		}
    }

    // Repeatedly called while AssetManager is busy
    void updateMeter() {
		if (Canvas != null) {
            // E.g. busy at 10.0 s with a threshold of 2: the bar appears on the first poll after
            // 12.0 s, or sooner if a download is active.
            if (_threshold < 0f || Time.realtimeSinceStartup - BusyTime > _threshold || ServiceManager.AssetManager.HasActiveDownload()) {
				Canvas.SetActive(true); // Show progress bar

                // Artificially increase progress to reduced perceived delay
                float progress = ServiceManager.AssetManager.Progress() + 0.05f;

                // The shown value only rises: a reported 0.5 shows 55%, and a later 0.45 (0.50
                // after the boost) leaves it at 55%. Clamp01 caps it at 100%.
                if (progress > _currentProgress) {
                    _currentProgress = Mathf.Clamp01(progress);

                    // Update text (if it exists)
					if (LoadingText != null) {
                       if (_threshold > 0) {
                            string progressText = ((int)(_currentProgress * 100)).ToString() + "%";
                            LoadingText.text = progressText;
                        } else {
                            LoadingText.text = string.Empty;
                        }
                    }
                }
            }
            // Rescheduled on every call, even while hidden, until OnManagerIdle cancels it.
            Util.Invoke(this, updateMeter, UpdateRate);
		}

    }

    /// <summary>
    /// Does nothing in the editor. Otherwise it sets a negative threshold and starts polling like a
    /// busy event, which still needs Enabled to be true.
    /// </summary>
    public static void ForceOn() {
        if (!Application.isEditor) {
            if (instance != null) {
                instance._threshold = -1;

                if (instance.LoadingText != null) {
                    instance.LoadingText.text = string.Empty;
                }

                instance.OnManagerBusy();
            }
        }
    }

    void OnManagerBusy() {
        if (Enabled) {
            BusyTime = Time.realtimeSinceStartup;
            updateMeter();
        }
    }

    void OnManagerIdle() {
        _threshold = DEFAULT_THRESHOLD;
        Util.CancelInvoke(this, updateMeter);

        if (Canvas != null) {
            if (LoadingText != null) {
                LoadingText.text = "0%";
            }

            Canvas.SetActive(false);
        }
    }

    void OnManagerError() {
        LeanTween.cancel(gameObject);

        // If the game is already in the warning state, it retries directly instead of opening a
        // second warning.
        if (GameManager.State != GameState.WARNING) {
            MenuManager.ShowWarning(I2.Loc.ScriptLocalization.download_error_title, I2.Loc.ScriptLocalization.download_error,
                                WarningController.ButtonCategories.TryOrReset, OnTryAgain, OnReset);
        } else {
            OnTryAgain();
        }
    }

    /// <summary>
    /// Clears the error state after 3 s. The delayed call is tied to this object, so a later error
    /// or OnDestroy cancels a pending retry.
    /// </summary>
    void OnTryAgain() {
        float delay = TryAgainDelay;

        LeanTween.delayedCall(
            gameObject,
            delay,
            () => {
                ServiceManager.AssetManager.ClearErrorState();
            });
    }

    void OnReset() {
        ServiceManager.AssetManager.UnloadAll();
        ServiceManager.AssetManager.ClearErrorState();
        GameManager.ReturnToSplash();
    }

    void OnDestroy() {
		LeanTween.cancel(gameObject);

		// Unregisters only while the asset manager singleton still exists during teardown.
		if (LANVANIA.AssetManager.AssetManager.Instance != null) {
			ServiceManager.AssetManager.BusyEvent.UnRegister(OnManagerBusy);
            ServiceManager.AssetManager.IdleEvent.UnRegister(OnManagerIdle);
            ServiceManager.AssetManager.ErrorEvent.UnRegister(OnManagerError);
        }
    }
}
