using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's social side. Sign-in goes through ServiceManager.SocialLogin; without it the
/// player has no social profile and no network friends, and the game's own friends (the players
/// the game server lists for this player, CheckJamSocial) are the app friends.
/// </summary>
public class SocialService : MonoBehaviour, ISocialService
{
	private const string REQUEST_LOG_KEY = "social_request_";
	// A friend can be sent the same kind of request once a day.
	private const long REQUEST_TIMEOUT_SECONDS = 24 * 60 * 60;

	private SocialFriend _myProfile;
	private List<SocialPlayer> _appFriends = new List<SocialPlayer>();
	private int _incentiveIndex;

	public LANVANIAEvent MyPlayerUpdatedEvent { get; private set; }
	public LANVANIAEvent AppFriendsUpdatedEvent { get; private set; }
	public LANVANIAEvent NonAppFriendsUpdatedEvent { get; private set; }
	public LANVANIAEvent SocialConnectionUpdatedEvent { get; private set; }

	private void Awake()
	{
		MyPlayerUpdatedEvent = new LANVANIAEvent();
		AppFriendsUpdatedEvent = new LANVANIAEvent();
		NonAppFriendsUpdatedEvent = new LANVANIAEvent();
		SocialConnectionUpdatedEvent = new LANVANIAEvent();
	}

	public bool IsSocialConnected
	{
		get { return ServiceManager.SocialLogin.IsLoggedIn; }
	}

	public SocialFriend MyProfile
	{
		get { return IsSocialConnected ? _myProfile : null; }
	}

	public IEnumerable<SocialPlayer> AppFriends
	{
		get { return _appFriends; }
	}

	/// <summary>
	/// Friends on the network who don't play; the network lists none without a sign-in.
	/// </summary>
	public FriendList<SocialFriend> NonAppFriends
	{
		get { return FriendList<SocialFriend>.Empty; }
	}

	public string ClientId
	{
		get { return ServiceManager.M3AClient.ClientId; }
	}

	public string SocialId
	{
		get { return ServiceManager.M3AClient.SocialId; }
	}

	public bool ShouldShowInviteFriendsOption
	{
		get { return IsSocialConnected; }
	}

	public bool HasFriendPermission
	{
		get { return IsSocialConnected; }
	}

	public bool HasFriends
	{
		get { return _appFriends.Count > 0; }
	}

	/// <summary>
	/// The local player's own profile, whatever friend object stands for it.
	/// </summary>
	public static bool IsLocal(SocialFriend friend)
	{
		ISocialService social = ServiceManager.SocialService;
		return friend != null && (friend == social.MyProfile || friend.Id == "local" || (friend.Id != null && (friend.Id == social.ClientId || friend.Id == social.SocialId)));
	}

	public void Login(SocialReferenceType reference, Action<LoginResult> callback)
	{
		Log.Info(typeof(SocialService), "Social login from " + reference);
		ServiceManager.SocialLogin.Login((ResponseCode status) =>
		{
			LoginResult result = LoginResult.Unsuccessful;
			if (status == ResponseCode.Ok)
			{
				_myProfile = new SocialFriend(SocialId, PlayerState.GetPlayerName(), ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(SocialId));
				result = new LoginResult(ResponseCode.Ok, !PlayerState.HasReceivedSocialBenefit);
				SocialConnectionUpdatedEvent.Invoke();
				MyPlayerUpdatedEvent.Invoke();
			}
			Util.SafeInvoke(callback, result);
		});
	}

	public void RequestPermissions(Action<bool> callback)
	{
		ServiceManager.SocialLogin.Login((ResponseCode status) => Util.SafeInvoke(callback, status == ResponseCode.Ok));
	}

	public void Logout(Action<ResponseCode> callback)
	{
		ServiceManager.SocialLogin.Logout((ResponseCode status) =>
		{
			_myProfile = null;
			SocialConnectionUpdatedEvent.Invoke();
			Util.SafeInvoke(callback, status);
		});
	}

	/// <summary>
	/// A successful sign-in goes on to its rewards.
	/// </summary>
	public void HandleResult(LoginResult result, bool shouldReturnToWorldState = false)
	{
		if (result != null && result.Status == ResponseCode.Ok)
		{
			GameManager.ActionFSM.PushLast(new ActionLoginRewards(result, shouldReturnToWorldState));
		}
		else
		{
			Log.Info(typeof(SocialService), "Social login not completed: " + (result != null ? result.Status : ResponseCode.Failed));
		}
	}

	public void GetSocialHighScoresForLevel(int levelNumber, Action<LevelScoresResult> callback)
	{
		GetSocialHighScoresForLevel(levelNumber, false, PlayerState.MaxLevelCompleted, callback);
	}

	/// <summary>
	/// The app friends' best scores on the level, from the game server, with the player's own when
	/// includeSelf is set and the level has been reached.
	/// </summary>
	public void GetSocialHighScoresForLevel(int levelNumber, bool includeSelf, int maxLevelCompleted, Action<LevelScoresResult> callback)
	{
		List<PlayerLevelInfo> scores = new List<PlayerLevelInfo>();
		if (includeSelf && levelNumber <= maxLevelCompleted + 1)
		{
			LevelRecord record = PlayerState.GetLevelRecord(levelNumber);
			scores.Add(new PlayerLevelInfo(ClientId, record != null ? record.Score : 0));
		}

		string[] friendIds = _appFriends.Select(f => f.MySocialFriend.Id).ToArray();
		if (friendIds.Length > 0)
		{
			ServiceManager.M3AClient.AsyncOp(new LANVANIA.GameServices.FriendsLevelDataOp(friendIds, levelNumber), (ResponseCode status, PlayerLevelInfo[] infos) =>
			{
				if (infos != null)
				{
					scores.AddRange(infos);
				}
				Util.SafeInvoke(callback, new LevelScoresResult(status, scores.OrderByDescending(s => s.HighScore).ToArray()));
			});
		}
		else
		{
			Util.SafeInvoke(callback, new LevelScoresResult(ResponseCode.Ok, scores.ToArray()));
		}
	}

	public FriendList<SocialFriend> GetInviteableFriends()
	{
		return NonAppFriends;
	}

	public FriendList<SocialFriend> GetRequestableAppFriends(RequestLogType requestType)
	{
		return new FriendList<SocialFriend>(_appFriends.Select(f => f.MySocialFriend).Where(f => !IsFriendOnRequestTimeout(f, requestType)));
	}

	public FriendList<SocialFriend> GetInviteableAndAppFriendMix(RequestLogType requestType)
	{
		return new FriendList<SocialFriend>(GetRequestableAppFriends(requestType).Concat(GetInviteableFriends()));
	}

	/// <summary>
	/// The social login gifts, one at a time in turn.
	/// </summary>
	public RedeemableItem GetCurrentSocialIncentive()
	{
		List<SerializedRedeemableItem> gifts = GameConfig.instance.SocialLoginGifts;
		return gifts != null && gifts.Count > 0 ? RedeemableItem.Create(gifts[_incentiveIndex % gifts.Count]) : null;
	}

	public void RotateSocialIncentive()
	{
		_incentiveIndex++;
	}

	public void PublishCombineAction(BlockTypes pieceType1, BlockTypes pieceType2, Action<ResponseCode> callback)
	{
		publish(SocialShareType.CombineSpecialPiece, callback);
	}

	public void PublishCompleteLevel(int stars, int levelNumber, Action<ResponseCode> callback)
	{
		publish(SocialShareType.CompleteLevel, callback);
	}

	public void PublishBoastScore(int stars, int score, int levelNumber, Action<ResponseCode> callback)
	{
		publish(SocialShareType.BoastScore, callback);
	}

	public void PublishBeatPlayer(SocialFriend friend, int levelNumber, Action<ResponseCode> callback)
	{
		publish(SocialShareType.BeatPlayer, callback);
	}

	public bool IsFriendOnRequestTimeout(SocialFriend friend, RequestLogType requestType)
	{
		string key = REQUEST_LOG_KEY + requestType + "_" + friend.Id;
		return PlayerState.HasValue(key) && Util.GetUTCSeconds() - PlayerState.GetLong(key) < REQUEST_TIMEOUT_SECONDS;
	}

	/// <summary>
	/// Starts the friend's timeout for this kind of request.
	/// </summary>
	public static void LogRequest(SocialFriend friend, RequestLogType requestType)
	{
		PlayerState.SetValue(REQUEST_LOG_KEY + requestType + "_" + friend.Id, Util.GetUTCSeconds());
	}

	/// <summary>
	/// Once the player has reached the level for it, the players the game server lists as this
	/// player's friends become the app friends.
	/// </summary>
	public void CheckJamSocial()
	{
		if (GameConfig.instance.Mode.JamSocialEnabled && PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelToJamSocial)
		{
			ServiceManager.PlayerDisplayDataTracker.GetJamSocialFriends((List<PlayerData> friends) =>
			{
				if (friends != null)
				{
					_appFriends = friends.Where(d => d != null).Select(d => new SocialPlayer(
						new SocialFriend(d.PlayerId, d.DisplayName, ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(d.PlayerId)), d)).ToList();
					AppFriendsUpdatedEvent.Invoke();
				}
			});
		}
	}

	/// <summary>
	/// Shares through the sign-in's network; a share posted is tracked.
	/// </summary>
	private void publish(SocialShareType type, Action<ResponseCode> callback)
	{
		ServiceManager.SocialLogin.Share(type.ToString(), (ResponseCode status) =>
		{
			if (status == ResponseCode.Ok)
			{
				ServiceManager.Analytics.SocialShare(type);
			}
			Util.SafeInvoke(callback, status);
		});
	}
}
