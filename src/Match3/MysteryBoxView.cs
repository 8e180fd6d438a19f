/*
 * Timed-block view for mystery boxes: SetModel fills both the typed field and MyTimedBlock, and
 * init disables the collider, subscribes to events and draws the timer without calling the base
 * init.
 */
using UnityEngine;

namespace Match3
{
	public class MysteryBoxView : TimedBlockView
	{
		public MysteryBoxModel MyMysteryBox;

		protected override TimedBlockModel TimedModel
		{
			get { return MyMysteryBox; }
		}
		protected override void SetModel(TimedBlockModel tbm)
		{
			MyMysteryBox = tbm as MysteryBoxModel;
			MyTimedBlock = tbm;
		}

		public override void InitFromBlockModel(BlockModel bm)
		{
			Model = bm as MysteryBoxModel;
			gameObject.GetComponent<Collider2D>().enabled = false;

			RegisterForEvents();
			DrawTimerNumber();
		}
	}
}
