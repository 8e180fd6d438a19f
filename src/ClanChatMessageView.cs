/*
 * Shows one clan chat message with its name, text, relative timestamp, sender picture and animal
 * icon, scaling in with a tween when initialized. After the labels change, it waits for the end of
 * the frame, reads the text's line count to set the row's minimum height and reports the height
 * change to the chat controller's scroll size. If the standalone chat canvas is hidden, that
 * refresh is put off until the view is next enabled. Update rewrites the timestamp only when the
 * formatted text changes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class ClanChatMessageView : MonoBehaviour
{
	public ClanChatMessageModel MyChatModel;
	protected ClanChatController chatController;
	public LayoutElement MessageLayout;
	public Image BackerImage;
	public NameFieldDetection NameLabel;
	public NameFieldDetection MessageLabel;
	public Text TimestampLabel;
	/// <summary>
	/// These two fields hold a refresh put off while the standalone canvas was hidden; OnEnable
	/// runs it.
	/// </summary>
	private bool _refreshOnEnable;
	private bool _refreshDifference;

	[Header("Received Chat Message")]
	public ImageUpdater ProfilePic;
	public AnimalIcon AnimalPic;

	[Header("Special Chat Message")]
	public AnimalIcon NewAnimalPic;

	protected DateTime localTime;

	/// <summary>
	/// Last text passed to DisplayTime; Update compares against it to skip rewriting the same
	/// timestamp.
	/// </summary>
	private string _currentTime;

	private void OnEnable()
	{
		if(_refreshOnEnable)
		{
			_refreshOnEnable = false;
			StartCoroutine(LayoutRefresh(_refreshDifference));
		}
	}

	private void Update()
	{
		if(TimestampLabel != null)
		{
			string displayTime = TimeFormatting.MessageDisplayTime(localTime);
			// A null result is skipped, so Update only moves to a "time_ago" text; the "time_now"
			// text is set only when the labels are built.
			if (displayTime != null && !displayTime.Equals(_currentTime))
			{
				TimestampLabel.text = DisplayTime(displayTime);
			}
		}
	}

	public void InitFromChatModel(ClanChatMessageModel cm, ClanChatController controller)
	{
		MyChatModel = cm;
		chatController = controller;
		if(MyChatModel != null)
		{
			localTime = Util.LocalFromTimeStamp(MyChatModel.TimestampUTC);
			UpdateMessageLabels();
			if(ProfilePic != null) {
				ProfilePic.SetImageFromLoader(ServiceManager.PlayerDisplayDataTracker.GetProfilePictureLoader(cm.SenderPlayerID));
			}
			if(AnimalPic != null) {
				// The animal icon is set only when the config exists and the tracker already holds
				// the sender's data.
				if(AnimalConfig.instance != null && ServiceManager.PlayerDisplayDataTracker.Players.ContainsKey(cm.SenderPlayerID)) {
					AnimalPic.Init(ServiceManager.PlayerDisplayDataTracker.Players[cm.SenderPlayerID], false);
				}
			}

			LeanTween.scale(gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
		}
	}

	protected void UpdateMessageLabels(bool difference = false)
	{
		if(NameLabel != null)
		{
			NameLabel.Label.text = MyChatModel.DisplayName;
			NameLabel.TextUpdated();
		}
		if(MessageLabel != null)
		{
			MessageLabel.Label.text = MyChatModel.Message;
			MessageLabel.TextUpdated();
			if(chatController != null)
			{
				if (chatController.StandaloneChat && !chatController.StandaloneCanvas.activeInHierarchy)
				{
					// When a refresh is already pending, it stays a difference refresh only if
					// both are differences, so a full refresh wins. For example, a pending false
					// plus a new true gives false.
					_refreshDifference = _refreshOnEnable ? (_refreshDifference && difference) : difference;
					_refreshOnEnable = true;
				}
				else {
					StartCoroutine(LayoutRefresh(difference));
				}
			}
		}
		if(TimestampLabel != null)
		{
			TimestampLabel.text = DisplayTime(TimeFormatting.MessageDisplayTime(localTime));
		}
	}

	protected IEnumerator LayoutRefresh(bool difference = false)
	{
		// Waiting for the end of the frame lets the text generator lay out the new text, so
		// lineCount is current.
		yield return new WaitForEndOfFrame();
		if(MessageLayout != null && chatController != null)
		{
			float currentMessageSize = MessageLayout.minHeight;
			float additionalSize = 0f;
			// The height is 50 plus 12 per extra line; for example, 3 lines give 74. A full
			// refresh adds the whole height plus 7 (81). A difference refresh adds only the
			// change, so going from 62 to 74 adds 12.
			MessageLayout.minHeight = 50f + (12f * (MessageLabel.Label.cachedTextGenerator.lineCount - 1));
			if (!difference)
			{
				additionalSize = MessageLayout.minHeight + 7f;
			}
			else
			{
				additionalSize = MessageLayout.minHeight - currentMessageSize;
			}
			chatController.UpdateScrollSize(additionalSize);
	
		}
	}

	public void PlayerIconPressed()
	{
		if(MyChatModel != null && ClanInfoController.instance != null)
		{
			ClanInfoController.instance.ShowPlayerInfo(MyChatModel.SenderPlayerID);
		}
	}

	protected void OnDestroy()
	{
		LeanTween.cancel(gameObject);
		StopCoroutine(LayoutRefresh());
	}

	/// <summary>
	/// Stores the raw delta for Update's comparison; a null delta becomes the "time_now" key.
	/// </summary>
	protected string DisplayTime(string delta)
	{
		_currentTime = delta;
		string key = null;
		if(delta == null)
		{
			key = Localizer.Key("time_now");
		}
		else {
			key = Localizer.Key("time_ago", delta);
		}
		return key;
	}
}
