/*
 * Stores project-level settings as named string properties on the storage's project record. State
 * and address are JSON-encoded; the thumbnail URL and customer reference are stored as raw
 * strings. Each getter returns a fallback when its property is absent: Uninitialized, an empty
 * string or null.
 */
using Newtonsoft.Json;
using System;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.ProjectsFeature
{
    public static class StorageExtensions
    {
        public static void SetProjectState(this IStorage storage, ProjectState state)
        {
            var project = storage.Project.Get();
            storage.SetProperty(project, "ProjectState", JsonConvert.SerializeObject(state));
        }

        public static ProjectState GetProjectState(this IStorage storage)
        {
            var project = storage.Project.Get();
            if (storage.TryGetProperty(project, "ProjectState", out var state))
            {
                return JsonConvert.DeserializeObject<ProjectState>(state);
            }

            // Uninitialized is also what ProjectsFeature_GetProjectState returns on failure, so a
            // state that was never stored and a failed pull look the same.
            return ProjectState.Uninitialized;
        }


        public static string GetCurrentThumbnailUrl(this IStorage storage)
        {
            var project = storage.Project.Get();
            if (storage.TryGetProperty(project, "CurrentProjectThumbnailUrl", out string currentUrl))
            {
                return currentUrl;
            }
            return String.Empty;
        }

        public static void SetCurrentThumbnailUrl(this IStorage storage, string currentUrl)
        {
            var project = storage.Project.Get();
            storage.SetProperty(project, "CurrentProjectThumbnailUrl", currentUrl);
        }


        public static void SetProjectAddress(this IStorage storage, ProjectAddress address)
        {
            var project = storage.Project.Get();
            // A null address is written as an empty string rather than as JSON, so clearing the
            // address still overwrites the property.
            storage.SetProperty(project, "ProjectAddress", address == null ? string.Empty : JsonConvert.SerializeObject(address));
        }

        public static ProjectAddress GetProjectAddress(this IStorage storage)
        {
            var project = storage.Project.Get();
            if (storage.TryGetProperty(project, "ProjectAddress", out var address))
            {
                // Whatever text is stored is passed straight to the JSON deserializer, including
                // the empty string written for a null address.
                return JsonConvert.DeserializeObject<ProjectAddress>(address);
            }
            return null;
        }


		public static void SetProjectCustomerReference(this IStorage storage, string customerReference)
		{
			var project = storage.Project.Get();
			// A null reference is stored as empty, which matches the getter's fallback, so a
			// cleared reference and an absent one read back the same.
			storage.SetProperty(project, "ProjectCustomerReference", customerReference == null? string.Empty: customerReference);
		}

		public static string GetProjectCustomerReference(this IStorage storage)
		{
			var project = storage.Project.Get();
			if (storage.TryGetProperty(project, "ProjectCustomerReference", out var customerReference))
			{
					return customerReference;
			}
			return String.Empty;
		}




	}
}
