/*
 * Chat row for a score boast. It sets the timestamp and boast text from the message, grows the
 * chat scroll by the row's set height plus 7 without measuring text lines, and scales the row in.
 */
using UnityEngine;

public class ClanScoreBoastView : ClanChatMessageView
{
	public PlayerModel MyPlayerModel;
	public PlayerModel OtherPlayerModel;
	public NameFieldDetection BoastLabel;

	public void InitWithModel(ClanChatMessageModel message, ClanChatController controller)
	{
		chatController = controller;
		localTime = Util.LocalFromTimeStamp(message.TimestampUTC);
		if(TimestampLabel != null)
		{
			TimestampLabel.text = DisplayTime(TimeFormatting.MessageDisplayTime(localTime));
		}

		if(BoastLabel != null)
		{
			BoastLabel.Label.text = message.Message;
			BoastLabel.TextUpdated();
		}

		if(MessageLayout != null)
		{
			// The controller is used here without a null check, so it must be given whenever
			// MessageLayout is set.
			chatController.UpdateScrollSize(MessageLayout.minHeight + 7);
		}

		LeanTween.scale(gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
	}
}
