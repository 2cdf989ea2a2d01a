/*
 * Fetches leaderboard rows, either a window around the current player or a page starting at an
 * offset, and publishes them as a list of Entry values. Execute stores the message in a field
 * because both response handlers read DataName from it later. The HandleResponse overload that
 * matches the request type is the one passed as the Send callback. A missing rank or score in a
 * row becomes 0.
 */
namespace Crashers
{
	using System;
	using System.Collections.Generic;

	using Zenject;
	using Happy.Messages;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using GameSparks.Core;

	public class LeaderboardRequestCommand : ICommandFinder, ICommand<LeaderboardRequestMsg>
	{
		LeaderboardRequestMsg Msg;

		[Inject] IHappyMessengerHub MessengerHub;

		public LeaderboardRequestCommand()
		{
		}

		public void Execute(LeaderboardRequestMsg message)
		{
			// This must be set before sending, since the callbacks read Msg.DataName when the
			// reply arrives.
			Msg = message;

			// Request own Leaderboard data
			if(Msg.AroundMe)
			{
				// The around-me request uses only Name and Count; Offset is not sent.
				AroundMeLeaderboardRequest playerAroundMeLeaderboardRequest = new AroundMeLeaderboardRequest();
				playerAroundMeLeaderboardRequest.SetLeaderboardShortCode(message.Name).SetEntryCount(Msg.Count);

				playerAroundMeLeaderboardRequest.Send(HandleResponse);
			} else
			{
				LeaderboardDataRequest leaderboardDataRequest = new LeaderboardDataRequest();
				leaderboardDataRequest.SetLeaderboardShortCode(message.Name).SetEntryCount(Msg.Count).SetOffset(Msg.Offset);

				leaderboardDataRequest.Send(HandleResponse);
			}
		}

		void HandleResponse(AroundMeLeaderboardResponse response)
		{
			if (response.HasErrors)
			{
				MessengerHub.Publish(new LeaderboardRequestMsg.Failure(this));
			} else
			{
				List<LeaderboardRequestMsg.Entry> leaderboardEntries = new List<LeaderboardRequestMsg.Entry>();
				LeaderboardRequestMsg.Entry entry = new LeaderboardRequestMsg.Entry();

				foreach (AroundMeLeaderboardResponse._LeaderboardData data in response.Data)
				{
					// A null rank becomes 0.
					entry.Rank = data.Rank.GetValueOrDefault();
					entry.Name = data.UserName;
					// The score is the numeric field named by Msg.DataName in each row; if a row
					// lacks that field, the score is 0.
					entry.Score = data.GetNumberValue(Msg.DataName).GetValueOrDefault();
					// Only the around-me path fills Player; the paged path never sets it.
					entry.Player = data.UserId;

					leaderboardEntries.Add(entry);
				}

				MessengerHub.Publish(new LeaderboardRequestMsg.Success(this, leaderboardEntries));
			}
			
		}

		void HandleResponse(LeaderboardDataResponse response)
		{
			if (response.HasErrors)
			{
				MessengerHub.Publish(new LeaderboardRequestMsg.Failure(this));
			} else
			{
				List<LeaderboardRequestMsg.Entry> leaderboardEntries = new List<LeaderboardRequestMsg.Entry>();
				LeaderboardRequestMsg.Entry entry = new LeaderboardRequestMsg.Entry();

				foreach (LeaderboardDataResponse._LeaderboardData data in response.Data)
				{
					entry.Rank = data.Rank.GetValueOrDefault();
					entry.Name = data.UserName;
					// Same score lookup as the around-me handler, keyed by Msg.DataName and
					// defaulting to 0.
					entry.Score = data.GetNumberValue(Msg.DataName).GetValueOrDefault();

					leaderboardEntries.Add(entry);
				}

				MessengerHub.Publish(new LeaderboardRequestMsg.Success(this, leaderboardEntries));
			}

			
		}

		public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
			dispatcher.RegisterCommand<LeaderboardRequestMsg>();
		}
	}
}
