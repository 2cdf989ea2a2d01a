
/*
 * Turns a power up info record into a concrete power up object by matching its id string. Every
 * created power up gets the same info, its effect list from the balance data entry keyed by that
 * id, the message hub and the audio controller; some also get the optional asset provider or the
 * current car id. Ids with no case, and the two ids that only break, yield null.
 */
namespace Crashers.PowerUps
{
    using Happy.Messages;

    /// <summary>
    /// Create power ups.
    /// </summary>
    public class PowerUpFactory
    {
        /// <summary>
        /// Indexed by power up id in each case of Create to supply that power up's status effects.
        /// </summary>
        private IBalanceDataProvider BalanceDataProvider;
        private IHappyMessengerHub MessageHub;
        private IAudioController AudioController;
        /// <summary>
        /// May be null; it is passed unchanged to the power ups that take it, such as RingOfSteel,
        /// whose view loads its asset through it.
        /// </summary>
        private IAssetProvider AssetProvider;
        /// <summary>
        /// Read at creation time for the NOS power up only.
        /// </summary>
        private UserAccount UserAccount;

        /// <summary>
        /// Initializes a new instance of the <see cref="PowerUpFactory"/> class.
        /// </summary>
        /// <param name="balanceDataProvider">
        /// Balance data provider.
        /// </param>
        /// <param name="messageHub">
        /// Message hub.
        /// </param>
        /// <param name="audioController">
        /// Audio controller.
        /// </param>
        /// <param name="assetProvider">
        /// Optional asset provider to allow the loading of powerup assets, such as GameSparks download assets.
        /// </param>
        public PowerUpFactory(IBalanceDataProvider balanceDataProvider, IHappyMessengerHub messageHub, IAudioController audioController, UserAccount UserAccount, IAssetProvider AssetProvider = null)
        {
            // All dependencies are stored as given; none is checked for null here.
            BalanceDataProvider = balanceDataProvider;
            MessageHub = messageHub;
            AudioController = audioController;
            this.AssetProvider = AssetProvider;
            this.UserAccount = UserAccount;
        }

        /// <summary>
        /// Creates a power up associated with the provided info tag.
        /// </summary>
        /// <param name="powerUpInfo">
        /// The info tag carrying the required information.
        /// </param>
        /// <returns>
        /// The created power up.
        /// </returns>
        public IPowerUp Create(PowerUpInfo powerUpInfo)
        {
            // A null info gives null rather than an exception, the same result as an unknown id.
            if (powerUpInfo == null)
                return null;

            // Has to be updated as soon as new powerups are added or contents are
            // changed!
            switch (powerUpInfo.Id)
            {
                // Each case reads PowerUps[powerUpInfo.Id] again, so the balance data must hold an
                // entry under exactly the switched id.
                case "Turbo":
                    return new Turbo(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                // MegaTurbo builds the class of the same name, unlike the SuperMegaTurbo case
                // below.
                case "MegaTurbo":
                    return new MegaTurbo(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                // The balance key and the created class differ here: the id SuperMegaTurbo builds
                // an AfterBurner.
                case "SuperMegaTurbo":
                    return new AfterBurner(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                // The car id is taken from the account now, so the view's exhaust choice follows
                // the car selected when Create ran, not a later change.
                case "NOS":
                    return new TurboNutterBastardNitrous(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController, this.UserAccount.CurrentCarId);


                case "Armadildo":
                    return new Armadildo(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController,
                        AssetProvider);

                // RingOfSteel's view starts loading its asset as soon as the view is created,
                // using this provider.
                case "RingOfSteel":
                    return new RingOfSteel(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController,
                        AssetProvider);

                case "LaneLunger":
                    return new LaneLunger(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                case "TwitchSwitcher":
                    return new TwitchSwitcher(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                case "Flasher":
                    return new Flasher(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                case "Teleport":
                    return new Teleport(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                // EezeeShift, FullAuto, Armadildo and RingOfSteel are the cases that take the
                // asset provider.
                case "EezeeShift":
                    return new EezeeShift(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController,
                        AssetProvider);

                // Matched but not built: break leaves the switch and the trailing return gives
                // null, the same as the default case.
                case "EezeePeezeeShift":
                    break;

                case "SlowMo":
                    break;

                case "FullAuto":
                    return new FullAuto(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController,
                        AssetProvider);

                // The id Plasmaficator builds the Repulsificator class.
                case "Plasmaficator":
                    return new Repulsificator(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                // The id ElectroBastardRay builds the Bastard class.
                case "ElectroBastardRay":
                    return new Bastard(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                case "Gasso":
                    return new Gasso(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                case "Napalm":
                    return new Napalm(
                        powerUpInfo,
                        BalanceDataProvider.PowerUps[powerUpInfo.Id].PowerUpEffects,
                        MessageHub,
                        AudioController);

                // Catches any id not listed, including ids that differ only in letter case, since
                // string switches compare exactly.
                default:
                    return null;
            }

            // Reached only by the cases that break.
            return null;
        }
    }
}
