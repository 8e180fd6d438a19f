/*
 * Builds and keeps up a clan chat feed. On Start, when the player has a clan, it fills the name,
 * motto and badge, replays the chat service history, and registers for new messages and clan
 * updates. Every message from the chat service goes through chatMessageHandler. By message type,
 * that method either adds a prefab view under MessageWindow or updates a gift or join request view
 * stored earlier in a dictionary. Messages that arrive while MessageWindow is inactive wait in a
 * queue, which Update drains once the window is active again and no tutorial is holding it. Live
 * messages also raise the standalone chat notice and track a pending gift request; OnDestroy
 * cancels timers, removes views and unregisters the handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClanChatController : MonoBehaviour 
{
	// properties
	public ClanMenuController MenuController;

	/// <summary>
	/// Prefabs are instantiated one per displayed item and parented under MessageWindow; the
	/// message type decides which prefab chatMessageHandler uses.
	/// </summary>
	public GameObject ReceivePrefab;
	public GameObject GiftPrefab;
	public GameObject SendPrefab;
	public GameObject SpecialPrefab;
	public GameObject BoastPrefab;
	public GameObject JoinRequestPrefab;
	public GameObject BlankSpacePrefab;

	/// <summary>
	/// Parent of every message view. Its activeInHierarchy decides whether a message is shown now
	/// or queued, and UpdateScrollSize changes its height.
	/// </summary>
	public RectTransform MessageWindow;
	/// <summary>
	/// Only this window's bottom offset moves when the on-screen keyboard opens or closes.
	/// </summary>
	public RectTransform ChatWindow;
	public Button RequestItemButton;
	public GameObject MessagePanel;

	public ClanGiftRequestPanel RequestPanel;
	public ClanChatRequestController GiftableItemsPanel;
	public ClanEventInfoController ClanChatEventInfoPanel;

	public InputField MessageInputText;
	public NameFieldDetection NameLabel;
	public NameFieldDetection MottoLabel;
	public Image ClanIcon;

	/// <summary>
	/// Tracks the keyboard state so AdjustPanelToKeyboard runs once per open or close change, not
	/// every frame.
	/// </summary>
	private bool _keyboardOpen = false;
	/// <summary>
	/// Bottom offset restored when the keyboard closes.
	/// </summary>
	private float _messageInputHeight = 40f;

	/// <summary>
	/// Set when a tutorial gift request posts the spacer. While it is true, Update leaves queued
	/// messages alone; ChatTutorialEnded clears it.
	/// </summary>
	private bool _tutorialPlaying = false;
	/// <summary>
	/// Holds at most one spacer; PostFakeTutorialMessage makes no new spacer while this is set.
	/// </summary>
	private GameObject _blankTutorialObject;

	// standalone chat stuff
	[Header("Standalone In-Game Chat")]
	public bool StandaloneChat = false;
	public InGameMenuController MainUI;
	public GameObject StandaloneCanvas;
	/// <summary>
	/// CloseInGameChat plays this state and hides StandaloneCanvas after _outroAnimLength seconds.
	/// </summary>
	private string _outroAnimName = "InGameChatOutro";
	private float _outroAnimLength = 0.15f;

	// data storage
	private Queue<ChatMessageModel> _pending = new Queue<ChatMessageModel>();
	/// <summary>
	/// Refreshed by LoadQuickInfo and passed into each ClanChatMessageModel built from a service
	/// message.
	/// </summary>
	private ClanModel _clan;
	/// <summary>
	/// Filled by ItemRequested under the message RequestID and looked up by the incoming message Id
	/// on ReceiveGift and CancelGift. An entry leaves on donation, on cancel or in clearMessages.
	/// </summary>
	private Dictionary<string, ClanGiftRequestView> _requestedGifts = new Dictionary<string, ClanGiftRequestView>();
	/// <summary>
	/// Filled by JoinRequestReceived under RequestID; entries are updated on accept or decline and
	/// removed on Left or Kick.
	/// </summary>
	private Dictionary<string, ClanJoinRequestView> _requestedJoins = new Dictionary<string, ClanJoinRequestView>();

	// pending request stuff
	private ChatMessageModel? _pendingRequest;

	[Header("Debug Testing")]
	public Dropdown DebugSelect;
	/// <summary>
	/// DebugButtonPressed fills the dropdown from Enum.GetNames, so the dropdown index equals the
	/// enum value cast in DebugOptionSelected.
	/// </summary>
	public enum ChatDebugTests { None, AutoResponse, Receive3Messages, ReceiveJoinRequest, ReceiveItemRequest, PostScoreBoast, Delayed3Messages, DelayedItemRequest, DelayedFakeConvo };
	private ChatDebugTests _testMethod = ChatDebugTests.None; 
	/// <summary>
	/// Shared by PostTestMessage and PostFakeConvo; each chain counts it up to 3 and then resets it
	/// to 0.
	/// </summary>
	private int _testMessagesPosted = 0;

	/// <summary>
	/// Loaded in LoadQuickInfo and unloaded before a replacement is loaded and again in OnDestroy.
	/// </summary>
	private Sprite _badgeSprite;

	// events
	private void Start()
	{
		if(GiftableItemsPanel != null)
		{
			GiftableItemsPanel.Init();
		}

		// don't show chat initially when standalone
		if(StandaloneChat && StandaloneCanvas != null)
		{
			StandaloneCanvas.SetActive(false);
		}

		// Without a clan, nothing is loaded or registered, but the player display fetch below
		// still runs.
		if(ServiceManager.ClanService.MyClan != null)
		{
			// load clan info
			LoadQuickInfo();

			// load any available messages
			ProcessHistory(ServiceManager.ChatService.History);

			// register for further messages
			ServiceManager.ChatService.ChatMessageRecievedEvent.Register(newChatMessageHandler);
			// Both handlers are unregistered in OnDestroy.
			ServiceManager.ClanService.MyClanUpdatedEvent.Register(clanUpdateHandler);
		}

		ServiceManager.PlayerDisplayDataTracker.Fetch(playerRefreshCallback);
	}

	private void Update()
	{
		// Nothing runs while MessageWindow is inactive, so pending messages build up and the
		// keyboard is not tracked.
		if(MessageWindow != null && MessageWindow.gameObject.activeInHierarchy)
		{
			if(_pending.Count > 0 && !_tutorialPlaying)
			{
				// The loop counts down from the Count taken at the start, so each queued message
				// is dequeued once. chatMessageHandler does not queue again here because the
				// window is active.
				for (int i = _pending.Count; i > 0; --i)
				{
					chatMessageHandler(_pending.Dequeue());
				}
			}

			// check for keyboard input since we move chat box
			if(TouchScreenKeyboard.visible)
			{
				if(!_keyboardOpen)
				{
					// A keyboard counts as open only once its reported area has y above zero;
					// until then the check repeats each frame.
					if(TouchScreenKeyboard.area.y > 0f)
					{
						_keyboardOpen = true;

						AdjustPanelToKeyboard();
					}
				}
			}
			else
			{
				if(_keyboardOpen)
				{
					_keyboardOpen = false;

					AdjustPanelToKeyboard(false);
				}
			}
		}
	}

	/// <summary>
	/// With show false, the offset returns to _messageInputHeight.
	/// </summary>
	private void AdjustPanelToKeyboard(bool show = true)
	{
		if(ChatWindow != null)
		{
			float panelOffset = _messageInputHeight;

			if(show)
			{
				Rect keyboardRect = TouchScreenKeyboard.area;

				float keyboardHeight = keyboardRect.height;
				// The offset is the keyboard height times its fraction of the screen height: a 600
				// keyboard on a 1920 screen gives shiftY 0.3125 and an offset of 187.5.
				float shiftY = TouchScreenKeyboard.area.height / Screen.height;
				
				panelOffset = keyboardHeight * shiftY;
			}

			// Only the bottom offset changes; the x value is copied from MessageWindow.
			ChatWindow.offsetMin = new Vector2(MessageWindow.offsetMin.x, panelOffset);
		}
	}

	// process messages from the chat service history store
	private void ProcessHistory(List<ChatMessageModel> messages)
	{
		// History goes only through chatMessageHandler, so it raises no notice sound and sets no
		// pending request. If the window is inactive, these messages are queued.
		for(int i = 0; i < messages.Count; ++i)
		{
			chatMessageHandler(messages[i]);
		}
	}

	private void LoadQuickInfo()
	{
		// The clan can be null; clanUpdateHandler relies on this to clear the feed.
		_clan = ServiceManager.ClanService.MyClan;

		if(_clan != null)
		{
			if(NameLabel != null)
			{
				NameLabel.Label.text = _clan.ClanName;
				NameLabel.TextUpdated();
			}

			if(MottoLabel != null)
			{
				MottoLabel.Label.text = _clan.Motto;
				MottoLabel.TextUpdated();
			}

			// icon
			if(ClanIcon != null)
			{
				if(_badgeSprite != null)
				{
					// The previous badge is unloaded before a new one is loaded, so repeated clan
					// updates do not leave older sprites loaded.
					Resources.UnloadAsset(_badgeSprite);
					_badgeSprite = null;
				}

				_badgeSprite = ClanUtils.LoadBadge(_clan.Badge);
				if(_badgeSprite != null)
				{
					ClanIcon.sprite = _badgeSprite;
				}
			}
		}
	}

	public void ReceiveChatMessage(ClanChatMessageModel message)
	{
		if(MessageWindow != null && message != null)
		{
			// A sender whose id equals the local client id or social id gets SendPrefab; a null
			// sender id keeps ReceivePrefab.
			GameObject prefab = ReceivePrefab;

			if(message.SenderPlayerID != null)
			{
				if(message.SenderPlayerID.Equals(ServiceManager.M3AClient.ClientId) || 
				   message.SenderPlayerID.Equals(ServiceManager.M3AClient.SocialId))
				{
					prefab = SendPrefab;
				}
			}

			if(prefab != null)
			{
				GameObject go = GameObject.Instantiate(prefab);

				if(go != null)
				{
					go.transform.SetParent(MessageWindow.transform);
					// The local transform is reset after parenting so the view sits at the layout
					// origin of MessageWindow.
					Util.ResetTransformLocal(go);

					ClanChatMessageView view = go.GetComponent<ClanChatMessageView>();
					if(view != null)
					{
						view.InitFromChatModel(message, this);
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses BoastPrefab but sets it up through ClanChatMessageView, whereas RecieveBoast uses
	/// ClanScoreBoastView.
	/// </summary>
	public void ShowBoast(ClanChatMessageModel message)
	{
		if(MessageWindow != null && message != null)
		{
			GameObject prefab = BoastPrefab;

			if(prefab != null)
			{
				GameObject go = GameObject.Instantiate(prefab);

				if(go != null)
				{
					go.transform.SetParent(MessageWindow.transform);
					Util.ResetTransformLocal(go);
					
					ClanChatMessageView view = go.GetComponent<ClanChatMessageView>();
					if(view != null)
					{
						view.InitFromChatModel(message, this);
					}
				}
			}
		}
	}

	public void JoinRequestReceived(ClanChatMessageModel message)
	{
		if(MessageWindow != null && JoinRequestPrefab != null)
		{
			// Requests about the local player's own ids are skipped and make no view.
			if (message.RequestID != ServiceManager.M3AClient.ClientId &&
				message.RequestID != ServiceManager.M3AClient.SocialId)
			{
				GameObject go = GameObject.Instantiate(JoinRequestPrefab);
				
				if(go != null)
				{
					go.transform.SetParent(MessageWindow.transform);
					Util.ResetTransformLocal(go);

					ClanJoinRequestView view = go.GetComponent<ClanJoinRequestView>();
					if(view != null)
					{
						// The sender id is passed only when it differs from the player the request
						// is about; for a self request it stays null.
						string playerId = null;
						if(message.RequestID != message.SenderPlayerID)
						{
							playerId = message.SenderPlayerID;
						}
						
						view.InitWithModel(message.RequestID, playerId, message.TimestampUTC, this);

						// store the request for later response
						_requestedJoins[message.RequestID] = view;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sends the input text and clears the field; it does not add a view to the feed itself.
	/// </summary>
	public void PostChatMessage()
	{
		if(MessageInputText != null && SendPrefab != null)
		{
			if(!string.IsNullOrEmpty(MessageInputText.text))
			{
				// only handing text at this time...
				ServiceManager.ChatService.Send(MessageInputText.text);

				// play sound since we only need it on send side
				SoundManager.PlaySFX("message_send");

				// reset ui
				MessageInputText.text = string.Empty;

				// check for test mode
				if(_testMethod == ChatDebugTests.AutoResponse)
				{
					// AutoResponse debug mode answers one second later with a local message that
					// never goes through the chat service.
					LeanTween.delayedCall(this.gameObject, 1f, () => 
					{
						// send a test message back at the user
						ClanChatMessageModel model = new ClanChatMessageModel("DebugTester", "This is a debug auto-response to your message!", getTimestamp());
						
						if(model != null)
						{
							ReceiveChatMessage(model);
						}
					});
				}
			}
		}
	}

	public void SendBoastMessage(PlayerModel player, int level, int score)
	{
		ServiceManager.ChatService.SendBoast(player.UniqueID, level, score);
	}

	public void RecieveBoast(ClanChatMessageModel message)
	{
		if(MessageWindow != null && BoastPrefab != null)
		{
			GameObject go = GameObject.Instantiate(BoastPrefab);
			
			if(go != null)
			{
				go.transform.SetParent(MessageWindow.transform);
				Util.ResetTransformLocal(go);

				ClanScoreBoastView view = go.GetComponent<ClanScoreBoastView>();
				if(view != null)
				{
					view.InitWithModel(message, this);
				}
			}
		}
	}
	
	public void RecieveAchievement(ClanChatMessageModel message)
	{
		if(MessageWindow != null && SpecialPrefab != null)
		{
			GameObject go = GameObject.Instantiate(SpecialPrefab);
			
			if(go != null)
			{
				go.transform.SetParent(MessageWindow.transform);
				Util.ResetTransformLocal(go);

				ClanChatMessageView view = go.GetComponent<ClanChatMessageView>();
				if(view != null)
				{
					view.InitFromChatModel(message, this);
				}
			}
		}		
	}

	/// <summary>
	/// The index selects an entry in GameConfig.ClanGifts. During the tutorial no request is sent:
	/// a spacer is posted instead, and queued messages are held until ChatTutorialEnded.
	/// </summary>
	public void GiftItemRequestedAtIndex(int index)
	{	
		//see if in tutorial
		if(TutorialManager.IsPlayingTutorial())
		{
			_tutorialPlaying = true;
			PostFakeTutorialMessage();

			//close the request panel
			CloseRequestPanel();

			//progress tutorial
			TutorialManager.instance.ContinueClanTutorial(0.1f);
		}
		else
		{
			// validate
			if(ServiceManager.ClanGiftingService.CanRequestGift && 
			   MessageWindow != null && SendPrefab != null &&
			   GameConfig.instance.ClanGifts != null && GameConfig.instance.ClanGifts.Count > index && GameConfig.instance.ClanGifts[index] != null)
			{
				// An empty requestId in the callback means the request failed; the warning text
				// depends on whether the device reports a network connection.
				ServiceManager.ClanGiftingService.RequestGift(GameConfig.instance.ClanGifts[index].ColonSeparatedString, delegate(string requestId) 
				{
					if(string.IsNullOrEmpty(requestId))
					{
						if(DeviceManager.instance == null || DeviceManager.instance.IsConnectedToNetwork == false)
						{
							MenuManager.ShowWarning(Localizer.Key("popup_no_connection_desc"));
						}
						else
						{
							MenuManager.ShowWarning(Localizer.Key("clan_warning_connection"));
						}
					}
					else // check for test mode
					{
						// In debug mode, the callback looks up the view stored under this
						// requestId and marks it donated one second later.
						if(_testMethod == ChatDebugTests.AutoResponse)
						{
							LeanTween.delayedCall(this.gameObject, 1f, () => 
							{
								// auto gift donation back
								_requestedGifts[requestId].Donated("c1", "DebugTester");
							});
						}
					}
				});
			}

			// The panel closes whether or not validation allowed the request.
			CloseRequestPanel();
		}
	}

	public void ItemRequested(ClanChatMessageModel message)
	{
		if(MessageWindow != null && GiftPrefab != null)
		{
			GameObject go = GameObject.Instantiate(GiftPrefab);

			if(go != null)
			{
				go.transform.SetParent(MessageWindow.transform);
				Util.ResetTransformLocal(go);

				ClanGiftRequestView view = go.GetComponent<ClanGiftRequestView>();
				if(view != null)
				{
					view.InitWithModel(message, this);

					// store away to respond to later
					if(!string.IsNullOrEmpty(message.RequestID))
					{
						// Views without a RequestID are not stored, so no later ReceiveGift or
						// CancelGift can reach them.
						_requestedGifts[message.RequestID] = view;
					}
				}
			}
		}
	}

	public void MessageInputEdit()
	{
		if(MessageInputText != null && RequestItemButton != null)
		{
			// The request button shows only while the input field is empty.
			RequestItemButton.gameObject.SetActive(MessageInputText.text.Length <= 0);
		}
	}

	public void InfoButtonPressed()
	{
		if(ClanInfoController.instance != null)
		{
			ClanInfoController.instance.ShowClanInfo(ServiceManager.ClanService.MyClan);
		}
	}

	public void RequestButtonPressed()
	{
		if(RequestPanel != null && MessagePanel != null)
		{
			MessagePanel.SetActive(false);
			RequestPanel.gameObject.SetActive(true);

			if(TutorialManager.IsPlayingTutorial())
			{
				TutorialManager.instance.ContinueClanTutorial(0.1f);
			}

			// Three panel states in priority order: a gift ready to collect, a cooldown until
			// NextRequestTime (compared with local time), then a new request.
			if(ServiceManager.ClanGiftingService.PendingGift != null)
			{
				RequestPanel.ShowHasItemPanel(ServiceManager.ClanGiftingService.PendingGift,ServiceManager.ClanGiftingService.GiftGiver);
			}
			else if(ServiceManager.ClanGiftingService.PendingGift == null && ServiceManager.ClanGiftingService.NextRequestTime > System.DateTime.Now)// on cooldown
			{
				RequestPanel.ShowCooldown(ServiceManager.ClanGiftingService.NextRequestTime);
			}
			else
			{
				RequestPanel.ShowRequestPanel();
			}
		}
	}
	
	public void CloseRequestPanel()
	{
		if(RequestPanel != null && MessagePanel != null)
		{
			RequestPanel.gameObject.SetActive(false);
			MessagePanel.SetActive(true);
		}
	}

	public void CloseInGameChat()
	{
		if(StandaloneCanvas != null)
		{
			// play closing animation
			Animator chatAnim = StandaloneCanvas.GetComponent<Animator>();
			if(chatAnim != null)
			{
				chatAnim.Play(_outroAnimName);
			}

			// re-enable swapping
			SwapController.CanSwap = true;

			// time for close
			LeanTween.delayedCall(this.gameObject, _outroAnimLength, () =>
			{	
				StandaloneCanvas.SetActive(false);
			});
		}
	}

	public void UpdateScrollSize(float amount)
	{
		if(MessageWindow != null)
		{
			// Adds amount to the content height; a negative amount shrinks it, as
			// ClearBlankMessage does with -67.
			MessageWindow.sizeDelta = new Vector2(MessageWindow.sizeDelta.x, MessageWindow.sizeDelta.y + amount);
		}
	}

	private void InGameNoticeCheck(ChatMessageModel message)
	{
		// The sound and badge run only in standalone mode while the chat canvas is hidden.
		if(StandaloneChat && StandaloneCanvas != null && !StandaloneCanvas.activeInHierarchy && MainUI != null)
		{	
			SoundManager.PlaySFX("chat_newrequest");
			
			// show notifier badge
			if(MainUI.ChatNoticeBadge != null)
			{
				MainUI.ChatNoticeBadge.SetActive(true);
			}
		}
	}

	protected void PendingGiftCheck(ChatMessageModel message)
	{
		// pending gift request
		switch(message.Type)
		{
		case ChatType.RequestGift:
		{
			// store it away
			_pendingRequest = message;

			// add to main UI
			if(MainUI != null)
			{
				MainUI.HandleChatRequest();
			}
		}
			break;
		// fall through
		case ChatType.CancelGift:
		case ChatType.ReceiveGift:
		{
			if(_pendingRequest != null)
			{
				// Only a message with the same Id as the stored request clears it.
				if(_pendingRequest.Value.Id == message.Id)
				{
					_pendingRequest = null;
				}
			}
		}
			break;
		}
	}

	private void PostFakeTutorialMessage()
	{
		if(MessageWindow != null && BlankSpacePrefab != null && _blankTutorialObject == null)
		{
			_blankTutorialObject = GameObject.Instantiate(BlankSpacePrefab);
			
			if(_blankTutorialObject != null)
			{
				_blankTutorialObject.transform.SetParent(MessageWindow.transform);
				Util.ResetTransformLocal(_blankTutorialObject);

				// The 67 added here is the same amount that ClearBlankMessage removes, so the
				// content height returns to its earlier value.
				UpdateScrollSize(67);
			}
		}
	}

	public void ClearBlankMessage()
	{
		if(_blankTutorialObject != null)
		{
			GameObject.Destroy(_blankTutorialObject);
			_blankTutorialObject = null;

			UpdateScrollSize(-67);
		}
	}

	public void ChatTutorialEnded()
	{
		_tutorialPlaying = false;
	}

	/// <summary>
	/// Take and clear: a second call right after the first returns null.
	/// </summary>
	public ChatMessageModel? GetPendingRequest()
	{
		ChatMessageModel? pending = _pendingRequest;
		_pendingRequest = null;
		return pending;
	}

	#region Event Handlers

	// new chat model
	private void newChatMessageHandler(ChatMessageModel model)
	{
		// The display happens first; notice and pending gift tracking run only for live messages,
		// not history.
		chatMessageHandler(model);
		InGameNoticeCheck(model);
		PendingGiftCheck(model);
	}

	private void chatMessageHandler(ChatMessageModel model)
	{
		// While the window is inactive, the whole message is queued and handled later by Update.
		if(MessageWindow != null && MessageWindow.gameObject.activeInHierarchy)
		{
			switch(model.Type)
			{
			case ChatType.Score:
				RecieveBoast(new ClanChatMessageModel(_clan, model));
				break;
			case ChatType.Achievement:
				RecieveAchievement(new ClanChatMessageModel(_clan, model));
				break;
			case ChatType.JoinRequest:
			case ChatType.ProposedInvite:
				JoinRequestReceived(new ClanChatMessageModel(_clan, model));
				break;
			case ChatType.JoinAccept:
			case ChatType.JoinInvite:
				// Join outcomes update the view stored under the incoming message Id; an unknown
				// Id is ignored.
				if(_requestedJoins.ContainsKey(model.Id))
				{
					_requestedJoins[model.Id].Accepted();
				}
				break;
			case ChatType.JoinDecline:
			case ChatType.ProposedUninvite:
				if(_requestedJoins.ContainsKey(model.Id))
				{
					_requestedJoins[model.Id].Declined();
				}
				break;
			case ChatType.RequestGift:
				ItemRequested(new ClanChatMessageModel(_clan, model));
				break;
			case ChatType.ReceiveGift:
				if(_requestedGifts.ContainsKey(model.Id))
				{
					// The request is removed after donation, so a second ReceiveGift with the same
					// Id is ignored.
					_requestedGifts[model.Id].Donated(model.SenderId, model.DisplayName);

					// remove request
					_requestedGifts.Remove(model.Id);
				}
				break;
			case ChatType.CancelGift:
				if(_requestedGifts.ContainsKey(model.Id))
				{
					ClanGiftRequestView view = _requestedGifts[model.Id];
					_requestedGifts.Remove(model.Id);
					GameObject.Destroy(view.gameObject);
				}
				break;
			case ChatType.Text:
				ReceiveChatMessage(new ClanChatMessageModel(_clan, model));
				break;
			case ChatType.Joined:
				ReceiveChatMessage(new ClanChatMessageModel(_clan, model));
				break;
			case ChatType.Left:
			case ChatType.Kick:
				ReceiveChatMessage(new ClanChatMessageModel(_clan, model));

				// clean up request ui if needed
				if(_requestedJoins.ContainsKey(model.Id))
				{
					ClanJoinRequestView view = _requestedJoins[model.Id];
					_requestedJoins.Remove(model.Id);
					GameObject.Destroy(view.gameObject); 
				}
				break;
			case ChatType.ClanPromote:
			case ChatType.ClanDemote:
				ReceiveChatMessage(new ClanChatMessageModel(_clan, model));
				break;
			case ChatType.EventRankUp:
			case ChatType.EventRankDown:
				ReceiveChatMessage(new ClanChatMessageModel(_clan, model));
				break;
			// Unknown types are logged and dropped, not queued.
			default:
				Log.Warning(this, "Unhandled message type received.");
				break;
			}
		}
		else
		{
			_pending.Enqueue(model);
		}
	}

	private void clanUpdateHandler()
	{
		LoadQuickInfo();

		// When the clan is gone, the content height goes to zero and every view and stored request
		// is dropped.
		if(_clan == null)
		{
			if(MessageWindow != null)
			{
				// clear and close
				MessageWindow.sizeDelta = new Vector2(MessageWindow.sizeDelta.x, 0);
				clearMessages();
			}
		}
	}

	private void clearMessages()
	{
		if(MessageWindow != null)
		{
			// Destroy takes effect at the end of the frame, so the loop over children is not
			// disturbed by the removals.
			foreach(RectTransform child in MessageWindow.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
		}

		_pending.Clear();
		_requestedGifts.Clear();
		_requestedJoins.Clear();
	}

	private void playerRefreshCallback()
	{
	}

	#endregion

	#region Debug Methods

	public void DebugButtonPressed()
	{
		if(DebugSelect != null)
		{
			// Options are filled only the first time; later presses just toggle whether the
			// dropdown shows.
			if(DebugSelect.options == null || DebugSelect.options.Count <= 0)
			{
				// populate with enum lookups
				List<string> optionsList = new List<string>(System.Enum.GetNames(typeof(ChatDebugTests)));
				DebugSelect.AddOptions(optionsList);
			}

			DebugSelect.gameObject.SetActive(!DebugSelect.gameObject.activeInHierarchy);
		}
	}

	public void DebugOptionSelected()
	{
		if(DebugSelect != null)
		{
			_testMethod = (ChatDebugTests)DebugSelect.value;

			switch(_testMethod)
			{
			case ChatDebugTests.ReceiveJoinRequest:
			{
				// SenderPlayerID is set equal to RequestID, so JoinRequestReceived passes a null
				// player id.
				ClanChatMessageModel model = new ClanChatMessageModel("CoolDude", Localizer.Key("clan_request_join"), getTimestamp(), "PregameBomb", "not_my_id");
				model.SenderPlayerID = model.RequestID;
				JoinRequestReceived(model);
			}
				break;
			case ChatDebugTests.Receive3Messages:
				// Any running chain is cancelled before a new one is started.
				CancelInvoke("PostTestMessage");
				PostTestMessage();
				break;
			case ChatDebugTests.PostScoreBoast:
			{
				string pBoast = Localizer.Key("clan_player_boast","PLAYERONE","PLAYERTWO", "1");
				ClanChatMessageModel boastModel = new ClanChatMessageModel("PLAYERONE", pBoast, getTimestamp());
				RecieveBoast(boastModel);
			}
				break;
			case ChatDebugTests.ReceiveItemRequest:
			{
				ClanChatMessageModel model = new ClanChatMessageModel("DebugTester", Localizer.Key("clan_requested_item"), getTimestamp(), "PregameBomb", "1");
				ItemRequested(model);
			}
				break;
			case ChatDebugTests.Delayed3Messages:
				CancelInvoke("PostTestMessage");
				Invoke("PostTestMessage", 3f);
				break;
			case ChatDebugTests.DelayedItemRequest:
			{
				LeanTween.delayedCall(this.gameObject, 3f, () => 
				{
					ClanChatMessageModel model = new ClanChatMessageModel("DebugTester", Localizer.Key("clan_requested_item"), getTimestamp(), "PregameBomb", "1");
					ItemRequested(model);
				});
			}
				break;
			case ChatDebugTests.DelayedFakeConvo:
				{
					CancelInvoke("PostFakeConvo");
					Invoke("PostFakeConvo", 3f);
				}
				break;
			default:
				if(_testMethod != ChatDebugTests.None && _testMethod != ChatDebugTests.AutoResponse)
				{
					Log.Warning(this, "Unhandled debug flag set.");
				}
				break;
			}
		}
	}

	private void PostTestMessage()
	{
		// The chain posts while the count is 0, 1 and 2, three seconds apart; the call that finds
		// 3 resets the count and ends the chain.
		if(_testMessagesPosted < 3)
		{
			ClanChatMessageModel model = new ClanChatMessageModel("DebugTester", "This is a debug chat message in your clan chat! Words go here and stuff.", getTimestamp());
			
			if(model != null)
			{
				ReceiveChatMessage(model);
			}
			
			++_testMessagesPosted;
			Invoke("PostTestMessage", 3f);
		}
		else
		{
			_testMessagesPosted = 0;
		}
	}

	private void PostFakeConvo()
	{
		if(_testMessagesPosted < 3)
		{
			string name = "Tester";
			string message = string.Empty;

			// The count picks the speaker and line, so each step of the chain posts the next line.
			switch(_testMessagesPosted)
			{
			case 0:
				name = "Sam";
				message = "Hey what level are you guys on?";
				break;
			case 1:
				name = "Robin";
				message = "I'm only on level 22...it's really hard :(";
				break;
			case 2:
				name = "Taylor";
				message = "Just passed level 60. Try and keep up!";
				break;
			}

			ClanChatMessageModel model = new ClanChatMessageModel(name, message, getTimestamp());
			
			if(model != null)
			{
				ReceiveChatMessage(model);
			}
			
			++_testMessagesPosted;
			Invoke("PostFakeConvo", 3f);
		}
		else
		{
			_testMessagesPosted = 0;
		}
	}

	private long getTimestamp()
	{
		// Milliseconds since the Unix epoch in UTC: 1.5 seconds after the epoch gives 15,000,000
		// ticks, which yields 1500.
		return (long)((System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc)).Ticks / System.TimeSpan.TicksPerMillisecond);
	}

	#endregion

	private void OnDestroy()
	{
		// Invokes and tweens are stopped first, so none of them fires on a destroyed controller.
		// Then views are cleared, the badge is unloaded and the handlers are unregistered.
		Util.CancelInvoke(this, PostTestMessage);
		Util.CancelInvoke(this, PostFakeConvo);

		clearMessages();

		LeanTween.cancel(this.gameObject);

		if(_badgeSprite != null)
		{
			Resources.UnloadAsset(_badgeSprite);
			_badgeSprite = null;
		}

		ServiceManager.ChatService.ChatMessageRecievedEvent.UnRegister(newChatMessageHandler);
		ServiceManager.ClanService.MyClanUpdatedEvent.UnRegister(clanUpdateHandler);
	}
}
