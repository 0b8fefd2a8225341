// Stands in for Unity's JsonUtility (UnityEngine), through Newtonsoft.Json: fields only, public or
// [SerializeField], [NonSerialized] left out; references to Unity objects are not written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var chain = new List<Type>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType) {
					chain.Insert(0, t);
				}
				return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !IsUnityObject(f.FieldType))
					.Cast<MemberInfo>().ToList();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = true;
				p.Writable = true;
				return p;
			}

			private static bool IsUnityObject(Type t)
			{
				if (t.IsArray) {
					t = t.GetElementType();
				} else if (t.IsGenericType && typeof(IEnumerable).IsAssignableFrom(t)) {
					t = t.GetGenericArguments()[0];
				}
				return typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t);
			}
		}

		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		public static string ToJson(object obj, bool prettyPrint)
		{
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
		}

		public static T FromJson<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		// Writes the fields found in the json into an object that exists already.
		internal static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonConvert.PopulateObject(json, objectToOverwrite, settings);
		}
	}
}
