/*
 * Fills one leaderboard row. Either Init overload stores rank, score and the social friend, then
 * writes the rank and score text, a shortened first name, a profile picture and an animal icon.
 * The model overload also keeps the model, so IsNewScore and NewHighScore can report a pending
 * higher score. The profile picture comes from the friend's image loader: it is applied at once if
 * the texture is already loaded, otherwise through a completion callback that is unregistered when
 * it fires or when the row is destroyed. Subclasses can change the virtual steps for local status,
 * rank and icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class BasicLeaderboardItem : MonoBehaviour
{
    [Header("Basic Info")]
    public Text RankText;
    public NameFieldDetection NameText;
    public Text ScoreText;
    public AnimalIcon FavoriteAnimalIcon;
    public Image ProfilePicture;

    [HideInInspector]
    public bool IsLocal;

    [HideInInspector]
    public SocialFriend Friend;

    [HideInInspector]
    public PlayerData Player;

    [HideInInspector]
    public int Rank, Score;

    [HideInInspector]
    protected BasicLeaderboardModel MyModel;

    public void Init(int rank, int score, SocialFriend friend)
    {
        Rank = rank;
        Score = score;
        Friend = friend;

        // setLocal runs first because setAnimalIcon reads IsLocal, as do subclasses that override
        // setLocal.
        setLocal();
        SetRank();
        SetScore();
        setName();
        setProfilePicture();
        setAnimalIcon();
    }

    public virtual void Init(BasicLeaderboardModel model)
    {
        if (model != null)
        {
            MyModel = model;

            Rank = model.Rank;
            Score = model.Score;
            Friend = model.Player.MySocialFriend;
            Player = model.Player.MyPlayerData;

            setLocal();
            SetRank();
            SetScore();
            setName();
            setProfilePicture();
            setAnimalIcon();
        }
    }

    public bool IsNewScore()
    {

        return MyModel != null && MyModel.IsNewScore();
    }

    public int NewHighScore()
    {
        // Returns 0 when no model is attached, the same value the model uses to mean there is no
        // new score.
        int score = 0;

        if (MyModel != null)
        {
            score = MyModel.NewScore;
        }

        return score;
    }

    protected virtual void setLocal()
    {
        if (Friend != null)
        {
            IsLocal = SocialService.IsLocal(Friend);
        }
    }

    public virtual void SetRank()
    {
        if (RankText != null)
        {
            RankText.text = Rank.ToString();
        }
    }

    public void SetScore()
    {
        if (ScoreText != null)
        {
            ScoreText.text = Score.ToString();
        }
    }

    protected void setName()
    {
        if (NameText != null && Friend != null && Friend.Name != null)
        {
            string newName = string.Empty;

            // Only the first word is shown, so "Ann Lee" becomes "Ann". A name made only of spaces
            // splits into an empty array, and the full name is used instead.
            string[] nameComponents = Friend.Name.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (nameComponents != null && nameComponents.Length > 0 && nameComponents[0] != null)
            {
                newName = nameComponents[0];
            }
            else
            {
                newName = Friend.Name;
            }

            if (NameText.Label != null)
            {
                // Names longer than 8 characters keep their first 8 plus "..", so "Christopher"
                // becomes "Christop..". TextUpdated is called even when Label is null.
                if (newName.Length > 8)
                {
                    newName = newName.Substring(0, 8) + "..";
                }

                NameText.Label.text = newName;
            }

            NameText.TextUpdated();
        }
    }

    protected void setProfilePicture()
    {
        if (Friend != null && Friend.ImageLoader != null && ProfilePicture != null)
        {
            if (Friend.ImageLoader.LoadedObject != null)
            {
                var texture = Friend.ImageLoader.LoadedObject;
                // The sprite covers the whole texture, with its pivot at (0,0), the bottom-left
                // corner.
                var sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2());
                ProfilePicture.sprite = sprite;
            }
            else
            {
                Friend.ImageLoader.LoadCompletedEvent.Register(successLoadImage);

                Friend.ImageLoader.LoadObject();
            }
        }
    }

    protected void successLoadImage(bool flag, ILoader<Texture2D> loader)
    {
        // Unregistering first makes the handler run once per load request. The texture is read
        // from Friend.ImageLoader, not from the loader argument.
        Friend.ImageLoader.LoadCompletedEvent.UnRegister(successLoadImage);

        if (loader != null && loader.LoadedObject != null)
        {
            var texture = Friend.ImageLoader.LoadedObject;
            var sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2());
            ProfilePicture.sprite = sprite;
        }
    }

    protected virtual void setAnimalIcon()
    {
        if (FavoriteAnimalIcon != null)
        {
            PlayerData animal = null;

            // The local player's icon is built from PlayerState: favorite creature, its hat,
            // special-prop flag and highest completed level. Other players use the tracker entry
            // for the friend's Id and fall back to Player from the model. When neither is found,
            // or Friend is null, null is passed to Init.
            if (IsLocal)
            {
                string favoriteCharacter = PlayerState.GetFavoriteCreature();
                animal = new PlayerData("local", PlayerState.MaxLevelCompleted, favoriteCharacter, PlayerState.GetFavoriteHat(favoriteCharacter), string.Empty, PlayerState.IsSpecialProp(favoriteCharacter), 1);
            }
            else
            {
                if (Friend != null)
                {
                    if (ServiceManager.PlayerDisplayDataTracker.Players.ContainsKey(Friend.Id))
                    {
                        animal = ServiceManager.PlayerDisplayDataTracker.Players[Friend.Id];
                    }
                    else
                    {
                        if (Player != null)
                        {
                            animal = Player;
                        }
                    }
                }
            }

            FavoriteAnimalIcon.Init(animal, false);
        }
    }

    protected virtual void OnDestroy()
    {
        if (Friend != null && Friend.ImageLoader != null)
        {
            // Removes the callback so a load that finishes after destruction does not set a sprite
            // on this row.
            Friend.ImageLoader.LoadCompletedEvent.UnRegister(successLoadImage);
        }

        LeanTween.cancel(gameObject);
    }
}
