/*
 * Base class for commands that send one GameSparks log-event request per executed message and hand
 * the reply to subclass hooks. Execute drops the message once the session has ended. If GameSparks
 * is unavailable, it shows a connection error (unless skipped) and retries through a coroutine
 * after GameSparks is ready. Otherwise it counts the command, stores the message, builds the
 * request with the event key, lets PrepareRequest add attributes, times the round trip and sends.
 * HandleResponse stores the reply and turns a front-end version error into a version-changed popup
 * with a maintenance retry. Any other reply goes to HandleErrorResponse or HandleSuccessResponse,
 * and a throw from the success hook is logged and redirected to the error hook.
 */
#region

using System;
using System.Collections;
using System.Diagnostics;
using GameSparks.Api.Responses;
using GameSparks.Includes;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;
using Zenject;
using Happy.Feedback_;
using Foundation;
using Happy.Messages;

#endregion

namespace Crashers
{
    public abstract class GameSparksEventCommand<TMsg> : ICommandFinder,
		ICommand<TMsg>
    {
		private string LOG_TAG;
    	private string EventCode;

        //GameSparks response object (set by HandleResponse method below).
        public LogEventResponse Response { get; private set; }
        
        //Message that was passed in when this command is executed (set by Execute method below)
        protected TMsg Message;
        
        [Inject]
        private PopupSystemUtils PopupUtils;
        
        [Inject]
        private GameSparksUtil GSUtils;

		/// <summary>
		/// A static field in a generic class is separate for each closed type, so this counts
		/// executions per message type TMsg; it is incremented together with GSUtils.CommandCount.
		/// </summary>
		public static int CommandCount = 0;
    	
		/// <summary>
		/// Started in Execute and stopped in HandleResponse, so the logged time spans from send to
		/// reply.
		/// </summary>
		private Stopwatch Stopwatch = new Stopwatch();
		
    	/// <summary>
    	/// Constructor
    	/// </summary>
        public GameSparksEventCommand(string logTag, string eventCode)
        {
			LOG_TAG = logTag;
			EventCode = eventCode;
			
			Response = null;
		}
		
		public void Execute(TMsg message)
		{
			if (SessionEnder.SessionEnded)
			{
				return;
			}
			else if (!GS.Available)
			{
				// This returns before counting or storing the message; Co_RetryExecute calls
				// Execute again later, which checks the session and availability again.
				TaskManager.StartRoutine(Co_RetryExecute(message));	
				return;
			}

			GSUtils.CommandCount++;
            CommandCount++;
			Message = message;
			
			LogEventRequest request = new LogEventRequest();
			request.SetEventKey(EventCode);
			// The event key is already set here, so subclasses only add their own attributes.
			PrepareRequest(request, message);
			
			Stopwatch.Start();
			request.Send(HandleResponse);
		}

        private IEnumerator Co_RetryExecute(TMsg message)
        {
            if(!SystemLoader.SkipConnectionError)
            {
                PopupUtils.ShowGSConnectionError("In");
            }
            
            yield return TaskManager.StartRoutine(GSUtils.Co_WaitForGameSparks());
            Execute(message);
        }

        /// <summary>
        /// Keeps repeated retry taps from starting more than one maintenance query at a time;
        /// either reply clears it.
        /// </summary>
        private bool gettingMaintenance;
		private void MaintenanceTryAgain()
        {
            if(!gettingMaintenance)
            {
                gettingMaintenance = true;
                TaskManager.StartRoutine(Co_GetMantenanceMode());
            }
        }  
				
        public IEnumerator Co_GetMantenanceMode()
        {
            return GSUtils.Co_PublishMessageAndAwaitResponse<GetMaintenanceModeMsg, GetMaintenanceModeMsg.Success, GetMaintenanceModeMsg.Failure>(new GetMaintenanceModeMsg(this),
                (GetMaintenanceModeMsg.Success msg) =>
                {
                    gettingMaintenance = false;
                    PopupUtils.ShowGSVersionChangedError(msg.Maintenance, MaintenanceTryAgain, msg.Message);
                },
                (GetMaintenanceModeMsg.Failure msg) =>
                {
                    gettingMaintenance = false;
                });
        }
		
		private void HandleResponse(LogEventResponse response)
		{
			Stopwatch.Stop();
			
			Feedback.Log("GameSparksPerformance", "{0} event request took {1} ms", EventCode, Stopwatch.ElapsedMilliseconds);
			Feedback.Log("GameSparks", "{0} event: {1}", EventCode, response.JSONString);
			
			Response = response;

			if (response.HasErrors)
			{
				Feedback.Warning(LOG_TAG, "GS reported error: " + response.Errors.JSON);
				
				// Both key casings are checked.
				if (response.Errors.GetString("EXCEPTION") == "FRONTENDVERSION_INVALID" ||
                    response.Errors.GetString("exception") == "FRONTENDVERSION_INVALID")
				{	
					GSData msg = response.ScriptData.GetGSData("MaintenanceMessage");
                    PopupUtils.ShowGSVersionChangedError(response.ScriptData.GetBoolean("Maintenance"), MaintenanceTryAgain, msg);
				}
				else
				{					
					// The subclass error hook runs for every error other than the version error.
					HandleErrorResponse(response);
    				}
			}
			else
			{
				try 
				{
                    // Removes the connection-error popup that Co_RetryExecute may have shown.
                    PopupUtils.HideGSConnectionError();
					HandleSuccessResponse(response);
				} 
				catch (Exception e) 
				{
					Feedback.Exception(LOG_TAG, e, "Success Response Handler Failed");
					// The error hook can therefore receive a response that has no errors.
					HandleErrorResponse(response);
    				}
			}
		}		
		
		protected abstract void PrepareRequest(LogEventRequest request, TMsg message);
		protected abstract void HandleErrorResponse(LogEventResponse response);
		protected abstract void HandleSuccessResponse(LogEventResponse response);
	}
}
