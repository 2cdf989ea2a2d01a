/*
 * Wraps Json.NET with one shared settings object, so all serialization here preserves object
 * references, tolerates reference loops, writes enums as camel-case strings and records type names
 * where the runtime type differs from the declared one. A private contract resolver makes field
 * selection follow Unity's rules. Clone is a JSON round trip through these same methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Raltebex.Serialization
{
	public class JsonUtils
	{
		private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityJsonContractResolver(),
			PreserveReferencesHandling = PreserveReferencesHandling.All,
				//Handle references to objects elsewhere, otherwise they're serialized twice and deserialize as two instances
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
				//Don't throw exception on self referential objects, just skip serializing "loop" back references
			ObjectCreationHandling = ObjectCreationHandling.Auto,
			Converters =
							{
								new StringEnumConverter {CamelCaseText = true}
							},
				//Use enum strings instead of value
			TypeNameHandling = TypeNameHandling.Auto,
		};

		// Serializes/Deserializes with the serializer settings defined above, references respected.
		public static string SerializeObject(object obj, Formatting jsonFormatting = Formatting.None)
		{
			return JsonConvert.SerializeObject(obj, jsonFormatting, Settings);
		}

		public static object DeserializeObject(string json, Type type)
		{
			return JsonConvert.DeserializeObject(json, type, Settings);
		}

		public static void PopulateObject(string json, object obj)
		{
			JsonConvert.PopulateObject(json, obj, Settings);
		}

		public static object Clone(object obj)
		{
			// obj must be non-null, because obj.GetType() picks the type of the copy.
			return DeserializeObject(SerializeObject(obj), obj.GetType());
		}

		private class UnityJsonContractResolver : DefaultContractResolver
		{
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				// Only fields are considered: public ones or those marked SerializeField, skipping
				// any marked JsonIgnore. Properties are never serialized.
				var list = type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
					.Where(x => x.GetCustomAttributes(typeof(JsonIgnoreAttribute), true).Length == 0)
					.Where(x => x.GetCustomAttributes(typeof(SerializeField), true).Length != 0 || x.IsPublic)
					.Select(f => CreateProperty(f, memberSerialization))
					.ToList();

				foreach (var property in list)
				{
					if (typeof(IList).IsAssignableFrom(property.PropertyType))
					{
						// Replace makes deserialization build a new list instead of appending to
						// one the constructor already filled.
						property.ObjectCreationHandling = ObjectCreationHandling.Replace;
					}

					// Forcing both flags lets private SerializeField fields be read and written.
					property.Writable = true;
					property.Readable = true;
				}
				return list;
			}

			public override JsonContract ResolveContract(Type type)
			{
				var contract = base.ResolveContract(type);

				if(typeof(ScriptableObject).IsAssignableFrom(type))
				{
					// ScriptableObject types are created through CreateInstance rather than a
					// constructor, so their contracts get this creator.
					contract.DefaultCreator = () => ScriptableObject.CreateInstance(type);
				}

				return contract;
			}
		}
	}
}
