using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using Android.App;
using GALVAZA.Mobile.Extensions;
using GALVAZA.Mobile.Models;

namespace GALVAZA.Mobile.DataAccess
{
	/// <summary>
	/// Loads the data bundled with the app into the repository.
	/// </summary>
	public static class GALVAZADataUpdate
	{
		public enum UpdateType
		{
			Asset
		}

		private const int Total = 7;

		/// <summary>
		/// Merges each record type of the bundled data asset, overwriting changed rows, and reports
		/// the progress of each type through Database.TriggerUpdate.
		/// </summary>
		public static void Update(Activity activity, UpdateType type)
		{
			JsonValue data;
			using (Stream asset = activity.Assets.Open("data.json"))
			{
				data = JsonValue.Load(asset);
			}

			Load<Port>(data, 1, activity);
			Load<Tariff>(data, 2, activity);
			Load<Term>(data, 3, activity);
			Load<Html>(data, 4, activity);
			Load<MenuItem>(data, 5, activity);
			Load<MenuAction>(data, 6, activity);
			Load<Banner>(data, 7, activity);
		}

		private static void Load<T>(JsonValue data, int number, Activity activity) where T : IModelGrouping, new()
		{
			Database repository = GALVAZAMobileApplication.App.GALVAZARepository;
			string name = typeof(T).Name;
			repository.TriggerUpdate(number, Total, name, activity);

			Type[] types = { typeof(T) };
			var properties = types.GetDynamicPropertyAccess()[typeof(T).ToString()];
			List<T> items = new List<T>();
			foreach (JsonObject record in data[name])
			{
				T item = new T();
				foreach (KeyValuePair<string, JsonValue> field in record)
				{
					properties[field.Key].SetValue(item, Convert.ChangeType((string)field.Value, properties[field.Key].PropertyType), null);
				}
				items.Add(item);
			}
			repository.AddGroupModels(items, true, new List<T>(), activity);
		}
	}
}
