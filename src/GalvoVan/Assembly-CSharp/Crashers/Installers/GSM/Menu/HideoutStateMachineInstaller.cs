/*
 * Registers the hideout sub-state machine, its factory and twenty-one simple transitions, each a
 * fixed instance added to the same contract. None leads to all five screens. Overview, Garage,
 * CarDealer and WeightclassSelection pair with one another in every direction. Upgrade pairs only
 * with Overview and CarDealer.
 */
using Zenject;
using Crashers;
using Crashers.GameStates.Menu;
using Crashers.GSM.Transitions;

namespace Crashers.Installers.GSM.Menu
{
    /// <summary>
    /// Internal, so only code in this assembly, such as GameStateMachineInstaller, can install it.
    /// </summary>
    internal class HideoutStateMachineInstaller : Installer
    {
        public override void InstallBindings()
        {
            Container.Bind<IGameStateFactory<HideoutStateId>>().ToSingle<HideoutStateFactory>();
            Container.Bind<IGameStateMachine<HideoutStateId>>().ToSingle<GameStateMachine<HideoutStateId>>();
            // None pairs with Overview, Garage, CarDealer, Upgrade and WeightclassSelection,
            // spread through the list; a new screen reachable on entry needs its own None pair.
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.None, HideoutStateId.Overview));
            // Upgrade has four pairs in all, to and from Overview and to and from CarDealer; no
            // pair joins it with Garage or WeightclassSelection.
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.Overview, HideoutStateId.Upgrade));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.CarDealer, HideoutStateId.Overview));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.Overview, HideoutStateId.WeightclassSelection));
            // Garage, Overview, CarDealer and WeightclassSelection give twelve ordered pairs, all
            // present here, so any of these four screens can follow any other.
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.Overview, HideoutStateId.Garage));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.None, HideoutStateId.Garage));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.Garage, HideoutStateId.Overview));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.Garage, HideoutStateId.CarDealer));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.Garage, HideoutStateId.WeightclassSelection));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.WeightclassSelection, HideoutStateId.Overview));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.WeightclassSelection, HideoutStateId.CarDealer));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.WeightclassSelection, HideoutStateId.Garage));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.CarDealer, HideoutStateId.WeightclassSelection));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.None, HideoutStateId.CarDealer));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.Overview, HideoutStateId.CarDealer));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.Upgrade, HideoutStateId.Overview));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.None, HideoutStateId.Upgrade));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.None, HideoutStateId.WeightclassSelection));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.CarDealer, HideoutStateId.Upgrade));
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.CarDealer, HideoutStateId.Garage));
            // Count check: five None pairs, twelve among the four main screens and four for
            // Upgrade make the twenty-one bindings; removing an entry removes that pair.
            Container.Bind<IGameStateTransition<HideoutStateId>>().ToInstance(new SimpleTransition<HideoutStateId>(HideoutStateId.Upgrade, HideoutStateId.CarDealer));
        }
    }
}
