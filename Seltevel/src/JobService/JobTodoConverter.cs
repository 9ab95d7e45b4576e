/*
 * Converts between job-service data and Brimeto Connect to-do models. One method copies a job's
 * name, description, priority, status and type into a new to-do. Two methods map persons between
 * job-API and Connect forms, splitting or joining a full name. The last strips a fixed prefix from
 * a job id to get a to-do id.
 */
using Seltevel.Common;
using Seltevel.Common.JobService.Response;
using Seltevel.Jobs;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Brimeto.Connect.Client.Models;

namespace Seltevel.JobService
{
    public static class JobTodoConverter
    {
        public static Brimeto.Connect.Data.Models.Todo CloneJobToTodo(JobUIItem jobDetails)
        {
            return new Brimeto.Connect.Data.Models.Todo()
            {
                Title = jobDetails.Name,
                Label = jobDetails.Description,
                Priority = jobDetails.Priority,
                Status = jobDetails.Status,
                Type = jobDetails.Type
            };
        }

        /// <summary>
        /// Throws for a null input; otherwise only the first two space-separated parts of the name
        /// are used, so "Ana Lopez" gives "Ana" and "Lopez" while a single word leaves LastName
        /// empty.
        /// </summary>
        public static Brimeto.Connect.Data.Models.Person ConvertJobAPIPersonToTodoPerson(JobAPIPersonResponse apiPerson)
        {
            if (apiPerson == null)
                throw new ArgumentNullException("apiPerson", "API person cannot be null");

            var cp = new Brimeto.Connect.Data.Models.Person();
            cp.Identifier = apiPerson.ConnectUserId;
            cp.Email = apiPerson.Email;
            var nameParts = apiPerson.Name.Split(' ');
            cp.FirstName = nameParts[0];
            cp.LastName = nameParts.Length > 1 ? nameParts[1] : string.Empty;
            return cp;
        }

        /// <summary>
        /// Returns null for a null person. Title, first and last name are joined with single
        /// spaces, skipping empty parts, so a person with only "Ana" and "Lopez" becomes "Ana
        /// Lopez". TidUuid stays empty unless the "tiduuid" property exists.
        /// </summary>
        public static JobAPIPersonResponse ConvertTodoPersonToJobAPIPerson(Person cp)
        {
            if (cp == null)
                return null;

            List<string> firstNames = new List<string>();
            if(!string.IsNullOrEmpty(cp.Title))
                firstNames.Add(cp.Title);

            if (!string.IsNullOrEmpty(cp.FirstName))
                firstNames.Add(cp.FirstName);

            if (!string.IsNullOrEmpty(cp.LastName))
                firstNames.Add(cp.LastName);

            string name = string.Join(" ",  firstNames);

            string tidUuid = string.Empty;
            if (cp.Properties.TryGetValue("tiduuid", out JToken userIdProperty))
            {
                //user has a tiduuid associated
                tidUuid = userIdProperty.ToString();
            }

            var person = new JobAPIPersonResponse()
            {
                ConnectUserId = cp.Identifier,
                TidUuid = tidUuid,
                Name = name,
                Email = cp.Email,               
            };
            return person;
        }

        public static string GetTodoIdFromJobId(JobUIItem jobDetails)
        {
            return jobDetails.JobId.Replace("trn:jobs:connect-todo-survey-job:", "");
        }
    }
}
