/*
 * Calls a REST service for projects and their schedule files. JSON reads run GetJson then
 * GetAsync. JSON posts run PostJson or PostAsync with a dictionary, then JsonContent, then
 * PostAsync with content. File transfers reuse those same two senders but copy the body to disk or
 * send a multipart form. Both senders build the URL with GetApiUrl, attach the token with
 * AddAuthorization and pass the response through GetContent before any body is read. Authenticate
 * fills AuthToken, so calls made before it go out without credentials.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Linq;
using System.IO;
using ZalriTra.PregareClient.Responses;
using ZalriTra.Pregare.Models;
using System.Collections.Generic;
using ZalriTra.ClientCommon.Exceptions;

namespace ZalriTra.Pregare
{
    /// <summary>
    /// Thin wrapper over the service's v2 REST API; every call shares one static HttpClient, each
    /// request carries its own client's token, and non-success statuses surface as typed exceptions.
    /// </summary>
    public class PregareClient
    {
        public string ServiceUrl { get; }
        /// <summary>
        /// The setter is private, so only Authenticate changes it, and AddAuthorization reads it on
        /// every request.
        /// </summary>
        public string AuthToken { get; private set; } = string.Empty;

        public PregareClient(string serviceUrl)
        {
            // Every path starts with '/', so trimming keeps joined URLs to one slash: a base of
            // "host/api//" becomes "host/api". A null serviceUrl throws here.
            ServiceUrl = serviceUrl.TrimEnd('/');
        }

        public async Task Authenticate(string userName, string password)
        {
            var ps = new Dictionary<string, object>
            {
                {"username", userName},
                {"password", password}
            };

            // No token is sent yet because AuthToken is still empty, so AddAuthorization adds no
            // header.
            var jsonResult = await PostJson("/api/v2/authenticate", ps);
            var response = JsonSerializer.Deserialize<AuthenticateResponse>(jsonResult);

            // A JSON null reply yields null and keeps the old token; an object lacking token sets
            // AuthToken to null, which AddAuthorization treats like empty.
            if (response != null)
            {
                this.AuthToken = response.token;
            }
        }

        public async Task<IEnumerable<Displayset>> GetDisplaysets(string objectName)
        {
            var jsonResult = await GetJson("/api/v2/display-sets?objectName=" + objectName);
            // Default options match property names case-sensitively, so only JSON keys spelled
            // exactly like the lowercase model properties are filled.
            var result = JsonSerializer.Deserialize<Displayset[]>(jsonResult);
            return result.AsEnumerable();
        }

        public async Task<IEnumerable<ScheduleTemplate>> GetScheduleTemplates()
        {
            var jsonResult = await GetJson("/api/v2/schedule-templates");
            var result = JsonSerializer.Deserialize<ScheduleTemplate[]>(jsonResult);
            return result;
        }

        public async Task<IEnumerable<Project>> GetProjects(int conditionId)
        {
            var jsonResult = await GetJson($"/api/v2/projects?conditionId={conditionId}");
            var result = JsonSerializer.Deserialize<Project[]>(jsonResult);
            return result.AsEnumerable();
        }

        public async Task<Project> GetProject(int projectId)
        {
            var jsonResult = await GetJson($"/api/v2/projects/{projectId}");
            return JsonSerializer.Deserialize<Project>(jsonResult);
        }

        public async Task<List<Schedule>> GetSchedules(int projectId)
        {
            var jsonResult = await GetJson($"/api/v2/projects/{projectId}/schedules");
            var result = JsonSerializer.Deserialize<List<Schedule>>(jsonResult);
            return result;
        }
        public async Task<IEnumerable<MultiProject>> GetMultiProjects(int conditionId)
        {
            var jsonResult = await GetJson($"/api/v2/multi-projects?conditionId={conditionId}");
            var result = JsonSerializer.Deserialize<MultiProject[]>(jsonResult);
            return result.AsEnumerable();
        }

        public async Task<FileInfo> CheckOut(int projectId, FileInfo fileInfo)
        {
            // With no dictionary the body is an empty JSON object; the reply body is written to
            // fileInfo, and a 409 surfaces as ConflictException from GetContent.
            var content = await PostAsync($"/api/v2/projects/{projectId}/schedules/check-out");
            return await DownloadContent(content, fileInfo);
        }

        public async Task<FileInfo> CheckOut(int projectId, int templateId, FileInfo fileInfo)
        {
            var ps = new Dictionary<string, object>()
            {
                {"templateId", templateId}
            };
            // Same endpoint, but the body is {"templateId":n}, with n serialized as a JSON number.
            var content = await PostAsync($"/api/v2/projects/{projectId}/schedules/check-out", ps);
            return await DownloadContent(content, fileInfo);
        }

        public async Task<FileInfo> DownloadSchedule(int projectId, FileInfo fileInfo)
        {
            // GetAsync runs GetContent first, so a status error throws before any file is created
            // or truncated.
            var content = await GetAsync($"/api/v2/projects/{projectId}/schedules/latest");
            return await DownloadContent(content, fileInfo);
        }

        public async Task<FileInfo> DownloadMultiProjectSchedule(int multiProjectId, FileInfo fileInfo)
        {
            var content = await GetAsync($"/api/v2/multi-projects/{multiProjectId}/schedules/latest");
            return await DownloadContent(content, fileInfo);
        }

        private async Task<FileInfo> DownloadContent(HttpContent content, FileInfo fileInfo)
        {
            // FileMode.Create truncates an existing file or creates a new one; its directory must
            // already exist.
            var filePath = fileInfo.FullName;
            using (var fs = new FileStream(filePath, FileMode.Create))
            {
                await content.CopyToAsync(fs);
            }
            // The passed-in FileInfo is returned unrefreshed, so its cached Length or Exists may
            // predate the write.
            return fileInfo;
        }

        public async Task CancelCheckOut(int projectId)
        {
            // The reply body is discarded; success means only that GetContent did not throw.
            await PostAsync($"/api/v2/projects/{projectId}/schedules/cancel-check-out");
        }

        public async Task UploadSchedule(int projectId, FileInfo file, string version, string remarks, bool forceUpload = false)
        {
            // FileShare.ReadWrite lets the file open even while another process holds it for
            // writing.
            using (FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var ps = new Dictionary<string, object>()
                {
                    {"version", version},
                    {"remarks", remarks},
                    {"forceUpload", forceUpload}
                };
                // The stream must stay open until the send completes, because the multipart
                // content reads from it while the request goes out; hence the await sits inside
                // the using.
                var content = MultipartContent(ps, "kzd", fs);
                await PostAsync($"/api/v2/projects/{projectId}/schedules", content);
            }
        }

        public async Task UploadMultiProjectSchedule(int multiProjectId, FileInfo file, string version, string remarks, bool forceUpload = false)
        {
            using (FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var ps = new Dictionary<string, object>()
                {
                    {"version", version},
                    {"remarks", remarks},
                    {"forceUpload", forceUpload}
                };
                var content = MultipartContent(ps, "kzd", fs);
                // Same form as UploadSchedule, only posted to the multi-project route.
                await PostAsync($"/api/v2/multi-projects/{multiProjectId}/schedules", content);
            }
        }

        private async Task<string> PostJson(string path, Dictionary<string, object> ps)
        {
            var content = await PostAsync(path, ps);
            // Read only after GetContent accepted the status, so error bodies are never returned
            // from here.
            return await content.ReadAsStringAsync();
        }

        private async Task<HttpContent> PostAsync(string path, Dictionary<string, object> ps = null)
        {
            var content = JsonContent(ps);
            return await PostAsync(path, content);
        }

        private StringContent JsonContent(Dictionary<string, object> ps)
        {
            // Values serialize by their runtime type, so {"templateId":5} keeps a number and
            // credentials stay strings; a null dictionary becomes {}.
            return new StringContent(
                JsonSerializer.Serialize(ps ?? new Dictionary<string, object>()),
                Encoding.UTF8,
                "application/json")
            {
                // Replaces the header StringContent set, which carries "; charset=utf-8", with a
                // bare application/json; the body itself stays UTF-8.
                Headers = { ContentType = new MediaTypeHeaderValue("application/json") }
            };
        }

        private MultipartContent MultipartContent(Dictionary<string, object> ps, string name, FileStream fs)
        {
            MultipartFormDataContent content = new MultipartFormDataContent();
            // Each entry becomes a text part via ToString, so forceUpload false is sent as "False"
            // and version "1.2" as "1.2".
            foreach (var p in ps)
            {
                // Version or remarks may be null; they are sent as empty text.
                content.Add(new StringContent(p.Value?.ToString() ?? ""), p.Key);
            }
            // The file part gets the name passed in and always the filename upload.kzd, whatever
            // the local file is called.
            content.Add(new StreamContent(fs), name, "upload.kzd");
            return content;
        }

        private async Task<HttpContent> PostAsync(string path, HttpContent content)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, this.GetApiUrl(path)) { Content = content };
            AddAuthorization(request);
            // Without a completion option, SendAsync buffers the whole response body before
            // returning, so downloaded files pass through memory first.
            var response = await HttpClient.SendAsync(request);
            return GetContent(response);
        }

        /// <summary>
        /// Shared by all instances, so Authorization goes on each request rather than on the
        /// shared default headers.
        /// </summary>
        private static HttpClient HttpClient { get; } = new HttpClient();

        private async Task<string> GetJson(string path)
        {
            var content = await GetAsync(path);
            return await content.ReadAsStringAsync();
        }

        private async Task<HttpContent> GetAsync(string path)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, this.GetApiUrl(path));
            AddAuthorization(request);
            var response = await HttpClient.SendAsync(request);
            return GetContent(response);
        }

        /// <summary>
        /// Checks run in order: 401, 404, 409 and 403 get their own exceptions, and any other
        /// non-2xx, such as 500 or 400, becomes BadRequestException.
        /// </summary>
        private static HttpContent GetContent(HttpResponseMessage response)
        {
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                throw new UnauthorizedException(response);
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                throw new NotFoundException(response);
            if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
                throw new ConflictException(response);
            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                throw new ForbiddenException(response);
            if (!response.IsSuccessStatusCode)
                throw new BadRequestException(response);

            return response.Content;
        }

        private void AddAuthorization(HttpRequestMessage request)
        {
            // With an empty token the request goes out without Authorization.
            if (!string.IsNullOrEmpty(AuthToken))
            {
                // Set per request, with the Bearer scheme and the raw token.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.AuthToken);
            }
        }

        private string GetApiUrl(string path)
        {
            // Plain concatenation: path must start with '/' and any query text is sent as given.
            return this.ServiceUrl + path;
        }
    }
}
