// Replacement of the Brimeto Connect client SDK: the Connect service is a folder on this machine, named by the client configuration's ServiceURI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimeto.Connect.Client
{
    /// <summary>
    /// The service's REST interface over http on this machine, for the requests the program sends itself: attributes of projects and
    /// todos, and the project record. It is served from the service folder: a project's attributes are kept in its attributes.json,
    /// their values in attributevalues.json. One listener serves a service folder at an address, for the whole process.
    /// </summary>
    internal sealed class ServiceListener
    {
        private static readonly Dictionary<string, Uri> Addresses = new Dictionary<string, Uri>();
        private readonly HttpListener listener = new HttpListener();
        private readonly RemoteFolder folder;
        private readonly Uri address;

        private ServiceListener(RemoteFolder folder, Uri address)
        {
            this.folder = folder;
            this.address = address;
            listener.Prefixes.Add(address.ToString());
            listener.Start();
            Task.Run(Listen);
        }

        /// <summary>
        /// Serves the service folder at a region's http address, or, for a region that names none, at a free port of this machine.
        /// </summary>
        /// <returns>The address the region's requests go to.</returns>
        public static Uri Serve(RemoteFolder folder, Uri regionAddress)
        {
            var http = regionAddress != null && regionAddress.Scheme == Uri.UriSchemeHttp;
            var key = folder.Root + "|" + (http ? regionAddress.ToString() : string.Empty);
            lock (Addresses)
            {
                if (!Addresses.TryGetValue(key, out var address))
                {
                    address = http ? regionAddress : new Uri($"http://localhost:{FreePort()}/");
                    new ServiceListener(folder, address);
                    Addresses[key] = address;
                }
                return address;
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync().ConfigureAwait(false);
                int status;
                object answer;
                try
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        body = reader.ReadToEnd();
                    }
                    var authorization = context.Request.Headers["Authorization"];
                    (status, answer) = authorization == null || !authorization.StartsWith("Bearer ") || authorization.Length == "Bearer ".Length
                        ? (401, "The request carries no credentials.")
                        : Answer(context.Request.HttpMethod, context.Request.Url, body);
                }
                catch (Exception exception)
                {
                    (status, answer) = (exception is JsonException ? 400 : 500, exception.Message);
                }

                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int, object) Answer(string method, Uri url, string body)
        {
            var path = url.AbsolutePath.Substring(address.AbsolutePath.Length).Trim('/').Split('/');
            var query = url.Query.TrimStart('?').Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : null);
            switch (path.Length == 1 ? path[0] : path.Length == 2 ? path[0] + "/" : path[0] + "/" + path[2])
            {
                case "attributes" when method == "POST":
                    var request = JObject.Parse(body);
                    return CreateAttribute((string)request["projectId"], (string)request["name"], (string)request["objectType"], (string)request["dataType"]);
                case "attributes" when method == "GET" && query.ContainsKey("projectId") && query.ContainsKey("objectType"):
                    return Project(query["projectId"]) == null
                        ? (404, "No such project.")
                        : (200, Attributes(query["projectId"]).Where(a => (string)a["ObjectType"] == query["objectType"]).ToList());
                case "projects/" when method == "GET":
                    var project = Project(path[1]);
                    return project == null ? (404, "No such project.") : (200, project);
                case "projects/attributes" when path.Length == 4:
                case "todos/attributes" when path.Length == 4:
                    var projectIdentifier = path[0] == "projects" ? path[1] : ProjectOfAttribute(path[3]);
                    return method == "PATCH"
                        ? AttributeValue(projectIdentifier, path[3], path[1], (string)JObject.Parse(body)["value"], true)
                        : method == "GET" ? AttributeValue(projectIdentifier, path[3], path[1], null, false) : (405, "Not allowed.");
                default:
                    return (404, $"The service has no {method} {url.AbsolutePath}.");
            }
        }

        private (int, object) CreateAttribute(string projectIdentifier, string name, string objectType, string dataType)
        {
            if (Project(projectIdentifier) == null)
            {
                return (404, "No such project.");
            }

            return folder.Update<List<JObject>, (int, object)>(RemoteFolder.ProjectPath(projectIdentifier, "attributes.json"), attributes =>
            {
                if (attributes.Any(a => (string)a["Name"] == name && (string)a["ObjectType"] == objectType))
                {
                    return (409, $"The project has an attribute {name} already.");
                }

                var now = DateTime.UtcNow;
                var attribute = new JObject(new JProperty("Id", RemoteFolder.NewIdentifier()), new JProperty("Name", name), new JProperty("ObjectType", objectType),
                    new JProperty("ProjectId", projectIdentifier), new JProperty("DataType", dataType), new JProperty("CreatedOn", now), new JProperty("ModifiedOn", now));
                attributes.Add(attribute);
                return (201, attribute);
            });
        }

        /// <summary>
        /// Reads or sets the value of an attribute for a project or todo; the answer is the attribute with the value.
        /// </summary>
        private (int, object) AttributeValue(string projectIdentifier, string attributeIdentifier, string objectIdentifier, string value, bool set)
        {
            var attribute = projectIdentifier == null || Project(projectIdentifier) == null
                ? null
                : Attributes(projectIdentifier).FirstOrDefault(a => (string)a["Id"] == attributeIdentifier);
            if (attribute == null)
            {
                return (404, "No such attribute.");
            }

            var answer = folder.Update<List<JObject>, JObject>(RemoteFolder.ProjectPath(projectIdentifier, "attributevalues.json"), values =>
            {
                var stored = values.FirstOrDefault(v => (string)v["AttributeId"] == attributeIdentifier && (string)v["ObjectId"] == objectIdentifier);
                if (set)
                {
                    if (stored == null)
                    {
                        values.Add(stored = new JObject(new JProperty("AttributeId", attributeIdentifier), new JProperty("ObjectId", objectIdentifier)));
                    }
                    stored["Value"] = value;
                    stored["ModifiedOn"] = DateTime.UtcNow;
                }

                var withValue = (JObject)attribute.DeepClone();
                withValue["ObjectId"] = objectIdentifier;
                withValue["Value"] = stored?["Value"];
                withValue["ModifiedOn"] = stored?["ModifiedOn"] ?? attribute["ModifiedOn"];
                return withValue;
            });
            return (200, answer);
        }

        private JObject Project(string projectIdentifier)
        {
            var project = projectIdentifier == null ? null : folder.Read<JObject>(RemoteFolder.ProjectPath(projectIdentifier, "project.json"));
            return project == null || (bool?)project["IsDeleted"] == true ? null : project;
        }

        private List<JObject> Attributes(string projectIdentifier)
        {
            return folder.Read<List<JObject>>(RemoteFolder.ProjectPath(projectIdentifier, "attributes.json")) ?? new List<JObject>();
        }

        private string ProjectOfAttribute(string attributeIdentifier)
        {
            var projects = Path.Combine(folder.Root, "projects");
            return !Directory.Exists(projects)
                ? null
                : Directory.GetDirectories(projects).Select(Path.GetFileName).FirstOrDefault(p => Attributes(p).Any(a => (string)a["Id"] == attributeIdentifier));
        }
    }
}
