/*
 * Talks to a Planow server through one PlanowClient built from the login's service URL, and maps
 * its replies into the app's display-set, project and plan-set models. FetchProjects must run
 * before Projects holds anything. Version info is fetched lazily per project and cached on it, and
 * plan-set fetching, opening and uploading all depend on that cache. Process downloads a .kzd into
 * a per-server folder, either under an edit lock or as a reference copy. It then launches Kouteizu
 * through the injected delegate and releases the lock when that process exits. UploadKzd sends a
 * file back against the cached version and polls the server batch until it finishes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using ZalriTra.Cockpit.Models;
using ZalriTra.ClientCommon.Exceptions;
using ZalriTra.Planow;
using Serilog;


namespace ZalriTra.Cockpit.Services
{
    // planowのサーバ通信実装クラス

    public class PlanowService : IServerService
    {
        public string Id { get; }
        public string Name { get; }
        public string ServiceURL { get; }

        // サブクラスへの橋渡し兼サブクラス固有の情報
        public string ServiceTypeName => "Planow";

        // 以下3つはMainあるいは他のサービスから渡される
        // kouteizu起動
        public Func<FileInfo, object, string, bool, Process> LaunchKouteizu { get; }
        // アプリのログインユーザ情報
        private ServiceInfo AuthInfo { get; }
        // 閲覧権限ファイルをdownloadするときの確認処理
        public Func<bool> ConfirmViewOnlyDownload { get; }

        // 事前にFetchして取得しておく必要がある
        public List<PlanowProject> Projects { get; private set; } = new List<PlanowProject>();

        // 実際のサーバ通信処理
        private PlanowClient PlanowClient { get; }

        public PlanowService(ServiceInfo serviceAuthInfo, Func<bool> confirmViewOnlyDownload, Func<FileInfo, object, string, bool, Process> launchKouteizu)
        {
            this.Id = "PLN";
            this.Name = serviceAuthInfo.ServiceName;
            this.ServiceURL = serviceAuthInfo.ServiceURL;
            this.AuthInfo = serviceAuthInfo;
            this.ConfirmViewOnlyDownload = confirmViewOnlyDownload;
            this.LaunchKouteizu = launchKouteizu;
            this.PlanowClient = new PlanowClient(serviceAuthInfo.ServiceURL);
        }

        // plawすとはURLの構成が異なるので合わせる必要がある
        // 同様にplanowのうち動力予定セットへのリンクを生成することもできるが古いTOPのURLが分からないため実装していない
        public string GetProjectUrl(object target)
        {
            if (target is PlanowProject project)
            {
                return this.ServiceURL + string.Format("/projectManagementAction?projectId={0}&curPage=0", project.Id);
            }
            else if (target is PlanowPlanSet planset)
            {
                // A plan set resolves to its parent project's page, e.g. a plan set in project 7
                // gives ServiceURL + "/projectManagementAction?projectId=7&curPage=0"; any other
                // target type throws.
                return this.ServiceURL + string.Format("/projectManagementAction?projectId={0}&curPage=0", planset.Project.Id);
            }
            else
            {
                throw new Exception("unknown target");
            }
        }


        // 認証情報はサーバごとに保持する
        // Planowクライアントインスタンスも認証情報ごとに作成する必要がある
        public async Task Authenticate()
        {
            try{
                await this.PlanowClient.Authenticate(this.AuthInfo.UserId, this.AuthInfo.Password);
            }catch (ForbiddenException e){
                // Only ForbiddenException is translated, passing the original exception to
                // NoValidLicenseException; other failures propagate unchanged.
                throw new NoValidLicenseException(e);
            }
        }

        // 予定セット一覧取得
        public async Task<List<Displayset>> Displaysets()
        {
            return (await this.PlanowClient.GetDisplaySets()).Select(d => { return new Displayset() { Id = d.displaySetSeq, Name = d.name }; }).ToList();
        }

        // ユーザプロファイル取得
        public async Task<int> GetUserDisplayset()
        {
            return (await this.PlanowClient.GetUserDisplaySet()).displaySetSeq;
        }

        public async Task FetchProjects(int? displaysetSeq=null)
        {
            if (!displaysetSeq.HasValue)
            {
                // With no argument, the display set from the user's server profile is used, which
                // costs one extra request.
                displaysetSeq = await this.GetUserDisplayset();
            }
            // Replaces the list wholesale; the new projects have VersionInfo null, so their
            // versions are fetched again on next use.
            this.Projects = await this.GetProjects(displaysetSeq.Value);
        }

        public async Task FetchPlanSets(PlanowProject project)
        {
            var vinfo = await this.GetVersionInfo(project);
            if (!vinfo.VersionId.HasValue)
            {
                // With no version, PlanSets becomes null rather than an empty list, so callers can
                // tell "no version" apart from "version without plan sets".
                project.PlanSets = null;
            }
            else
            {
                var plansets = await this.PlanowClient.GetPlanSets(project.Id, vinfo.VersionId.Value);
                project.PlanSets = plansets.Select(p => { return new PlanowPlanSet() { Id = p.id, Name = p.name, Project = project, Viewable = p.viewable, Editable = p.editable }; }).ToList();
            }
        }

        public Task FetchMultiProjects(int? displaysetSeq = null)
        {
            // Planow has no multi-project fetch here; every call throws NotSupportedException.
            throw new NotSupportedException();
        }

        public async Task<List<PlanowProject>> GetProjects(int displaysetSeq)
        {
            return (await this.PlanowClient.GetProjects(displaysetSeq)).Select(p => { return new PlanowProject { Id = p.id, Name = p.projectName, VersionInfo = null }; }).ToList();
        }

        public async Task<VersionInfo> GetVersionInfo(PlanowProject project)
        {
            if (project.VersionInfo != null)
            {
                // This method never refreshes a cached value, so versions created later on the
                // server are seen only after FetchProjects builds new project objects.
                return project.VersionInfo;
            }
            var versions = await this.PlanowClient.GetVersions(project.Id);
            if (versions.Length == 0)
            {
                // An empty VersionInfo leaves VersionId null, which FetchPlanSets and
                // ExclusiveEdit treat as nothing to open.
                project.VersionInfo = new VersionInfo() { };
            }
            else
            {
                // The last array entry is taken as the latest, e.g. ids returned as [3, 5, 9] give
                // VersionId 9.
                var revisionLatest = versions[versions.Length - 1];
                project.VersionInfo = new VersionInfo() { VersionId = revisionLatest.id, Viewable = revisionLatest.viewable, Editable = revisionLatest.editable };
            }
            return project.VersionInfo;
        }

        public async Task Process(object target, bool edit)
        {
            if (target is PlanowProject project)
            {
                await this.ProcessPlanowProject(project, edit);
            }
            else if (target is PlanowPlanSet planset)
            {
                await this.ProcessPlanowPlanSet(planset, edit);
            }
            else
            {
                throw new Exception("Unexpected target");
            }
        }

        public async Task UploadKzd(object target, FileInfo file, string notes, string _ignored)
        {
            if (target is PlanowProject project)
            {
                await this.UploadKzd(project, file, notes);
            }
            else if (target is PlanowPlanSet planset)
            {
                // Uploads always go to a project's version; a plan set is resolved to its parent
                // project.
                await this.UploadKzd(planset.Project, file, notes);
            }
            else
            {
                throw new Exception("Unexpected target");
            }
        }

        // プロジェクト単体の処理

        async Task ProcessPlanowProject(PlanowProject project, bool edit)
        {
            var (kzd, editingId, isEditing) = await this.ExclusiveEdit(project, edit);
            if (kzd != null)
            {
                // A null kzd means nothing opened (no version, or a declined conflict), so
                // Kouteizu is not launched. When Kouteizu exits, the lock is released; for
                // read-only opens CancelEditing makes no server call.
                this.LaunchKouteizu(kzd, project, project.Name, isEditing).Exited += async (s, e) => { await this.CancelEditing(project, editingId, isEditing); };
            }
        }

        async Task ProcessPlanowPlanSet(PlanowPlanSet planset, bool edit)
        {
            var project = planset.Project;
            var (kzd, editingId, isEditing) = await this.ExclusiveEdit(project, edit, planset);
            if (kzd != null)
            {
                // For example, project "Alpha" and plan set "Plan A" give the title "Alpha - Plan
                // A".
                var title = project.Name + " - " + planset.Name;
                this.LaunchKouteizu(kzd, planset, title, isEditing).Exited += async (s, e) => { await this.CancelEditing(project, editingId, isEditing); };
            }
        }

        /// <summary>
        /// Returns the downloaded file, the lock's editing id as a string (null without a lock),
        /// and whether a lock is held.
        /// </summary>
        public async Task<(FileInfo downloaded, string editingId, bool edit)> ExclusiveEdit(PlanowProject project, bool edit, PlanowPlanSet planset = null)
        {
            var vinfo = await this.GetVersionInfo(project);
            if (!vinfo.VersionId.HasValue)
            {
                return (null, null, false);
            }
            var projectId = project.Id;
            var versionId = vinfo.VersionId.Value;
            int? planSetId = planset?.Id;
            // The folder is named after the login entry's Id, not this service's fixed "PLN". A
            // whole-project open uses -1, e.g. project 12 gives project-12--1.kzd, so reopening
            // the same target maps to the same path.
            var newKzd = FolderService.MakeDownloadFilePath(this.AuthInfo.Id, $"project-{projectId}-{planSetId ?? -1}.kzd");
            // 更新モードならば排他制御
            // 更新編集を同時に複数の人が行うことはないので排他制御はユーザ指定ではなくこちら側で判断する
            if (edit)
            {
                try
                {
                    // The lock covers this project version and plan set; the returned editingId is
                    // what CancelEditing later needs.
                    var (editingId, uuid) = await this.PlanowClient.ExclusiveEdit(projectId, versionId, planSetId);
                    try
                    {
                        var kzd = await this.PlanowClient.ExclusiveEditDownload(editingId, uuid, planSetId, newKzd);
                        return (kzd, editingId.ToString(), true);
                    }
                    catch (Exception)
                    {
                        // ロックを取得済みなので、ダウンロードに失敗したら解除してから投げ直す
                        await this.CancelEditing(project, editingId.ToString(), true);
                        throw;
                    }
                }
                catch (ConflictException e)
                {   // 衝突だから親クラスで処理することを期待している
                    // The body is parsed as a MessageResponse JSON object. Only the "Some groups
                    // are not editable" conflict offers a reference copy. Any other conflict, or
                    // the user declining, returns (null, null, false). A ConflictException
                    // rethrown by the download above, after its lock was released, also lands
                    // here.
                    if (JsonSerializer.Deserialize<MessageResponse>(e.ResponseBody).message.Contains("Some groups are not editable"))
                    {
                        // Some groups are not editable.
                        // Please download reference file.
                        // Reference file must not be saved.
                        // If saved, It will be Disconnected from calculation results, so please delete it.
                        if (this.ConfirmViewOnlyDownload())
                        {
                            var kzd = await this.PlanowClient.ReferenceDownload(projectId, versionId, planSetId, newKzd);
                            return (kzd, null, false);
                        }
                    }
                    return (null, null, false);
                }
            }
            else
            {
                // 更新ではないならば他人のkzdを強制開錠するつもりはないのでファイルを書き込んでおしまい
                var kzd = await this.PlanowClient.ReferenceDownload(projectId, versionId, planSetId, newKzd);
                return (kzd, null, false);
            }
        }

        async Task UploadKzd(PlanowProject project, FileInfo file, string remarks)
        {
            Log.Information("UploadKzd projectId={projectId}", project.Id);
            // Requires that GetVersionInfo has already cached a version for this project, as
            // ExclusiveEdit does when the file is opened.
            var versionId = project.VersionInfo.VersionId.Value;
            var json = await this.PlanowClient.UploadKzdFile(file, versionId, remarks);
            // Without a batchId nothing is polled and the upload counts as done.
            if (json.batchId.HasValue)
            {
                BatchStatusResponse status;
                do
                {
                    // The delay comes first, so the first status check happens after 500 ms.
                    // Polling continues every 500 ms for as long as the server reports the batch
                    // running.
                    await Task.Delay(500);
                    status = await this.GetUploadStatus(json.batchId.Value, json.batchType);
                } while (status.Running);

                if (status.Failed)
                {
                    // The server's result messages are carried in the exception for the caller to
                    // show.
                    throw new KzdUploadFailedException(status.result.messages);
                }
            }
        }

        async Task<BatchStatusResponse> GetUploadStatus(int batchId, int batchType)
        {
            // The client returns raw JSON text, which is parsed here into the status model.
            return JsonSerializer.Deserialize<BatchStatusResponse>(await this.PlanowClient.GetUploadStatus(batchId, batchType));
        }

        public async Task<string> CancelEditing(PlanowProject project, string editingId, bool isEditing)
        {
            // Returns the server's reply, or null without any request when no lock was taken.
            if (isEditing)
            {
                Log.Information("Canceling editing project={projectId} editingId={editingId}", project.Id, editingId);
                return await this.PlanowClient.CancelEditing(project.Id, editingId);
            }
            return null;
        }
    }
}
