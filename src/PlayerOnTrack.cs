using gs;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marker for one player's score on the track. When the run's step count passes that score, it
/// flies into the "you passed" canvas and destroys itself.
/// </summary>
public class PlayerOnTrack : MonoBehaviour {
  public ProfilePicture Picture;
  public GameObject PointerArrow;
  public GameObject FriendIconBoard;

  private SocialFriend _friend;
  private int _score;
  private const float INITIAL_DELAY = 0.25f;
  private const float ICON_FLY_TIME = 0.75f;
  private const float TEXT_APPEAR_DELAY = 0.25f;
  private const float TEXT_TRANSFORM_DURATION = 0.4f;
  private const float NAME_APPEAR_DELAY = 0.1f;
  private const float TEXT_DURATION = 1f;

  public void Init(SocialFriend friend, int score, bool local = false) {
    _friend = friend;
    _score = score;

    // A null friend is only replaced when the marker is local. Otherwise the picture is left
    // uninitialized.
    if (_friend == null) {
      // apparently this can happen and cause a crash?
      if (local) {
        ILoader<Texture2D> loader = null;
        if (GameConfig.instance.Mode.JamSocialEnabled) {
          loader = ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(ServiceManager.M3AClient.ClientId);
        }
        _friend = new SocialFriend(ServiceManager.SocialService.ClientId, PlayerState.GetPlayerName(), loader);
      }
    }

    if (_friend != null) {
      Picture.Init(_friend);
    }

    // Zero-score markers never listen for steps, so they are never passed.
    if (score > 0) {
      register();
    }
  }

  public void animateFollowThrough() {
    float startPosX = -90f;
    float pullBackDist = 7f;
    LeanTween.moveLocalX(gameObject, startPosX - pullBackDist, .2f).setOnComplete(() => {
      LeanTween.moveLocalX(gameObject, startPosX, NAME_APPEAR_DELAY);
    });

    LeanTween.rotate(gameObject, new Vector3(0, 0, 7), .2f).setOnComplete(() => {
      LeanTween.rotate(gameObject, new Vector3(0, 0, 0), NAME_APPEAR_DELAY);
    });
  }

  public int Score() {
    return _score;
  }

  /// <summary>
  /// Requires the in-game menu canvas. Without it, the marker stays registered and tries again on
  /// the next step.
  /// </summary>
  private void beatFriend(int score) {
    //  This can execute twice in a row.

    if (score > _score && BoardUtil.InGameView != null && BoardUtil.InGameView.InGameMenu != null && BoardUtil.InGameView.InGameMenu.YouPassedCanvas != null) {
      // Unregisters first so that later steps do not start this sequence again.
      unregister();
      // Clear out the extra assets that the base player track uses duplicated from the main board

      if (FriendIconBoard != null) {
        Transform profilePic = FriendIconBoard.transform.GetChild(0);
        LeanTween.scale(profilePic.gameObject, Vector3.zero, 0.25f).setOnComplete(() => {
          if (FriendIconBoard != null) {
            Destroy(FriendIconBoard);
            FriendIconBoard = null;
          }
        });
      }

      // The pass text starts 1.25 seconds later, after the 0.25 s delay plus the 0.75 s fly.
      LeanTween.delayedCall(gameObject, 1.25f, () => {
        // show generic playtrailcrushed text
        if (_friend != null) {
          if (SocialService.IsLocal(_friend)) {
            // local player
            animateText(Localizer.Key("beat_yourself_path"));
          } else {
            animateText(Localizer.Key("beat_friend_path_pass"), _friend.Name);
          }
        }
      });

      SoundManager.PlaySFX("park_notification");
      LeanTween.delayedCall(gameObject, TEXT_APPEAR_DELAY, () => {
        ParticleManager.instance.CreateEffect(ParticleManager.instance.MatchMarathonFriendBumpEffect, this.transform.position);
        EffectController trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.MatchMarathonFriendTrailEffect, this.transform.position);
        trailEffect.transform.SetParent(transform);
        SoundManager.PlaySFX("comp_text_fly");

        // Who you beat text and icon duplication and placement
        BoardUtil.InGameView.InGameMenu.ShowPowerupBacker(true);
        RectTransform iconRect = GetComponent<RectTransform>();
        if (iconRect != null) {
          BoardUtil.InGameView.InGameMenu.YouPassedCanvas.gameObject.SetActive(true);
          // Reparenting moves the marker off the track onto the overlay canvas, which it then
          // flies toward.
          iconRect.SetParent(BoardUtil.InGameView.InGameMenu.YouPassedCanvas.transform);

          Vector3 startPos = iconRect.position;
          Vector3 startScale = iconRect.localScale;

          // sin(value*pi) is 0 at both ends and 1 halfway, so the path and scale bulge only
          // mid-flight (for example, +2 on x and +0.5 on scale at value 0.5).
          LeanTween.value(gameObject, 0f, 1f, ICON_FLY_TIME).setOnUpdate(delegate (float value) {
            // Small sin wave calculated on the x axis
            float sin = Mathf.Sin(value * Mathf.PI);

            // New position lerped between starting position and end position, but back to 0 on the z axis.
            Vector3 newPos = Vector3.Lerp(startPos, new Vector3(0f, 0f, startPos.z), value);
            newPos.x += sin * 2f;
            transform.position = newPos;

            Vector3 newScale = Vector3.Lerp(startScale, Vector3.one, value) + (sin * Vector3.one * 0.5f);
            transform.localScale = newScale;
          }).setOnComplete(() => {
            ParticleManager.instance.CreateEffect(ParticleManager.instance.MatchMarathonFriendLandEffect, this.transform.position);
            LeanTween.scale(gameObject, new Vector3(1.1f, 0.9f, 1f), .075f).setLoopPingPong().setRepeat(2);
          });

          // 1800 degrees is five full turns over ICON_FLY_TIME.
          LeanTween.rotateAround(gameObject, Vector3.forward, 1800, ICON_FLY_TIME).setOnComplete(() => {
            // it could be the case that two friends pass on the same score, and we'll
            // try to beat both. So this animation has to be carefully guarded.

            // And it can be interrupted, when the board resets, in which case
            // animations that are scheduled will still fire off.
            LeanTween.scale(gameObject, Vector3.zero, TEXT_TRANSFORM_DURATION).setEase(LeanTweenType.easeInBack).setDelay(1.5f).setOnComplete(() => {
              if (gameObject != null) {
                Destroy(gameObject);
              }
            });
          });
        }

        if (PointerArrow != null) {
          PointerArrow.SetActive(false);
        }

      });
    }
  }

  private void animateText(string str, string nameStr = null) {
    if (BoardUtil.InGameView != null && BoardUtil.InGameView.InGameMenu != null) {
      var textObj = BoardUtil.InGameView.InGameMenu.FriendOnPathText;
      var nameObj = BoardUtil.InGameView.InGameMenu.FriendOnPathName;

      if (textObj != null && nameObj != null) {
        var textComp = textObj.GetComponent<Text>();
        if (textComp != null) {
          textComp.text = str;
        }
        textObj.SetActive(true);
        // Cancelling first lets a second pass restart the text scale without an older tween hiding
        // it.
        LeanTween.cancel(textObj);

        LeanTween.scale(textObj, Vector3.one, TEXT_TRANSFORM_DURATION).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
          if (textObj != null) {
            LeanTween.scale(textObj, Vector3.zero, TEXT_TRANSFORM_DURATION).setEase(LeanTweenType.easeInBack).setDelay(1.1f).setOnComplete(() => {
              if (textObj != null) {
                textObj.SetActive(false);
              }
              if (BoardUtil.InGameView != null && BoardUtil.InGameView.InGameMenu != null) {
                BoardUtil.InGameView.InGameMenu.ShowPowerupBacker(false);

                // The Your Passed Canvas can hold the profile photo which leaves one child, or it can be
                // the one with both the profile photo and the trophy, which makes two. If there's more in 
                // there, we don't deactivate because we're in the middle of another animation
                if (BoardUtil.InGameView.InGameMenu.YouPassedCanvas != null && BoardUtil.InGameView.InGameMenu.YouPassedCanvas.transform.childCount == 2) {
                  BoardUtil.InGameView.InGameMenu.YouPassedCanvas.gameObject.SetActive(false);
                }
              }
            });
          }
        });

        // The name label is always overwritten, so the local-player case clears any name left over
        // from an earlier pass.
        var nameComp = nameObj.GetComponent<Text>();
        if (nameComp != null) {
          nameComp.text = nameStr;
        }
        if (nameStr != null) {
          nameObj.SetActive(true);
          LeanTween.cancel(nameObj);

          LeanTween.scale(nameObj, Vector3.one, TEXT_TRANSFORM_DURATION).setDelay(NAME_APPEAR_DELAY).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
            if (nameObj != null) {
              LeanTween.scale(nameObj, Vector3.zero, TEXT_TRANSFORM_DURATION).setEase(LeanTweenType.easeInBack).setDelay(1f).setOnComplete(() => {
                if (nameObj != null) {
                  nameObj.SetActive(false);
                }
              });
            }
          });
        }
      }
    }
  }

  private void register() {
    if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyInfinitePathTracker != null) {
      BoardUtil.InGameModel.MyInfinitePathTracker.StepTakenEvent.Register(beatFriend);
    }
  }

  private void unregister() {
    if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyInfinitePathTracker != null) {
      BoardUtil.InGameModel.MyInfinitePathTracker.StepTakenEvent.UnRegister(beatFriend);
    }
  }

  /// <summary>
  /// Cancels any pending tweens and the step listener so that no callback runs on a destroyed
  /// marker.
  /// </summary>
  private void OnDestroy() {
    if (FriendIconBoard != null) {
      Destroy(FriendIconBoard);
    }
    LeanTween.cancel(gameObject);
    unregister();
  }
}
