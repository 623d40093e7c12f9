using UnityEngine;

namespace NGUI
{
	namespace AnimationOrTween
	{
		public enum Direction
		{
			Reverse = -1,
			Toggle = 0,
			Forward = 1,
		}

		/// How a tween should be enabled. Does nothing, or enables game objects.
		public enum EnableCondition
		{
			DoNothing = 0,
			EnableThenPlay = 1,
		}

		/// What to do with the tween when the condition isn't triggered.
		public enum DisableCondition
		{
			/// <summary>
			/// The signs match Direction: -1 pairs with Reverse and 1 with Forward, and 0 means no
			/// disabling, as Toggle is 0.
			/// </summary>
			DisableAfterReverse = -1,
			DoNotDisable = 0,
			DisableAfterForward = 1,
		}

		/// Tween trigger determines how a tween will be played when a trigger event occurs.
		public enum Trigger
		{
			OnClick = 0,
			OnHover = 1,
			OnPress = 2,
			OnHoverTrue = 3,
			OnHoverFalse = 4,
			OnPressTrue = 5,
			OnPressFalse = 6,
			OnActivate = 7,
			OnActivateTrue = 8,
			OnActivateFalse = 9,
			OnDoubleClick = 10,
			OnSelect = 11,
			OnSelectTrue = 12,
			OnSelectFalse = 13,
		}
	}
}
