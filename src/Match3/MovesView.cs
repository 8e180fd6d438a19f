/*
 * Shows the moves-left counter. InitFromMovesModel chooses the race UI or the standard UI by rival
 * mode, writes the starting count, resets the tick queue and subscribes to the model. Decreases
 * are written at once. Increases count up one move at a time, and increases that arrive during a
 * count-up are queued and played after it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Match3
{
	public class MovesView : MonoBehaviour
	{
		public Text MovesLabel;

		public GameObject StandardMovesUI;
		public RaceMovesUI MyRaceMovesUI;

		private MovesModel _movesModel;
		private bool _movesTicking = false;
		/// <summary>
		/// Pending increase amounts waiting for the current count-up to finish.
		/// </summary>
		private Queue<int> _ticks;
		/// <summary>
		/// While true, model change events are ignored; it is cleared when a count-up run ends.
		/// </summary>
		public bool DisableAutoUpdate;

		public void InitFromMovesModel(MovesModel movesModel)
		{
			_movesModel = movesModel;

			if (MovesLabel != null)
			{
				if (BoardUtil.BoardModel != null && BoardUtil.BoardModel.RivalModeActive)
				{
					if(MyRaceMovesUI != null)
					{
						MyRaceMovesUI.gameObject.SetActive(true);
					}

					if(StandardMovesUI != null)
					{
						StandardMovesUI.SetActive(false);
					}
				}
				else
				{
					if(MyRaceMovesUI != null)
					{
						MyRaceMovesUI.gameObject.SetActive(false);
					}

					if(StandardMovesUI != null)
					{
						StandardMovesUI.SetActive(true);
					}

					MovesLabel.text = _movesModel.MovesLeft.ToString();
				}
			}

			_ticks = new Queue<int>();
			_movesTicking = false;
			RegisterEvents();
		}

		private void OnMovesLeftChanged(int oldValue, int newValue, float delay)
		{
			if(!DisableAutoUpdate)
			{
				LeanTween.delayedCall(gameObject, delay, ()=> ChangeMovesLeft(oldValue, newValue));
			}
		}

		/// <summary>
		/// Example: the label shows 5 and an increase of 3 arrives, so TickMoves(3) adds 1 every
		/// 0.15 s up to 8. An increase of 2 arriving meanwhile is queued and then counts on to 10.
		/// The first amount is enqueued and dequeued at once, so the queue holds only waiting
		/// amounts.
		/// </summary>
		public void ChangeMovesLeft(int oldValue, int newValue, float delay = 0.0f)
		{
			int diff = newValue - oldValue;
			if(diff > 0)
			{
				_ticks.Enqueue(diff);

				if(!_movesTicking)
				{
					_movesTicking = true;
					_ticks.Dequeue();
					LeanTween.delayedCall(gameObject, delay, ()=>TickMoves(diff));
				}
			}
			else if (MovesLabel != null)
			{
				// In rival mode with a race UI, the standard label is left unchanged.
				if (BoardUtil.BoardModel != null && BoardUtil.BoardModel.RivalModeActive && MyRaceMovesUI != null)
				{
					return;
				}
				MovesLabel.text = newValue.ToString();
			}
		}
			

		/// <summary>
		/// Counts from the label's current text rather than from the model, so the label must hold
		/// an integer; each step adds 1 with a sound and a 1.3x scale pop.
		/// </summary>
		private void TickMoves(int add)
		{
			if(add > 0)
			{
				if(MovesLabel != null)
				{
					int val = 0;
					bool valid = int.TryParse(MovesLabel.text, out val);
					Assert.That(valid, "TextLabel corrupted!");
					int newVal = val + 1;

					SoundManager.PlaySFX("add_move");
					MovesLabel.transform.localScale = Vector3.one;
					LeanTween.scale(MovesLabel.gameObject, (Vector3.one * 1.3f), 0.05f).setRepeat(2).setLoopPingPong().setEase(LeanTweenType.easeOutQuad);
					MovesLabel.text = newVal.ToString();

					LeanTween.delayedCall(gameObject, 0.15f,()=>
						{
							TickMoves(add - 1); 
						});
				}
			}
			else if(_ticks.Count > 0)
			{
				// The next queued amount starts through a zero-delay call.
				int val = _ticks.Dequeue();
				LeanTween.delayedCall(gameObject, 0.0f,()=>
					{
						TickMoves(val);
					});
			}
			else
			{
				// Nothing is left to count, so events update the label again.
				DisableAutoUpdate = false;
				_movesTicking = false;
			}
		}

		private void RegisterEvents()
		{
			if(_movesModel != null)
			{
				_movesModel.MovesLeftChangedEvent.Register(OnMovesLeftChanged);
			}
		}

		private void UnregisterEvents()
		{
			if(_movesModel != null)
			{
				_movesModel.MovesLeftChangedEvent.UnRegister(OnMovesLeftChanged);
			}
		}

		public void OnDestroy()
		{
			// Stops pending tick calls and label pops before unsubscribing.
			LeanTween.cancel(gameObject);
			if (MovesLabel != null)
			{
				LeanTween.cancel(MovesLabel.gameObject);
			}
			UnregisterEvents();
		}
	}
}
