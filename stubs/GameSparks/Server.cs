// Stand-in for the GameSparks server and SDK: the server's side, in process. Not part of the SDK (namespace
// GameSparks.StandIn). It keeps the requests sent and answers each one on a later frame, after the network's round trip
// (Latency, simulated time; GameSparksUnity.Update), from a
// JSON data file: GameSparks/Events/<eventKey>.json for a LogEventRequest, GameSparks/Requests/<RequestType>.json for
// the others (beside the program, copied from stubs/GameSparks/). A file holds the response: its "scriptData" and
// fields, or an "error". A string value "$Name" repeats the request's attribute Name; an object {"$Name": {value: answer}}
// answers by the attribute's value (e.g. PersistentUnlock's Type; "*": any other value); "$Event.Name" is the attribute of
// the last request of that name (e.g. a crash answered by the race SelectRace chose). No game rule is computed here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.StandIn
{
	public static class Server
	{
		class Pending
		{
			public GSRequestData Request;
			public string Name;
			public int Frame;
			public float SentAt;
			public Action<GSData> Answer;
		}

		/// <summary>The network's round trip: an answer arrives this long (unscaled simulated time) after its request.</summary>
		public const float Latency = 0.2f;

		static readonly List<Pending> pending = new List<Pending>();
		static readonly Dictionary<string, string> answers = new Dictionary<string, string>();

		/// <summary>Test hook: the requests sent, oldest first ("@class", "eventKey" and the attributes or fields).</summary>
		public static readonly List<GSRequestData> Requests = new List<GSRequestData>();

		/// <summary>Test hook: the requests sent with this event key (or of this request type, e.g. "AccountDetailsRequest").</summary>
		public static List<GSRequestData> Sent(string name) { return Requests.FindAll(request => NameOf(request) == name); }

		/// <summary>Test hook: answers the event key (or request type) with this response JSON instead of its file, until Reset.</summary>
		public static void SetAnswer(string name, string json) { answers[name] = json; }

		/// <summary>Test hook: forgets the requests, the pending answers and the answers set; GS is unavailable and not authenticated.</summary>
		public static void Reset()
		{
			pending.Clear();
			answers.Clear();
			Requests.Clear();
			GameSparksUnity.Instance = null;
			GS.ResetStandIn();
		}

		internal static void Send(GSRequestData request, Action<GSData> answer)
		{
			GSRequestData sent = new GSRequestData(GSJson.Parse(request.JSON) as IDictionary<string, object>);
			Requests.Add(sent);
			pending.Add(new Pending { Request = sent, Name = NameOf(sent), Frame = Time.frameCount, SentAt = Time.unscaledTime, Answer = answer });
		}

		/// <summary>Answers the requests sent before this frame and at least Latency ago (called by GameSparksUnity.Update).</summary>
		internal static void Deliver()
		{
			int frame = Time.frameCount;
			float now = Time.unscaledTime;
			Pending next;
			while ((next = pending.Find(item => item.Frame < frame && now - item.SentAt >= Latency - 1e-4f)) != null)
			{
				pending.Remove(next);
				next.Answer(Answer(next.Name, next.Request));
			}
		}

		/// <summary>Test hook: the name a request is answered and found by (its event key, or its request type).</summary>
		public static string NameOf(GSData request)
		{
			string type = request.GetString("@class").TrimStart('.');
			return type == "LogEventRequest" ? request.GetString("eventKey") : type;
		}

		static GSData Answer(string name, GSData request)
		{
			string json;
			if (!answers.TryGetValue(name, out json))
			{
				string folder = request.GetString("@class") == ".LogEventRequest" ? "Events" : "Requests";
				string path = Path.Combine(AppContext.BaseDirectory, "GameSparks", folder, name + ".json");
				json = File.Exists(path) ? File.ReadAllText(path) : "{\"error\": {\"eventKey\": \"INVALID\", \"locaId\": \"SERVER_ERROR_MESSAGE\"}}";
			}
			return new GSData((IDictionary<string, object>)Repeat(GSJson.Parse(json), request));
		}

		/// <summary>Replaces each string "$Name" by the request's attribute Name, each {"$Name": {value: answer}} by the answer for its value.</summary>
		static object Repeat(object value, GSData request)
		{
			string text = value as string;
			if (text != null && text.StartsWith("$")) return Attribute(request, text);
			IDictionary<string, object> dictionary = value as IDictionary<string, object>;
			if (dictionary != null && dictionary.Count == 1)
				foreach (KeyValuePair<string, object> pair in dictionary)
				{
					IDictionary<string, object> table = pair.Value as IDictionary<string, object>;
					object answer;
					if (pair.Key.StartsWith("$") && table != null)
						return table.TryGetValue(Convert.ToString(Attribute(request, pair.Key), CultureInfo.InvariantCulture) ?? "", out answer)
							|| table.TryGetValue("*", out answer) ? Repeat(answer, request) : null;
				}
			if (dictionary != null) foreach (string key in new List<string>(dictionary.Keys)) dictionary[key] = Repeat(dictionary[key], request);
			List<object> list = value as List<object>;
			if (list != null) for (int i = 0; i < list.Count; i++) list[i] = Repeat(list[i], request);
			return value;
		}

		static object Attribute(GSData request, string reference)
		{
			object value;
			int dot = reference.IndexOf('.');
			if (dot > 0)
			{
				List<GSRequestData> sent = Sent(reference.Substring(1, dot - 1));
				request = sent.Count > 0 ? sent[sent.Count - 1] : null;
			}
			return request != null && request.BaseData.TryGetValue(reference.Substring(dot > 0 ? dot + 1 : 1), out value) ? value : null;
		}
	}
}
