/*
 * Keeps one value of type T per current user as a JSON string property on the project record of
 * the storage at a given path. Saving and reading both build the key from the prefix and the
 * current user's unique id, with no subkey, so a value is read back only under the key of the user
 * who saved it. Each call opens and then disposes its own Storage.
 */
using Seltevel.Common;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ProjectsFeature
{
	public class ProjectProperty<T>
	{
		private readonly string keyPrefix;
		private readonly IApplicationState applicationState;


		public ProjectProperty(IApplicationState applicationState, string keyPrefix)
		{
			this.keyPrefix = keyPrefix;
			this.applicationState = applicationState;
		}

		public void SaveToPath(T propertyValue, string storagePath)
		{
			Save(propertyValue, null, storagePath);
		}

		public T GetFromPath(string storagePath)
		{
			var propertyKey = GetFullPropertyKey();
			return Get(propertyKey, storagePath);
		}


		private string GetFullPropertyKey(string subkey = null)
		{
			// Example: prefix "Layout" and user id "u1" give "Layout.u1". With no current user the
			// id part is null and concatenates as empty, giving "Layout.".
			var propertyKey = keyPrefix + "." + applicationState.CurrentTIDUser?.UniqueId;

			if (subkey != null)
			{
				propertyKey += "." + subkey;
			}

			return propertyKey;
		}

		private T Get(string propertyKey, string storagePath)
		{
			using (var storage = new Storage(storagePath))
			{
				if (storage.TryGetProperty(storage.Project.Get(), propertyKey, out var value))
				{
					return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value);
				}

				// A missing property yields default(T), for example null for a reference type.
				return default(T);
			}
		}

		private void Save(T propertyValue, string subkey, string storagePath)
		{
			using (var storage = new Storage(storagePath))
			{
				storage.SetProperty(storage.Project.Get(), GetFullPropertyKey(subkey),
					Newtonsoft.Json.JsonConvert.SerializeObject(propertyValue));
			}
		}
	}
}
