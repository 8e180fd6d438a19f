/*
 * Chat row for a request to join the clan, sent by the player or proposed by an inviter. Players
 * who can manage members see action buttons and a taller row. Accept and decline go to the clan
 * service, or for proposals to invite and uninvite, and on success remove the buttons and rewrite
 * the message. The row sets its own labels instead of calling InitFromChatModel, so it does not
 * set MyChatModel.
 */
using UnityEngine;


public class ClanJoinRequestView : ClanChatMessageView
{
	public string PlayerId;
	private bool _proposed;
	public GameObject ButtonObjects;

	public void InitWithModel(string playerId, string inviter, long timestamp, ClanChatController controller)
	{
		chatController = controller;
		PlayerId = playerId;
		if(MessageLabel != null)
		{
			// A non-null inviter marks the request as proposed, which sends Accept to InvitePlayer
			// and Decline to Uninvite.
			if(inviter != null)
			{
				_proposed = true;
				string inviterName = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(inviter);
				MessageLabel.Label.text = Localizer.Key("clan_player_invite_request", inviterName);
				MessageLabel.TextUpdated();
			}
			else
			{
				MessageLabel.Label.text = Localizer.Key("clan_player_join_request");
			}
		}
		// Timestamp, name, layout and tween are all set only when a player ID was given.
		if(PlayerId != null)
		{
			localTime = Util.LocalFromTimeStamp(timestamp);
			if(TimestampLabel != null)
			{
				TimestampLabel.text = DisplayTime(TimeFormatting.MessageDisplayTime(localTime));
			}

			if(NameLabel != null)
			{
				NameLabel.Label.text = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(PlayerId);
				NameLabel.TextUpdated();
			}
			if(ButtonObjects != null && MessageLayout != null)
			{
				ClanPlayerModel m = ServiceManager.ClanService.MyClanPlayer;
				if(m != null && m.CanManagePlayers)
				{
					ButtonObjects.SetActive(true);
					// The row is 70 high with buttons and 50 without, and the scroll grows by the
					// height plus 7, for example 77.
					MessageLayout.minHeight = 70;
				}
				else
				{
					ButtonObjects.SetActive(false);
					MessageLayout.minHeight = 50;
				}
				chatController.UpdateScrollSize(MessageLayout.minHeight + 7);
			}
			LeanTween.scale(gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
		}
	}

	public void InfoButtonPressed()
	{
		if(PlayerId != null && ClanInfoController.instance != null)
		{
			ClanInfoController.instance.ShowPlayerInfo(PlayerId);
		}
	}

	public void AcceptButtonPressed()
	{
		if(_proposed)
		{
			ServiceManager.ClanService.InvitePlayer(PlayerId, AcceptCallback);
		}
		else
		{
			ServiceManager.ClanService.AcceptPlayer(PlayerId, AcceptCallback);
		}
	}

	public void Accepted()
	{
		RemoveButtons();
		if(MessageLabel != null)
		{
			if(_proposed)
			{
				MessageLabel.Label.text = Localizer.Key("clan_player_invite_sent");
			}
			else
			{
				MessageLabel.Label.text = Localizer.Key("clan_player_accepted");
			}
		}
	}

	public void DeclineButtonPressed()
	{
		if(_proposed)
		{
			// Uninvite takes no callback, so Declined is not called for a proposed request.
			ServiceManager.ChatService.Uninvite(PlayerId);
		}
		else
		{
			ServiceManager.ClanService.DeclinePlayer(PlayerId, DeclineCallback);
		}
	}

	public void Declined()
	{
		RemoveButtons();
		if(MessageLabel != null)
		{
			MessageLabel.Label.text = Localizer.Key("clan_player_rejected");
		}
	}

	private void AcceptCallback(ClanPlayerResult result)
	{
		// Only a result without an error updates the row; on failure the buttons stay.
		if(result.error == null)
		{
			Accepted();
		}
	}

	private void DeclineCallback(ClanPlayerResult result)
	{
		if(result.error == null)
		{
			Declined();
		}
	}

	private void RemoveButtons()
	{
		if(ButtonObjects != null)
		{
			ButtonObjects.SetActive(false);
		}
		if(MessageLayout != null)
		{
			MessageLayout.minHeight = 50;
		}
		if(chatController != null)
		{
			// Shrinks the scroll by 20, the gap between the 70-high row with buttons and the
			// 50-high row without.
			chatController.UpdateScrollSize(-20);
		}
	}
}
