/*
 * Calls the server's /api/v3 endpoints through one HttpClient and deserializes the JSON replies
 * into the response classes. Authenticate stores a token. Post, Get, FileDownload and UploadKzd
 * each write the Bearer and Accept-Language headers into the client's default headers before
 * sending, so that header state carries over to every later call. Each reply passes through
 * HandleErrorResponse, which throws a typed exception for a failing status before any body is
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using ZalriTra.ClientCommon.Exceptions;
using System.Net;
using ZalriTra.KzdLib;
using System.Globalization;

namespace ZalriTra.Planow
{
    public class PlanowClient : IDisposable
    {
        private HttpClient HttpClient { get; }
        /// <summary>
        /// Stays null until Authenticate stores a token. While it is empty, AddAuthorization leaves
        /// the Authorization header unchanged.
        /// </summary>
        private string JwtToken { get; set; }

        /// <summary>
        /// Captured once at construction, so a later change of UI culture does not change the
        /// Accept-Language this instance sends.
        /// </summary>
        private CultureInfo Culture { get; }
        private Option Option { get; }

        public PlanowClient(string url)
        {
            this.HttpClient = new HttpClient();
            this.Option = new Option(url);
            this.Culture = KzTools.UiCulture.GetUICulture();
        }

        public void Dispose()
        {
            this.HttpClient.Dispose();
        }

        /// <summary>
        /// Posts the credentials as a JSON body. On a first call no Bearer header is sent; on a
        /// repeat call the previously stored token still goes out. The stored token is used by
        /// every later request.
        /// </summary>
        public async Task Authenticate(string userId, string password)
        {
            var ps = new Dictionary<string, string>();
            ps.Add("userId", userId);
            ps.Add("password", password);

            var json = await this.Post(Api.AUTHENTICATE, ps);
            var response = JsonSerializer.Deserialize<AuthResponse>(json);
            this.JwtToken = response.token;
        }

        public async Task<DisplaysetResponse[]> GetDisplaySets()
        {
            var json = await this.Get(Api.DISPLAYSET);
            return JsonSerializer.Deserialize<DisplaysetResponse[]>(json);
        }

        public async Task<DisplaysetResponse> GetUserDisplaySet()
        {
            var json = await this.Get(Api.USER_DISPLAYSET);
            return JsonSerializer.Deserialize<DisplaysetResponse>(json);
        }

        /// <summary>
        /// For displaysetSeq 5 the query becomes sortKey=projectName&amp;displaySetId=5.
        /// </summary>
        public async Task<ProjectResponse[]> GetProjects(int displaysetSeq)
        {
            var ps = new Dictionary<string, string>{
                                { "sortKey", "projectName" },
                                { "displaySetId", "" + displaysetSeq }
                              };

            var json = await this.Get(Api.PROJECT_LIST, ps);
            return JsonSerializer.Deserialize<ProjectResponse[]>(json);
        }

        public async Task<PlansetResponse[]> GetPlanSets(int projectId, int versionId)
        {
            var ps = new Dictionary<string, string> { { "projectId", "" + projectId }, { "versionId", "" + versionId } };

            var json = await this.Get(Api.PLANSET_LIST, ps);
            return JsonSerializer.Deserialize<PlansetResponse[]>(json);
        }

        public async Task<VersionResponse[]> GetVersions(int projectId)
        {
            var ps = new Dictionary<string, string> { { "projectId", "" + projectId }};

            var json = await this.Get(Api.VERSION_LIST, ps);
            return JsonSerializer.Deserialize<VersionResponse[]>(json);
        }

        /// <summary>
        /// Mode is 2 when a planset is given and 1 otherwise, and a null plansetId is sent as "-1".
        /// For example, plansetId 7 gives mode "2" and plansetId "7"; null gives mode "1" and
        /// plansetId "-1".
        /// </summary>
        public async Task<ExclusiveEditResponse> ExclusiveEdit(int projectId, int versionId, int? plansetId)
        {
            var mode = (plansetId != null) ? 2 : 1;
            var ps = new Dictionary<string, string> { { "projectId", "" + projectId }, { "versionId", "" + versionId }, { "plansetId", "" + (plansetId == null ? -1 : plansetId) }, { "mode", "" + mode }, {"moveGroup", "false"}, {"dryRun", "false" }};

            var json = await this.Post(Api.EXCLUSIVE_EDIT, ps);

            return JsonSerializer.Deserialize<ExclusiveEditResponse>(json);
        }

        /// <summary>
        /// Uses the same mode rule and "-1" encoding as ExclusiveEdit and writes the reply body
        /// into file.
        /// </summary>
        public async Task<FileInfo> ExclusiveEditDownload(int editingId, string uuid, int? plansetId, FileInfo file)
        {
            var mode = (plansetId != null) ? 2 : 1;
            var ps = new Dictionary<string, string> { { "editingId", "" + editingId }, { "uuid", "" + uuid }, { "plansetId", "" + (plansetId == null ? -1 : plansetId) }, { "mode", "" + mode } };

            return await this.FileDownload(Api.EXCLUSIVE_EDIT_DOWNLOAD, file, ps);            
        }

        /// <summary>
        /// No mode is sent here, but a null plansetId still becomes "-1".
        /// </summary>
        public async Task<FileInfo> ReferenceDownload(int projectId, int versionId, int? plansetId, FileInfo file)
        {
            var ps = new Dictionary<string, string> { { "projectId", "" + projectId }, { "versionId", "" + versionId }, { "plansetId", "" + (plansetId == null ? -1 : plansetId) } };

            return await this.FileDownload(Api.REFERENCE_DOWNLOAD, file, ps);
        }

        /// <summary>
        /// Returns the reply text without parsing it.
        /// </summary>
        public async Task<string> GetUploadStatus(int batchId, int batchType)
        {
            var ps = new Dictionary<string, string> { { "batchId", "" + batchId }, { "batchType", "" + batchType } };

            return await this.Post(Api.BATCH_STATUS, ps);
        }


        public async Task<string> CancelEditing(int projectId, string editingId)
        {
            var ps = new Dictionary<string, string> { { "projectId", projectId.ToString() }, { "editingId", editingId } };

            return await this.Post(Api.EXCLUSIVE_EDIT_CANCEL, ps);
        }

        /// <summary>
        /// A null remarks value is sent as an empty string by UploadKzd. The reply's batchId and
        /// batchType are the arguments GetUploadStatus takes.
        /// </summary>
        public async Task<UploadResponse> UploadKzdFile(FileInfo file, int versionId, string remarks)
        {
            var ps = new Dictionary<string, string> { { "versionId", "" + versionId }, { "remarks", remarks } };

            var json = await this.UploadKzd(file, ps);
            return JsonSerializer.Deserialize<UploadResponse>(json);

        }

        /// <summary>
        /// Sets the header on DefaultRequestHeaders, so it stays for all later requests. An empty
        /// token leaves any earlier header in place.
        /// </summary>
        private void AddAuthorization()
        {
            if (!string.IsNullOrEmpty(this.JwtToken))
            {
                this.HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", this.JwtToken);
            }
        }

        /// <summary>
        /// Targets a WebRequest, and reads the calling thread's current UI culture rather than the
        /// culture captured in the constructor.
        /// </summary>
        public static void AddAcceptLanguageHeader(WebRequest req)
        {
            var language = MakeAcceptLanguages(System.Threading.Thread.CurrentThread.CurrentUICulture);
            req.Headers.Add(HttpRequestHeader.AcceptLanguage, language);
        }



        /// <summary>
        /// A null ps is sent as the JSON object {}.
        /// </summary>
        public async Task<string> Post(Api api, Dictionary<string, string> ps = null)
        {

            if (ps == null)
            {
                ps = new Dictionary<string, string>();
            }

            this.AddAuthorization();
            this.AddAcceptLanguage();

            var text = JsonSerializer.Serialize(ps);
            var content = new StringContent(text, Encoding.UTF8, "application/json");
            // Replaces the "application/json; charset=utf-8" type that StringContent set with
            // plain application/json. The body itself stays UTF-8.
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await HttpClient.PostAsync(Option.GetApiUrl(api), content);
            return await PlanowClient.ReadContent(response);
        }

        /// <summary>
        /// HandleErrorResponse runs before the FileStream opens, so a failing reply throws without
        /// creating or truncating the file. FileMode.Create overwrites an existing file, and the
        /// FileInfo passed in is returned.
        /// </summary>
        public async Task<FileInfo> FileDownload(Api api, FileInfo file, Dictionary<string, string> ps)
        {

            this.AddAuthorization();
            this.AddAcceptLanguage();

            var text = JsonSerializer.Serialize(ps);
            var content = new StringContent(text, Encoding.UTF8, "application/json");
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var response = await HttpClient.PostAsync(Option.GetApiUrl(api), content);
            HandleErrorResponse(response);
            using (var fs = new FileStream(file.FullName, FileMode.Create))
            {
                await response.Content.CopyToAsync(fs);
            }

            return file;
        }

        /// <summary>
        /// ps must hold both the versionId and remarks keys, or the indexer throws
        /// KeyNotFoundException. continueEditing is always sent as "true".
        /// </summary>
        public async Task<string> UploadKzd(FileInfo file, Dictionary<string, string> ps)
        {

            this.AddAuthorization();
            this.AddAcceptLanguage();

            var content = new MultipartFormDataContent();

            // The stream stays open until the reply is read because the request body streams from
            // it. FileShare.ReadWrite allows the read while another handle writes the file.
            using (FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {

                // The part is named upload.kzd whatever the local file is called.
                content.Add(new StreamContent(fs), "file", "upload.kzd"); // kzdの場合
                content.Add(new StringContent(ps["versionId"]), "versionId");
                content.Add(new StringContent(ps["remarks"] ?? ""), "remarks");
                content.Add(new StringContent("true"), "continueEditing");
                var response = await HttpClient.PostAsync(Option.GetApiUrl(Api.KZD_VERSION_UPLOAD), content);
                return await PlanowClient.ReadContent(response);
            }
        }

        /// <summary>
        /// Values are URL-encoded into the query. For example, projectId 12 and versionId 3 give
        /// ".../plansets?projectId=12&amp;versionId=3". An empty ps adds no '?'.
        /// </summary>
        public async Task<string> Get(Api api, Dictionary<string, string> ps = null)
        {

            if (ps == null)
            {
                ps = new Dictionary<string, string>();
            }

            this.AddAuthorization();
            this.AddAcceptLanguage();

            var qString = await new FormUrlEncodedContent(ps).ReadAsStringAsync();
            var url = Option.GetApiUrl(api) + (string.IsNullOrEmpty(qString) ? "" : "?" + qString);
            var response = await HttpClient.GetAsync(url);
            return await ReadContent(response);
        }

        /// <summary>
        /// Add appends to an existing header, so without the Remove each request would stack
        /// another value.
        /// </summary>
        private void AddAcceptLanguage()
        {
            var language = MakeAcceptLanguages(this.Culture);
            this.HttpClient.DefaultRequestHeaders.Remove("Accept-Language");
            this.HttpClient.DefaultRequestHeaders.Add("Accept-Language", language);

        }

        /// <summary>
        /// A culture name starting with "ja" in any case, such as "ja-JP", puts Japanese first. Any
        /// other culture, or null, gets the English list.
        /// </summary>
        private static string MakeAcceptLanguages(CultureInfo culture)
        {
            if (culture != null && culture.Name.ToLower().StartsWith("ja"))
            {
                return "ja,en-US,en;q=0.5";
            }
            return "en-US,en;q=0.5";
        }

        static private async Task<string> ReadContent(HttpResponseMessage response)
        {
            HandleErrorResponse(response);
            return await response.Content.ReadAsStringAsync();
        }
        /// <summary>
        /// Checks 404, 401, 409, 500 and 403 in that order, each mapped to its own exception. Any
        /// other non-success code, such as 400 or 502, becomes BadRequestException, and a success
        /// code returns without effect.
        /// </summary>
        static private void HandleErrorResponse(HttpResponseMessage response)
        {
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new NotFoundException(response);
            }
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedException(response);
            }
            if (response.StatusCode == HttpStatusCode.Conflict)
            {
                throw new ConflictException(response);
            }
            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                throw new InternalServerErrorException(response);
            }
            if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new ForbiddenException(response);
            }
            if (!response.IsSuccessStatusCode)
            {
                throw new BadRequestException(response);
            }
        }
    }
}
