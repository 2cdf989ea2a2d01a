/*
 * Root installer on a Unity object. It installs the settings, account, JSON model, game systems,
 * state machine, command and telemetry installers in that order, and, when the inspector flag is
 * set, swaps balance data for a test provider.
 */
using Crashers.Installers.Systems;
using System;
using Happy.Feedback_;

namespace Crashers.Installers
{
    using UnityEngine;
    using Zenject;

    public class GlobalInstaller : MonoInstaller
    {
	    private const string LOG_TAG = "GlobalInstaller";
		public bool UseOfflineConfigValues;

	    public override void InstallBindings()
	    {
		    Container.Install<DevSettingsInstaller>();
		    Container.Install<UserAccountInstaller>();
		    Container.Install<JsonModelInstaller>();

		    Container.Install<GameSystemsInstaller>();
		    Container.Install<Crashers.Installers.GSM.GameStateMachineInstaller>();

		    Container.Install<CommandInstaller>();
		    Container.Install<TelemetryInstaller>();

		    // The check runs after every install above, so Rebind acts on whatever
		    // IBalanceDataProvider binding those installers made.
		    if (UseOfflineConfigValues) {
			    Feedback.Log(LOG_TAG, "<color=red>Enabled offline mode. Perform rebindings...</color>");
				OfflineModeHelper();
		    }
	    }

	    private void OfflineModeHelper()
	    {
		    Container.Rebind <IBalanceDataProvider>().ToSingle<BalanceDataTestProvider>();
			// The test provider also joins the IDisposable bindings.
			Container.Bind<IDisposable>().ToSingle<BalanceDataTestProvider>();
		}
	}
}
