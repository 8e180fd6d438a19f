/*
 * Reveals a Text label's content one character per LetterDelay, after sizing its panel to the
 * final height. Start saves and clears the text and launches the RevealText coroutine; SkipToEnd
 * sets the _skipped flag and writes the full formatted text at once. With rich text on, a segment
 * between two ^ marks appears in one step. Paired @ marks are never shown, and the characters
 * between them are coloured blue.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(Text))]
public class AutoTypingText : MonoBehaviour
{
	public Text TextLabel;
	public RectTransform TextPanel;
	public GameObject ContinueObject;
	public bool IsAutoCompleting = false;
	public bool AutoAdjustPanelHeight = false;
	[HideInInspector]
	public bool IsDone = false;

	public LANVANIAEvent AutoCompleteEvent = new LANVANIAEvent();
	public float LetterDelay = 0.1f;
	public float AutoCompleteEventDelay = 1f;

	/// <summary>
	/// Full text captured in Start; both reveal paths rebuild the label from it.
	/// </summary>
	private string _origText;
	private bool _checkForRichText;
	private bool _skipped;
	private float _endHeight;

	private const float _startingHeightOffset = 72.0f;

	void Start()
	{
		if(TextLabel != null && TextPanel != null)
		{
			IsDone = false;

			_origText = string.Copy(TextLabel.text);

			if(AutoAdjustPanelHeight)
			{
				// Measured before the label is cleared, so preferredHeight reflects the full text;
				// the panel gets this final height from the start.
				_endHeight = TextLabel.preferredHeight + _startingHeightOffset;
			}
			else
			{
				_endHeight = TextPanel.sizeDelta.y;
			}

			TextLabel.text = string.Empty;
			TextPanel.sizeDelta = new Vector2(TextPanel.sizeDelta.x, _endHeight);
			if (ContinueObject != null)
			{
				ContinueObject.SetActive(false);
			}

			_checkForRichText = TextLabel.supportRichText;

			StartCoroutine(RevealText());
		}
	}

	private IEnumerator RevealText()
	{
		bool ignoreChar = false;
		bool colorChange = false;
		for(int i=0; i<_origText.Length; ++i)
		{
			// Set by SkipToEnd; breaking here still runs the completion steps below, including
			// AutoCompleteEvent when IsAutoCompleting is set.
			if(_skipped)
			{
				break;
			}

			if(_checkForRichText)
			{
				// Example: for "^ab^" the inner loop appends a and b and stops on the closing ^,
				// so the whole segment costs a single LetterDelay.
				if(_origText[i].ToString().Equals("^"))
				{
					while(i < _origText.Length - 1)
					{
						i++;
						if(_origText[i].ToString().Equals("^"))
						{
							break;
						}
						else
						{
							TextLabel.text += _origText[i];
						}
					}
				}
				else
				{
					if(_origText[i].ToString().Equals("@"))
					{
						ignoreChar = true;
						colorChange = !colorChange;
					}

					string reveal = _origText[i].ToString();

					if(!ignoreChar)
					{
						if(colorChange)
						{
							reveal = "<color=#0069ff>" + reveal + "</color>";
						}

						TextLabel.text += reveal;
					}

					ignoreChar = false;
				}
			}
			else
			{
				TextLabel.text += _origText[i];
			}

			yield return new WaitForSeconds(LetterDelay);
		}

		IsDone = true;
		SoundManager.StopSFX("notification_typing");

		if(ContinueObject != null)
		{
			ContinueObject.SetActive(true);
		}

		if(IsAutoCompleting)
		{
			yield return new WaitForSeconds(AutoCompleteEventDelay);

			AutoCompleteEvent.Invoke();
		}
	}

	public void SkipToEnd()
	{
		StopCoroutine(RevealText());
		IsDone = true;
		if (ContinueObject != null)
		{
			ContinueObject.SetActive(true);
		}

		if (TextLabel != null && TextPanel != null)
		{
			TextLabel.text = string.Empty;
			_skipped = true;

			bool ignoreChar = false;
			bool colorChange = false;
			for (int i = 0; i < _origText.Length; ++i)
			{
				if (_checkForRichText)
				{
					// Only the ^ marks are dropped, and the characters they enclose go through the
					// @ handling: "a^bc^@d@" becomes abc<color=#0069ff>d</color>.
					if (_origText[i].ToString().Equals("^"))
					{
						continue;
					}
					else
					{
						if (_origText[i].ToString().Equals("@"))
						{
							ignoreChar = true;
							colorChange = !colorChange;
						}

						string reveal = _origText[i].ToString();

						if (!ignoreChar)
						{
							if (colorChange)
							{
								reveal = "<color=#0069ff>" + reveal + "</color>";
							}

							TextLabel.text += reveal;
						}

						ignoreChar = false;
					}
				}
				else
				{
					TextLabel.text += _origText[i];
				}
			}
		}
	}

	void OnDestroy()
	{
		StopCoroutine(RevealText());
		LeanTween.cancel(gameObject);
	}
}
