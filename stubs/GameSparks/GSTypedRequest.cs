// Stand-in for the GameSparks server and SDK (GameSparks.Core): the base of the typed requests. Send hands the
// request to the stand-in server (GameSparks.StandIn.Server), which answers a network round trip later from its data files.
using System;
using GameSparks.Api.Responses;
using GameSparks.StandIn;

namespace GameSparks.Core
{
	public abstract class GSTypedRequest<TRequest, TResponse>
		where TRequest : GSTypedRequest<TRequest, TResponse>
		where TResponse : GSTypedResponse
	{
		protected readonly GSRequestData request = new GSRequestData();
		readonly Func<GSData, TResponse> makeResponse;

		protected GSTypedRequest(Func<GSData, TResponse> makeResponse)
		{
			this.makeResponse = makeResponse;
			request.AddString("@class", "." + GetType().Name);
		}

		protected TRequest Set(string name, object value)
		{
			request.AddObject(name, value);
			return (TRequest)this;
		}

		public TRequest SetDurable(bool durable) { return (TRequest)this; }

		/// <summary>Sends the request; the callback gets the response, with or without errors.</summary>
		public void Send(Action<TResponse> callback) { Send(callback, callback); }

		public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback)
		{
			Server.Send(request, data =>
			{
				TResponse response = makeResponse(data);
				if (response.HasErrors)
				{
					if (errorCallback != null) errorCallback(response);
					return;
				}
				if (response is AuthenticationResponse) GS.Authenticated = true;
				if (successCallback != null) successCallback(response);
			});
		}
	}
}
