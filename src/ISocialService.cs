/*
 * Social network contract. It covers login, permissions and logout, the player's profile, and
 * friends split into app and non-app lists, with four update events. It also provides friend lists
 * filtered by request type, a rotating social incentive, and publishing of game actions. Network
 * calls answer through callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ISocialService
{
	LANVANIAEvent MyPlayerUpdatedEvent { get; }
	LANVANIAEvent AppFriendsUpdatedEvent { get; }
	LANVANIAEvent NonAppFriendsUpdatedEvent { get; }
	LANVANIAEvent SocialConnectionUpdatedEvent { get; }

	bool IsSocialConnected { get; }
	SocialFriend MyProfile { get; }
	IEnumerable<SocialPlayer> AppFriends { get; }
	FriendList<SocialFriend> NonAppFriends { get; }
	string ClientId { get; }
	string SocialId { get; }
	bool ShouldShowInviteFriendsOption{ get; }
	bool HasFriendPermission { get; }
	bool HasFriends { get; }

	void Login(SocialReferenceType reference, Action<LoginResult> callback);
	void RequestPermissions(Action<bool> callback);
	void Logout(Action<ResponseCode> callback);
	/// <summary>
	/// The longer overload adds whether to include the player's own score and a maximum completed
	/// level.
	/// </summary>
	void GetSocialHighScoresForLevel(int levelNumber, Action<LevelScoresResult> callback);
	void GetSocialHighScoresForLevel(int levelNumber, bool includeSelf, int maxLevelCompleted, Action<LevelScoresResult> callback);
	FriendList<SocialFriend> GetInviteableFriends();
	/// <summary>
	/// Takes a RequestLogType, so the list depends on whether friends are invited, sent a gift or
	/// asked for one.
	/// </summary>
	FriendList<SocialFriend> GetRequestableAppFriends(RequestLogType requestType);
	FriendList<SocialFriend> GetInviteableAndAppFriendMix(RequestLogType requestType);
	RedeemableItem GetCurrentSocialIncentive();
	void RotateSocialIncentive();
	void PublishCombineAction(BlockTypes pieceType1, BlockTypes pieceType2, Action<ResponseCode> callback);
	void PublishCompleteLevel(int stars, int levelNumber, Action<ResponseCode> callback);
	void PublishBoastScore(int stars, int score, int levelNumber, Action<ResponseCode> callback);
	void PublishBeatPlayer(SocialFriend friend, int levelNumber, Action<ResponseCode> callback);
	/// <summary>
	/// Checks a friend against a timeout kept per request type.
	/// </summary>
	bool IsFriendOnRequestTimeout(SocialFriend friend, RequestLogType requestType);
	void CheckJamSocial();
	/// <summary>
	/// shouldReturnToWorldState defaults to false.
	/// </summary>
	void HandleResult(LoginResult result, bool shouldReturnToWorldState = false);
}
