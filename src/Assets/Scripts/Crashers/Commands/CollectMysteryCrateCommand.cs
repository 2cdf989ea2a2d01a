/*
 * Collects the multiplayer ladder mystery crate for one ladder and applies the result to the user
 * account. PrepareRequest clears the arena loading state's stored multiplayer data before it sends
 * the ladder id. On success the new ladder progress, place and crate availability are written to
 * the account. The reward currency is then added to the balances and the reward power-ups are
 * added, after which a Success message carries the reward. The small private helpers each wrap one
 * UserAccount update.
 */
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using Happy.Utils;
using UnityEngine;

namespace Crashers
{
    public class CollectMysteryCrateCommand : GameSparksEventCommand<CollectMysteryCrateMsg>
    {
        const string LOG_TAG            = nameof(CollectMysteryCrateCommand);
        const string EVENT_CODE         = "CollectMPCrate";

        IHappyMessengerHub MessengerHub;
        UserAccount UserAccount;
        IBalanceDataProvider BalanceData;

        public CollectMysteryCrateCommand(Happy.Messages.IHappyMessengerHub messengerHub, UserAccount userAccount, IBalanceDataProvider BalanceData )
            : base(LOG_TAG, EVENT_CODE)
        {
            MessengerHub = messengerHub;
            UserAccount = userAccount;
            this.BalanceData = BalanceData;
        }

        protected override void PrepareRequest(LogEventRequest request, CollectMysteryCrateMsg message)
        {
            // This is cleared when the request is prepared, not when the reply arrives, so the
            // data is gone even if the claim fails.
            GameStates.Menu.ArenaLoadingState.LastMultiplayerData = null;
            request.SetEventAttribute("LadderId", message.LadderId);
        }

        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessengerHub.Publish(new CollectMysteryCrateMsg.Failure(this));
        }

        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            // Each GetInt or GetBoolean result is a nullable unwrapped with .Value. The reply must
            // therefore contain all three keys, or this throws before any account change is made.
            int ladderProgress =                    response.ScriptData.GetInt("LadderProgress").Value;
            int ladderPlace =                       response.ScriptData.GetInt("LadderPlace").Value;
            bool mysteryCrateAvailable =            response.ScriptData.GetBoolean("MysteryCrateAvailable").Value;

            RewardData rewardData =                 JsonUtils.ToObject<RewardData>(response.ScriptData.GetObject("Reward").JSON);

            SetLadderProgress(ladderProgress);
            SetLadderPlace(ladderPlace);
            SetCrateStatus(mysteryCrateAvailable);

            // Currency is added, not replaced. For example, a soft balance of 500 plus a reward of
            // 120 soft gives 620, and hard currency follows the same rule.
            AddCurrency(rewardData.Currency);
			UserAccount.AddPowerups(rewardData.PUps);
            MessengerHub.Publish(new CollectMysteryCrateMsg.Success(this, rewardData));
        }

        /// <summary>
        /// Adds to Experience only and leaves Level and the claim flag as they are.
        /// </summary>
        void AddXP(int xp)
        {
            UserAccount.ExperienceData.Experience += xp;
        }

        void AddCurrency(Currency currency)
        {
            // Adds each part separately. Each part of the reward currency must be set, since both
            // are read.
            UserAccount.Currency.SoftCurrency =     UserAccount.Currency.SoftCurrency + currency.SoftCurrency;
            UserAccount.Currency.HardCurrency =     UserAccount.Currency.HardCurrency + currency.HardCurrency;
        }

        void AddMaterials(Dictionary<string, MaterialData> materials)
        {
            UserAccount.AddMaterials(materials);
        }

        /// <summary>
        /// Replaces the ticket info object as a whole.
        /// </summary>
        void SetTicketStatus(MultiplayerTicketInfo ticketInfo)
        {
            UserAccount.MultiplayerTickets = ticketInfo;
        }

        void SetLadderProgress(int ladderProgress)
        {
            UserAccount.SetCurrentLadderProgress(ladderProgress);
        }

        void SetLadderPlace(int ladderPlace)
        {
            UserAccount.SetCurrentLadderPlace(ladderPlace);
        }

        void SetCrateStatus(bool mysteryCrateAvailable)
        {
            // The method name is used here exactly as UserAccount declares it.
            UserAccount.SetCurrentLadderMysterCrateAbailability(mysteryCrateAvailable);
        }

        public new static void _ForceAoT()
        {
            CommandDispatcher obj = null;
            obj.RegisterCommand<CollectMysteryCrateMsg>();

            CommandFactory factObj = null;
            factObj.Create<CollectMysteryCrateMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<CollectMysteryCrateMsg>();
        }
    }
}
