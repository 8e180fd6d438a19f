/*
 * Keeps the avatars shown on the map, one local player plus app friends, as PlayerController
 * instances spawned from a prefab and tracked in a static list. Init resets through Shutdown,
 * subscribes to two social service events and builds the local avatar, then the friends; the
 * events repeat that work later. RefreshLocalPlayer creates the local avatar once and on later
 * calls only moves it to a new level and swaps its image. AddAppFriends destroys every non-local
 * avatar and spawns friends again up to configured caps. Shutdown destroys all avatars and
 * unregisters the handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PlayerManager
{
	/// <summary>
	/// Holds every spawned controller, the local one included; AddPlayer appends to it and
	/// deleteAllNonLocalPlayers rebuilds it holding only LocalPlayer.
	/// </summary>
	private static List<PlayerController> _playerList = new List<PlayerController>();

	public static PlayerController LocalPlayer = null;

	public static bool Initialized
	{
		get;
		private set;
	}

	public static void Init()
	{
		// Shutdown destroys any existing avatars and unregisters both handlers first, so a
		// repeated Init starts from an empty list.
		Shutdown();
		Initialized = true;
		ISocialService socialService = ServiceManager.SocialService;
		socialService.AppFriendsUpdatedEvent.Register(OnAppFriendsUpdated);
		socialService.MyPlayerUpdatedEvent.Register(onMyPlayerUpdated);
		RefreshLocalPlayer();
		OnAppFriendsUpdated();
	}

	public static void RefreshLocalPlayer()
	{
		ISocialService socialService = ServiceManager.SocialService;
		string text = PlayerState.GetFavoriteCreature();
		string favoriteHat = PlayerState.GetFavoriteHat(text);
		bool flag = PlayerState.IsSpecialProp(text);
		// With no favorite creature yet, the lion is stored as default only when a soak run is
		// active or the intro tutorial is done; otherwise the empty name is passed on to AddPlayer
		// unchanged.
		if (string.IsNullOrEmpty(text) && (GameManager.SoakActive || PlayerState.IsTutorialCompleted("GameIntro-1")))
		{
			PlayerState.FavoriteCreature("animalLion");
			text = "animalLion";
		}
		// Both branches do the same work and differ only in source: the social profile's id and
		// image loader here, the client id and an optional loader below.
		if (socialService.IsSocialConnected && socialService.MyProfile != null)
		{
			if (LocalPlayer == null)
			{
				int levelNumber = getPlayerDisplayLevel(PlayerState.MaxLevelCompleted);
				// AddPlayer sets LocalPlayer because isLocal is true, so later calls take the
				// update path below instead of spawning again.
				AddPlayer(socialService.MyProfile.Id, true, levelNumber, socialService.MyProfile.ImageLoader, text, favoriteHat, flag);
				return;
			}
			int num = getPlayerDisplayLevel(PlayerState.MaxLevelCompleted);
			// Teleports only when the display level changed, e.g. finishing level 7 turns display
			// level 8 into 9.
			if (num != LocalPlayer.LevelNumber)
			{
				LocalPlayer.TeleportTo(num);
			}
			LocalPlayer.SetImageFromLoader(socialService.MyProfile.ImageLoader);
		}
		else
		{
			// Stays null unless jam social is enabled, in which case SetImageFromLoader receives
			// null.
			ILoader<Texture2D> imageLoader = null;
			if (GameConfig.instance.Mode.JamSocialEnabled)
			{
				imageLoader = ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(ServiceManager.M3AClient.ClientId);
			}
			if (LocalPlayer == null)
			{
				int levelNumber2 = getPlayerDisplayLevel(PlayerState.MaxLevelCompleted);
				AddPlayer(ServiceManager.M3AClient.ClientId, true, levelNumber2, imageLoader, text, favoriteHat, flag);
				return;
			}
			int num2 = getPlayerDisplayLevel(PlayerState.MaxLevelCompleted);
			if (num2 != LocalPlayer.LevelNumber)
			{
				LocalPlayer.TeleportTo(num2);
			}
			LocalPlayer.SetImageFromLoader(imageLoader);
		}
	}

	private static void onMyPlayerUpdated()
	{
		RefreshLocalPlayer();
	}

	public static void OnAppFriendsUpdated()
	{
		// Friends are added only once the local player has a favorite creature; until then the
		// friend avatars are left untouched.
		bool flag = string.IsNullOrEmpty(PlayerState.GetFavoriteCreature());
		if (!flag)
		{
			AddAppFriends();
		}
	}

	/// <summary>
	/// Returns 2.5 when the friend list was processed and 0.1 when it was skipped.
	/// </summary>
	public static float AddAppFriends()
	{
		float result = 0.1f;
		ISocialService socialService = ServiceManager.SocialService;
		// Runs before the checks below, so non-local avatars are removed even when no friends are
		// added back.
		deleteAllNonLocalPlayers();
		if (socialService.AppFriends != null && (socialService.IsSocialConnected || GameManager.CanJam))
		{
			result = 2.5f;
			int num = 0;
			foreach (SocialPlayer appFriend in (IEnumerable<SocialPlayer>)socialService.AppFriends)
			{
				// num counts only friends actually spawned, so friends skipped below do not use up
				// MaxMapPlayers.
				if (num >= GameConfig.instance.MaxMapPlayers)
				{
					break;
				}
				int levelNumber = getPlayerDisplayLevel(appFriend.MyPlayerData.HighestLevel);
				bool flag = !string.IsNullOrEmpty(appFriend.MyPlayerData.CreatureData);
				// Friends without creature data, or whose level node is already full, are skipped.
				if (hasPlayerSpaceForLevel(levelNumber) && flag)
				{
					AddPlayer(appFriend.MySocialFriend.Id, false, levelNumber, appFriend.MySocialFriend.ImageLoader, appFriend.MyPlayerData.CreatureData, appFriend.MyPlayerData.HatData, appFriend.MyPlayerData.SpecialProp);
					num++;
				}
			}
		}
		return result;
	}

	private static bool hasPlayerSpaceForLevel(int levelNumber)
	{
		// A level with no entry counts as empty; otherwise its count must stay below
		// MaxFriendsPerLevelNode, e.g. with a cap of 3 a node holding 3 is full.
		return !PlayerController.PlayersPerLevel.ContainsKey(levelNumber) || PlayerController.PlayersPerLevel[levelNumber] < GameConfig.instance.MaxFriendsPerLevelNode;
	}

	public static void Shutdown()
	{
		Initialized = false;
		LocalPlayer = null;
		// Destroys each avatar's GameObject, nulls its slot, then empties the list.
		if (_playerList != null && _playerList.Count > 0)
		{
			int num = 0;
			int count = _playerList.Count;
			while (num < count)
			{
				if (_playerList[num] != null)
				{
					UnityEngine.Object.Destroy(_playerList[num].gameObject);
				}
				_playerList[num] = null;
				num++;
			}
			_playerList.Clear();
		}
		// Unregisters both handlers on every call, including the first call made by Init.
		ServiceManager.SocialService.AppFriendsUpdatedEvent.UnRegister(OnAppFriendsUpdated);
		ServiceManager.SocialService.MyPlayerUpdatedEvent.UnRegister(onMyPlayerUpdated);
	}

	public static void AddPlayer(string id, bool isLocal, int level, ILoader<Texture2D> imageLoader, string animalName, string hatName = null, bool specialProp = false)
	{
		// A missing prefab, instance or PlayerController makes this return without tracking
		// anything, and LocalPlayer stays as it was.
		GameObject gameObject = PersistentResources.Load("Prefabs/PlayerModel");
		if (!(gameObject != null))
		{
			return;
		}
		GameObject gameObject2 = UnityEngine.Object.Instantiate(gameObject);
		if (!(gameObject2 != null))
		{
			return;
		}
		PlayerController playerController = gameObject2.GetComponent<PlayerController>();
		if (playerController != null)
		{
			playerController.Init(id, isLocal, level, imageLoader, animalName, hatName, specialProp);
			_playerList.Add(playerController);
			if (isLocal)
			{
				LocalPlayer = playerController;
			}
		}
	}

	public static void UpdatePlayers()
	{
		if (_playerList.Count <= 0)
		{
			return;
		}
		foreach (PlayerController player in _playerList)
		{
			player.UpdatePosition();
		}
	}

	public static void ShowPlayers(bool show)
	{
		foreach (PlayerController player in _playerList)
		{
			player.Show(show);
		}
	}

	private static void deleteAllNonLocalPlayers()
	{
		// Unity's Destroy takes effect at the end of the frame, so the list is cleared right after
		// and LocalPlayer is put back as its only entry.
		foreach (PlayerController playerController in _playerList)
		{
			if (playerController != LocalPlayer)
			{
				UnityEngine.Object.Destroy(playerController.gameObject);
			}
		}
		_playerList.Clear();
		// The whole per-level count table is cleared, including any entry for the local player's
		// level.
		PlayerController.PlayersPerLevel.Clear();
		if (LocalPlayer != null)
		{
			_playerList.Add(LocalPlayer);
		}
	}

	private static int getPlayerDisplayLevel(int levelAchieved)
	{
		// Shows the next level after the one reached, kept inside the track range and capped at
		// MaxPlayableLevel; e.g. with levels 1 to 100 and a cap of 40, 5 becomes 6 and 99 becomes
		// 40.
		int num = Mathf.Clamp(levelAchieved + 1, TrackManager.FirstLevel, TrackManager.LastLevel);
		return Mathf.Min(num, GameManager.MaxPlayableLevel);
	}
}
