/*
 * Swaps the pit sprite to follow the PitfallModel's state: init subscribes onChange to
 * PitStateChanged, each of TRAP_SET, OPEN and CLOSED selects its sprite, and DespawnBlock
 * unsubscribes before the base despawn.
 */
using UnityEngine;

namespace Match3
{
	public class PitfallView : SpriteObject
	{
		public PitfallModel MyPitfallModel;
		public Sprite TrapSetSprite;
		public Sprite OpenSprite;
        public Sprite ClosedSprite;

		public void InitFromPitfallModel(PitfallModel model)
		{
			MyPitfallModel = model;
			MyPitfallModel.PitStateChanged.Register (onChange);
		}

		/// <summary>
		/// Any other state leaves the current sprite unchanged.
		/// </summary>
		private void onChange(PitfallModel.PitState state)
		{
			if(state == PitfallModel.PitState.TRAP_SET)
			{
				SetSprite(TrapSetSprite);
			}
            else if (state == PitfallModel.PitState.OPEN)
            {
                SetSprite(OpenSprite);
            }
            else if (state == PitfallModel.PitState.CLOSED)
            {
                SetSprite(ClosedSprite);
            }
		}

        public override void DespawnBlock()
        {
            MyPitfallModel.PitStateChanged.UnRegister (onChange);
            base.DespawnBlock();
        }
	}
}
