/*
 * Builds a list of eight models (three base, two subclass, then three base), round-trips it
 * through Json.NET with type names embedded, and logs one string from each restored item.
 * Embedding type names is what lets the subclass items come back as JNSubClassModel rather than as
 * the declared element type.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace RenleRa.Json.Examples
{
	public class JNPolymorphismSample
	{
		private System.Random random = new System.Random();

		public JNPolymorphismSample() { }

		public void Sample()
		{
			List<JNSimpleObjectModel> collection = new List<JNSimpleObjectModel>();
			for (int i = 0; i < 3; i++)
			{
				collection.Add(BuildParentModel());
			}
			for (int i = 0; i < 2; i++)
			{
				collection.Add(BuildSubModel());
			}
			for (int i = 0; i < 3; i++)
			{
				collection.Add(BuildParentModel());
			}

			// Without TypeNameHandling, deserializing into List<JNSimpleObjectModel> would create
			// only base instances, so the as-cast below would yield null and the log would throw.
			var sttings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
			var serialized = JsonConvert.SerializeObject(collection, Formatting.None, sttings);
			var deserialized = JsonConvert.DeserializeObject<List<JNSimpleObjectModel>>(serialized, sttings);
			for (int i = 0; i < deserialized.Count; i++)
			{
				var item = deserialized[i];
				// Branches on the stored ObjectType field, not the runtime type; the cast relies
				// on the two agreeing, which both builders ensure.
				if (item.ObjectType == JNObjectType.SubClass)
				{
					Debug.Log((item as JNSubClassModel).SubClassStringValue);
				}
				else
				{
					Debug.Log(item.StringValue);
				}
			}
		}

		private JNSimpleObjectModel BuildParentModel()
		{
			return new JNSimpleObjectModel()
			{
				IntValue = random.Next(),
				FloatValue = (float)random.NextDouble(),
				StringValue = Guid.NewGuid().ToString(),
				IntList = new List<int>() { random.Next(), random.Next(), random.Next() },
				ObjectType = JNObjectType.BaseClass
			};
		}

		private JNSubClassModel BuildSubModel()
		{
			return new JNSubClassModel()
			{
				IntValue = random.Next(),
				FloatValue = (float)random.NextDouble(),
				StringValue = Guid.NewGuid().ToString(),
				IntList = new List<int>() { random.Next(), random.Next(), random.Next() },
				ObjectType = JNObjectType.SubClass,
				SubClassStringValue = "This is the subclass value."
			};
		}
	}
}
