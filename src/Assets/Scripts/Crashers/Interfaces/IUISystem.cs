/*
 * Prepares, shows, hides and queries UI per loader id. HideUIForState hides by default, and
 * ShowAndPrepareUIForState needs no screen order id.
 */
using Foundation;

using UnityEngine;

namespace Crashers
{
	public interface IUISystem
	{
		GameObject PrepareUIForState(string loaderId);
		Task Init();

		Task ShowUIForState(string loaderId, string forcedScreenOrderId);

		Task ShowAndPrepareUIForState(string loaderId, string forcedScreenOrderId=null);

		Task HideUIForState(string loaderId, bool actually_hide = true);

		UIScreen GetActiveUIForState(string loaderId);

		bool HasActiveUIForState(string loaderId);

		void PreActivateUIGameObject(string loaderId);
	}
}
