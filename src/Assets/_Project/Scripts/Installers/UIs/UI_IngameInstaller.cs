/*
 * Binds the UI_Ingame reference assigned on this component into the container after logging the
 * GameObject's name, so classes that inject UI_Ingame get that same scene instance.
 */
using UnityEngine;
using Happy.Utils;
using GameSparks.RT;
using GameSparks.Api.Messages;
using UnityEngine.UI;
using Happy.Audio;
using Zenject;
using System.Linq;

using Happy.Localization;
using Happy.EffectSystem;
using Happy.Feedback_;
using Happy.Messages;
namespace Crashers.Installers.UIs
{
	public class UI_IngameInstaller : MonoInstaller
	{
		private const string LOG_TAG = "UI_IngameInstaller";
		public UI_Ingame UI_Ingame;

    	public override void InstallBindings()
    	{
			Feedback.Log(LOG_TAG, "Installing UI_Ingame: " + gameObject.name);
			Container.Bind<UI_Ingame>().ToInstance(UI_Ingame);
		}
	}
}
