/*
 * Shows each configured tip next to its handle every time this panel is enabled, until that tip's
 * life count runs out. The tips live on shared widgets, so the panel claims ownership when enabled
 * and, when disabled, hides them only if it still owns them.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIWidgetAnimatedShowTips : MonoBehaviour
{
	[Serializable]
	public class Tip
	{
		public UIWidgetAnimated uiWidgetAnimated;
		public Transform handle;
		public int lifes = 3;
		[HideInInspector] public int remainingLifes = 3;
	}
	public Tip[] tips;

	public void Awake()
	{
		foreach (Tip tip in tips)
		{
			// A config value replaces the inspector count. For example, 3 lives show a tip on the
			// first three enables.
			tip.lifes = (int) ConfigManager.Instance.GetParameterOrDefaultValue(RALVETOConstants.XMLConfigTipsMaxDisplayCount, tip.lifes);
		}
		ResetTipsLife();
	}
	
	public void OnEnable()
	{
		if (tips != null)
		{
			Main.Instance.uiPanelCommonWidgets.tipsOwner = gameObject;
			Main.Instance.uiPanelCommonWidgets.HideAllTips();

			foreach (Tip tip in tips)
			{
				if (tip.remainingLifes == 0)
				{
					continue;
				}
				tip.remainingLifes--;

				tip.uiWidgetAnimated.transform.position = new Vector3(tip.handle.position.x, tip.handle.position.y, tip.uiWidgetAnimated.transform.position.z);
				tip.uiWidgetAnimated.ShowTip();
			}
		}
	}

	public void OnDisable()
	{
		if (Main.Instance.uiPanelCommonWidgets.tipsOwner == gameObject)
		{
			Main.Instance.uiPanelCommonWidgets.tipsOwner = null;
			Main.Instance.uiPanelCommonWidgets.HideAllTips();
		}
	}

	public void ResetTipsLife()
	{
		foreach (Tip tip in tips)
		{
			tip.remainingLifes = tip.lifes;
		}
	}
}
