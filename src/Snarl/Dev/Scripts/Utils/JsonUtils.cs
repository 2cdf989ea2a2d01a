/*
 * Wraps Newtonsoft.Json with shared settings whose contract resolver also sees non-public members,
 * and exposes serialize, deserialize and populate helpers. RegisterForZenject ties a DiContainer
 * to a type marked with [JsonConverter(typeof(ZenjectCreationConverter<T>))], so deserializing
 * builds T through the container before filling its members. Create reads that static container,
 * so RegisterForZenject has to run for each such T before it is deserialized.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;
using UnityEngine;
using Zenject;

namespace Happy.Utils
{
	public static class JsonUtils
	{
		static JsonSerializerSettings SerializerSettings;

		static JsonUtils()
		{
			DefaultContractResolver contractResolver = new DefaultContractResolver();
			// Adding NonPublic makes private fields and properties candidates for serialization,
			// alongside the public ones.
			contractResolver.DefaultMembersSearchFlags |= BindingFlags.NonPublic;
			
			SerializerSettings = new JsonSerializerSettings
			{
				ContractResolver = contractResolver,
			};
		}

		public static string ToJson<T>(this T obj)
		{
			return JsonConvert.SerializeObject(obj, Formatting.Indented, SerializerSettings);
		}

		public static T ToObject<T>(this string json)
		{
			return JsonConvert.DeserializeObject<T>(json, SerializerSettings);
		}

		public static void PopulateObject(string json, object obj)
		{
			JsonConvert.PopulateObject(json, obj, SerializerSettings);
		}

		public static void RegisterForZenject<T>(DiContainer container)
		{
			CheckForConverterAttribute<T>();
			ZenjectCreationConverter<T>.Container = container;
		}

		private static void CheckForConverterAttribute<T>()
		{
			// Throws ArgumentException unless T carries a JsonConverterAttribute that names
			// exactly ZenjectCreationConverter<T>.
			var attribute = (JsonConverterAttribute)Attribute.GetCustomAttribute(typeof (T), typeof (JsonConverterAttribute));
			if (attribute == null) {
				throw new ArgumentException("Missing JsonConverterAttribute in class " + typeof (T).FullName);
			}
			if (attribute.ConverterType != typeof (ZenjectCreationConverter<T>)) {
				throw new ArgumentException("Wrong JsonConverter set for class " + typeof (T).FullName);
			}
		}
	}

	public class ZenjectCreationConverter<T> : Newtonsoft.Json.Converters.CustomCreationConverter<T>
	{
		/// <summary>
		/// Static per closed generic type, so each T keeps its own container.
		/// </summary>
		public static DiContainer Container;

		public override T Create(Type objectType)
		{
			return Container.Instantiate<T>();
		}
	}
}
