/*
 * Sends the ActivateSponsor event with the car id, the sponsor id and the session id. On success
 * it stores the car returned by the server in the account's owned cars, triggers the account's
 * change message and publishes success. On an error it publishes a failure and ends the session
 * when the locaId is "SESSION EXPIRED".
 */
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using UnityEngine;
using Happy.Messages;

namespace Crashers
{
    public class ActivateSponsorCommand : GameSparksEventCommand<ActivateSponsorMsg>
    {
        private const string LOG_TAG = "ActivateSponsorCommand";
        private const string EVENT_CODE = "ActivateSponsor";


        private IHappyMessengerHub MessageHub;
        private UserAccount UserAccount;


        public ActivateSponsorCommand(IHappyMessengerHub messageHub, UserAccount userAccount) 
            : base(LOG_TAG, EVENT_CODE)
        {
            MessageHub = messageHub;
            UserAccount = userAccount;
        }


        protected override void PrepareRequest(LogEventRequest request, ActivateSponsorMsg message)
        {
            request.SetEventAttribute("CarId", message.CarConfig.CarId);
            request.SetEventAttribute("SponsorId", message.Sponsor.Id);
            request.SetEventAttribute("SessionId", UserAccount.SessionId);
        }


        protected override void HandleErrorResponse(LogEventResponse response)
        {
            MessageHub.Publish(new ActivateSponsorMsg.Failure(this));

            if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }


        protected override void HandleSuccessResponse(LogEventResponse response)
        {
            CarConfigValues car = GetCarFromResponse(response);

            // The indexer sets the entry for the car id, replacing the stored car with the
            // server's version, or adding it when absent.
            UserAccount.OwnedCars[car.CarId] = car;
            UserAccount.TriggerChangeMessage();

            MessageHub.Publish(new ActivateSponsorMsg.Success(this));
        }

        /// <summary>
        /// Reads the "Car" object from ScriptData and deserializes its JSON.
        /// </summary>
        CarConfigValues GetCarFromResponse(LogEventResponse response)
        {
            string json = response.ScriptData.GetObject("Car").JSON;
            return Happy.Utils.JsonUtils.ToObject<CarConfigValues>(json);
        } 

        public static void _ForceAoT()
        {
            CommandDispatcher o = null;
            o.RegisterCommand<ActivateSponsorMsg>();

            CommandFactory cf = null;
            cf.Create<ActivateSponsorMsg>();
        }


        /// <summary>
        /// Registers ActivateSponsorMsg with the given dispatcher.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<ActivateSponsorMsg>();
        }
    }
}
