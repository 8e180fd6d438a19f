/*
 * Builds the post-game score totem: a vertical stack of animals, one per friend's score on the
 * level, into which the player's animal is then animated. When not socially connected, or when no
 * usable scores come back, only the player's animal is shown. The stack heights set the camera's
 * upper limit. Once the intro finishes, touch drags scroll the camera within that range with
 * momentum. _introDone gates the scrolling and is set by whichever path completes the intro.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TotemController : MonoBehaviour
{
    public GameObject       TotemAnimalPrefab;
    public Camera           TotemCam;

    /// <summary>
    /// The camera scrolls between this height and _maxCameraHeight, which is 2 plus the summed
    /// heights of the stacked animals.
    /// </summary>
    private float           _minCameraHeight = 2.0f;

    private List<TotemAnimalController> FriendAnimals;

    private GameObject _playerAnimal;

    private bool    _introDone = false;
    private float   _deltaMove = 0.0f;

    private float   _maxCameraHeight = 0.0f;

    private void Start()
    {
        GameManager.State = GameState.TOTEM;

        if( ServiceManager.SocialService.IsSocialConnected )
        {
            // FriendAnimals is created only on this path, so code that uses it checks for null.
            FriendAnimals = new List<TotemAnimalController>();
            ServiceManager.SocialService.GetSocialHighScoresForLevel( GameManager.PostGameInfo.level , OnLevelScoresReceived );
        }
        else 
        {
            RefreshLonelyLeaderboard();
        }
    }

    /// <summary>
    /// Callback for the score request; a null result falls back to showing only the player.
    /// </summary>
    private void OnLevelScoresReceived( LevelScoresResult result )
    {
        if ( result != null )
        {
            RefreshSocialLeaderboard( result );
        }
        else
        {
            RefreshLonelyLeaderboard();
        }
    }

    private void RefreshSocialLeaderboard( LevelScoresResult result )
    {
        if ( result.Response == ResponseCode.Ok )
        {
            float compHeight = 0.0f;

            int sortedIndex = 0;
            int playerRank  = 1;

            if ( result.LevelScores != null )
            {
                // Rank is Length - i, so index 0 holds the lowest rank and is placed at the bottom
                // of the stack.
                for( int i = 0; i < result.LevelScores.Length; i++ )
                {
                    bool isPlayer = false;

                    string creature = "animalLion";

                    SocialFriend p = null;

                    //See if this is our player
                    if ( result.LevelScores[i].IsMyInfo )
                    {
                        isPlayer = true;
                    }
                    else
                    {
                        //Find friend
                        string  id = result.LevelScores[i].FriendId;

                        SocialPlayer friend = Enumerable.FirstOrDefault( ServiceManager.SocialService.AppFriends , f => { return f.MySocialFriend.Id == id; } );

                        // A friend not found in AppFriends leaves p null and gets no animal.
                        if ( friend != null )
                        {
                            creature = friend.MyPlayerData.CreatureData;
                            p = friend.MySocialFriend;
                        }
                    }

                    if ( isPlayer )
                    {
                        // Example: with 5 scores and the player at index 3, the rank is 2.
                        // sortedIndex keeps the number of friends placed before the player for
                        // MovePlayerCharacter.
                        playerRank = result.LevelScores.Length - i;

                        sortedIndex = FriendAnimals.Count;
                    }
                    else if( p != null )
                    {
                        AnimalData animal = AnimalConfig.instance.GetAnimal( creature );

                        GameObject obj = ( GameObject )Instantiate( TotemAnimalPrefab );
                        if ( obj != null && animal != null )
                        {
                            obj.transform.SetParent( transform );
                            obj.transform.localScale = Vector3.one;

                            TotemAnimalController anim = obj.GetComponent<TotemAnimalController>();
                            if (anim != null)
                            {
                                obj.GetComponent<TotemAnimalController>().Init(result.LevelScores.Length - i, result.LevelScores[i].HighScore, p, animal, false, 4.0f);

                                FriendAnimals.Add(anim);

                                // Each friend stands on the one before. Heights 1.5 and 2.0 put
                                // the animals at 0 and 1.5, which leaves compHeight 3.5 and a
                                // camera maximum of 5.5.
                                obj.transform.localPosition = new Vector3( 0.0f , compHeight , 0.0f );

                                compHeight += animal.TotemHeight;
                            }
                        }
                    }
                }

                _maxCameraHeight = _minCameraHeight + compHeight;

                MovePlayerCharacter( playerRank , sortedIndex );
            }
            else
            {
                // A null score list, like a non-Ok response below, shows only the player.
                RefreshLonelyLeaderboard();
            }
        }
        else
        {
            RefreshLonelyLeaderboard();
        }

    }

    private void RefreshLonelyLeaderboard()
    {
        // Shows a single animal at rank 1 with this game's score, at the stack origin. The intro
        // counts as done at once, so scrolling works immediately.
        AnimalData animal = AnimalConfig.instance.GetAnimal( PlayerState.GetFavoriteCreature() );

        if ( TotemAnimalPrefab != null )
        {
            GameObject obj = ( GameObject )Instantiate( TotemAnimalPrefab );
            if ( obj != null && animal != null )
            {
                obj.transform.SetParent( transform );
                obj.transform.localScale = Vector3.one;

                TotemAnimalController anim = obj.GetComponent<TotemAnimalController>();
                if ( anim != null)
                {
                    obj.GetComponent<TotemAnimalController>().Init( 1, GameManager.PostGameInfo.score, ServiceManager.SocialService.MyProfile , animal, true, 0.5f );

                    obj.transform.localPosition = Vector3.zero;
                }

                _maxCameraHeight = _minCameraHeight + animal.TotemHeight;
            }
        }

        _introDone = true;

    }

    private void Update()
    {
        if ( _introDone )
        {
            bool isMoving = InputController.TouchCount > 0;

            // While touching, the speed follows the finger's vertical move times 4. After release
            // it eases toward zero by deltaTime*3 each frame, about 5% at 60 fps, which gives
            // momentum.
            if ( !isMoving )
                _deltaMove = Mathf.Lerp( _deltaMove , 0.0f , Time.deltaTime * 3.0f );
            else
                _deltaMove = InputController.MoveDelta.y * 4.0f;

            // The camera's y moves against the drag and is clamped to the stack range; x and z
            // stay fixed.
            TotemCam.transform.localPosition = new Vector3( 0.0f , Mathf.Clamp( TotemCam.transform.localPosition.y - _deltaMove , _minCameraHeight , _maxCameraHeight ) , 11.0f );
        }
    }

    /// <summary>
    /// playerRankIndex is the number of friends placed before the player in the score list.
    /// Friend indices count from the bottom of the stack, so the value is flipped through
    /// compHeight, which is the last friend index.
    /// </summary>
    public void MovePlayerCharacter( int playerRank , int playerRankIndex )
    {
        AnimalData animal = AnimalConfig.instance.GetAnimal( PlayerState.GetFavoriteCreature() );
        _playerAnimal = ( GameObject )Instantiate( TotemAnimalPrefab );
        if ( _playerAnimal != null && animal != null )
        {
            _playerAnimal.transform.SetParent( transform );

            if (_playerAnimal.GetComponent<TotemAnimalController>() != null)
            {
                _playerAnimal.GetComponent<TotemAnimalController>().Init(playerRank, GameManager.PostGameInfo.score, ServiceManager.SocialService.MyProfile, animal, true, 4.0f);
            }
            // The player starts beside the stack at x 1.5 and slides to x 0 after rising.
            _playerAnimal.transform.localPosition = new Vector3(1.5f, 0.0f, 0.0f);
            _playerAnimal.transform.localScale = Vector3.one;

            if (FriendAnimals != null && FriendAnimals.Count > 0)
            {
                // Trace with 4 friends: playerRankIndex 3 gives movingIndex 0 and currentIndex 1,
                // so the player rises to friend 1's height and friends 1 to 3 shift up.
                // playerRankIndex 0 gives movingIndex 3, currentIndex stays 3, and the player goes
                // on top of friend 3.
                int compHeight = FriendAnimals.Count - 1;

                int movingIndex = compHeight - playerRankIndex;

                int currentIndex = movingIndex;

                if (movingIndex < compHeight)
                    currentIndex += 1;

                if (currentIndex < FriendAnimals.Count)
                {
                    float playerHeight = FriendAnimals[currentIndex].transform.localPosition.y;

                    // When no friend came before the player in the score list, the player's own
                    // height is added so it lands on top of the target friend.
                    if (playerRankIndex <= 0)
                    {
                        playerHeight += animal.TotemHeight;
                    }

                    if (_playerAnimal != null)
                    {
                        // After 1 s the player rises for 2 s, then squashes to 1.2 x 0.8 for 0.1 s
                        // and springs back. The springback's completion sets _introDone, which
                        // enables scrolling. The slide to x 0 runs alongside the squash.
                        LeanTween.moveLocalY(_playerAnimal, playerHeight, 2.0f).setEase(LeanTweenType.easeInOutExpo).setDelay(1.0f).setOnComplete(() =>
                        {
                            LeanTween.scale(_playerAnimal, new Vector3(1.2f, 0.8f, 1.0f), 0.1f).setOnComplete(() =>
                            {
                                LeanTween.scale(_playerAnimal, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutElastic);
                                _introDone = true;
                            });

                            LeanTween.moveLocalX(_playerAnimal, 0.0f, 1.0f).setEase(LeanTweenType.easeOutExpo);
                        });

                        // The camera follows only when the target is above 2, and it ends 0.5
                        // above the player.
                        if (playerHeight > 2.0f)
                            LeanTween.moveLocalY(TotemCam.gameObject, playerHeight + 0.5f, 2.0f).setEase(LeanTweenType.easeInOutExpo).setDelay(1.0f);
                    }

                    int offset = 0;

                    // Friends from movingIndex + 1 upward shift by the player's TotemHeight to
                    // make room, each with an offset one larger than the last.
                    for (int i = movingIndex + 1; i <= compHeight; i++)
                    {
                        FriendAnimals[i].MoveUp(FriendAnimals[i].transform.localPosition.y + animal.TotemHeight, 2.9f, offset);

                        offset++;
                    }

                }
            }
            else
            {
                // With no friends, the player simply sits at the origin.
                _playerAnimal.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            // If no animal data is found or instantiation fails, scrolling is enabled at once.
            _introDone = true;
        }
    }

    private void OnDestroy()
    {
        // Cancels the tweens on both objects so that their callbacks do not run after this
        // controller is destroyed.
        if ( _playerAnimal != null )
            LeanTween.cancel(_playerAnimal);

        if ( TotemCam != null )
            LeanTween.cancel(TotemCam.gameObject);
    }
}
