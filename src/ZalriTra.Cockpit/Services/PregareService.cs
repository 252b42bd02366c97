/*
 * Connects the cockpit to one Pregare server through a single PregareClient, and turns project and
 * multi-project records into local .kzd files opened by an external program. Authenticate sends
 * the stored user id and password to that shared client, and the fetch, download, checkout and
 * upload calls go through it. Process, UploadKzd and GetProjectUrl pick their route from the
 * record's runtime type. Opening a project for editing checks it out; when the launched process
 * exits, the checkout is cancelled if the server still reports it. Dialogs and process start come
 * in as callbacks from the caller.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZalriTra.Cockpit.Models;
using ZalriTra.ClientCommon.Exceptions;
using ZalriTra.Pregare;
using ZalriTra.Pregare.Models;

namespace ZalriTra.Cockpit.Services
{
    public class PregareService : IServerService
    {
        public List<PregareProject> Projects { get; private set; } = new List<PregareProject>();

        public List<PregareMultiProject> MultiProjects { get; private set; } = new List<PregareMultiProject>();

        public string Id { get; }

        public string Name { get; }

        public string ServiceURL { get; }

        public string ServiceTypeName => ServerType.PREGARE.ToString();

        private ServiceInfo ServiceAuthInfo { get; }

        /// <summary>
        /// Receives the local file, the record, its display name and whether editing is allowed,
        /// and returns the started Process so an exit handler can be attached to it.
        /// </summary>
        private Func<FileInfo, object, string, bool, Process> LaunchKouteizu { get; }

        /// <summary>
        /// Called with true after the server refused access, and with false when the project is
        /// already checked out; its result says whether to open a read-only copy instead.
        /// </summary>
        private Func<bool, bool> ConfirmViewOnlyDownload { get; }

        public PregareService(ServiceInfo serviceAuthInfo, Func<bool, bool> confirmViewOnlyDownload, Func<FileInfo, object, string, bool, Process> launchKouteizu)
        {
            // Every instance reports the same Id, whatever server it points to; Name and
            // ServiceURL come from the settings entry.
            Id = "PRG";
            Name = serviceAuthInfo.ServiceName;
            ServiceURL = serviceAuthInfo.ServiceURL;
            ServiceAuthInfo = serviceAuthInfo;
            ConfirmViewOnlyDownload = confirmViewOnlyDownload;
            LaunchKouteizu = launchKouteizu;
            PregareClient = new Pregare.PregareClient(serviceAuthInfo.ServiceURL);
        }

        private Pregare.PregareClient PregareClient { get; }

        /// <summary>
        /// Builds a browser link from ServiceURL and the record's Id, with separate paths for
        /// projects and multi-projects; any other object throws.
        /// </summary>
        public string GetProjectUrl(object target)
        {
            if (target is PregareProject project)
            {
                return ServiceURL + $"/app/template/time%2CScheduleList.vm/id/{project.Id}";
            }
            if(target is PregareMultiProject multiProject)
            {
                return ServiceURL + $"/app/template/multiproj%2CMultiProjectView.vm/mpid/{multiProject.Id}";
            }
            throw new Exception("unexpected target");
        }

        /// <summary>
        /// For a multi-project the edit flag is not passed on; any target other than the two record
        /// types throws.
        /// </summary>
        public async Task Process(object target, bool edit)
        {
            if (target is PregareProject project)
            {
                await Process(project, edit);
            }
            else if(target is PregareMultiProject multiProject)
            {
                await Process(multiProject);
            }
            else
            {
                throw new Exception("Unexpected target");
            }
        }

        /// <summary>
        /// Checks the project out using the chosen template and opens the file for editing. When
        /// the editor exits, the checkout is released if the server still shows it as checked out.
        /// </summary>
        public async Task CreateSchedule(PregareProject project, int templateId)
        {
            // Each project has a file of its own, so opening another project leaves this one alone.
            var downloadFile = FolderService.MakeDownloadFilePath(ServiceAuthInfo.Id, $"project-{project.Id}.kzd");
            FileInfo file = await PregareClient.CheckOut(project.Id, templateId, downloadFile);
            var process = LaunchKouteizu(file, project, project.Name, true);
            // The handler is async void, so an exception escaping it would not come back to any
            // caller; it is shown in a message box instead.
            process.Exited += async (s, e) =>
            {
                try
                {
                    if (await IsCheckedOut(project))
                    {
                        await CancelCheckOut(project);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "ERROR");
                }
            };
        }

        /// <summary>
        /// In view mode the schedule is downloaded and opened read-only. In edit mode the project
        /// must have a live schedule. If it is already checked out, the user may open a read-only
        /// copy; otherwise it is checked out and opened for editing. Every branch writes to the
        /// same project-{Id}.kzd path.
        /// </summary>
        private async Task Process(PregareProject project, bool edit)
        {
            var fileInfo = FolderService.MakeDownloadFilePath(ServiceAuthInfo.Id, $"project-{project.Id}.kzd");
            if (edit == false)
            {
                FileInfo file = await PregareClient.DownloadSchedule(project.Id, fileInfo);
                LaunchKouteizu(file, project, project.Name, edit);
            }
            else
            {
                try
                {
                    bool hasSchedule = await HasSchedule(project);
                    if (hasSchedule == false)
                    {
                        // A project with no schedules, or with every schedule marked deleted,
                        // stops here before any checkout is tried.
                        throw new NoScheduleException();
                    }
                    bool checkedOut = await IsCheckedOut(project);
                    if (checkedOut)
                    {
                        // false marks the already-checked-out case; if the user declines, nothing
                        // is opened.
                        bool viewOnly = ConfirmViewOnlyDownload(false);
                        if (viewOnly)
                        {
                            FileInfo f = await PregareClient.DownloadSchedule(project.Id, fileInfo);
                            LaunchKouteizu(f, project, project.Name, false);
                        }
                    }
                    else
                    {
                        FileInfo file = await PregareClient.CheckOut(project.Id, fileInfo);
                        var process = LaunchKouteizu(file, project, project.Name, edit);
                        // Same release-on-exit handler as in CreateSchedule, for the checkout
                        // taken just above.
                        process.Exited += async (s, e) =>
                        {
                            try
                            {
                                if (await IsCheckedOut(project))
                                {
                                    await CancelCheckOut(project);
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, "ERROR");
                            }
                        };
                    }
                }
                catch (ForbiddenException ex)
                {
                    if (edit == false)
                    {
                        throw ex;
                    }
                    else
                    {
                        // A refusal from the server offers a read-only copy, passing true to mark
                        // the refusal case; declining opens nothing.
                        bool viewOnly = ConfirmViewOnlyDownload(true);
                        if (viewOnly)
                        {
                            FileInfo file = await PregareClient.DownloadSchedule(project.Id, fileInfo);
                            LaunchKouteizu(file, project, project.Name, false);
                        }
                    }
                }
                catch (ConflictException)
                {
                    // A conflict opens a read-only copy straight away, without asking the user.
                    FileInfo file = await PregareClient.DownloadSchedule(project.Id, fileInfo);
                    LaunchKouteizu(file, project, project.Name, false);
                }
            }
        }

        private async Task CancelCheckOut(PregareProject project)
        {
            Log.Information("Canceling Checkout project={projectId}", project.Id);
            await PregareClient.CancelCheckOut(project.Id);
        }

        /// <summary>
        /// True when at least one schedule returned for the project is not marked deleted; an empty
        /// list gives false.
        /// </summary>
        private async Task<bool> HasSchedule(PregareProject project)
        {
            var schedules = await PregareClient.GetSchedules(project.Id);
            var schedule = schedules.FirstOrDefault(s => s.deleted == false);
            return schedule != null;
        }

        /// <summary>
        /// Asks the server every time instead of using the cached Projects list, so a checkout
        /// taken since the list was fetched is still seen.
        /// </summary>
        private async Task<bool> IsCheckedOut(PregareProject project)
        {
            var p = await PregareClient.GetProject(project.Id);
            return p.checkedOut;
        }

        /// <summary>
        /// Multi-projects are downloaded without a checkout and launched with the edit flag true.
        /// The multi-project- prefix keeps their files apart from a single project with the same
        /// Id; e.g. Id 7 gives multi-project-7.kzd, not project-7.kzd.
        /// </summary>
        private async Task Process(PregareMultiProject multiProject)
        {
            var fileInfo = FolderService.MakeDownloadFilePath(ServiceAuthInfo.Id, $"multi-project-{multiProject.Id}.kzd");
            FileInfo file = await PregareClient.DownloadMultiProjectSchedule(multiProject.Id, fileInfo);
            LaunchKouteizu(file, multiProject, multiProject.Name, true);
        }

        /// <summary>
        /// Routes to the project or multi-project upload by runtime type. The notes argument
        /// reaches the client as remarks, passed after version.
        /// </summary>
        public async Task UploadKzd(object target, FileInfo file, string notes, string version)
        {
            if (target is PregareProject project)
            {
                await UploadKzd(project, file, notes, version);
            }
            else if (target is PregareMultiProject multiProject)
            {
                await UploadKzd(multiProject, file, notes, version);
            }
            else
            {
                throw new Exception("Unexpected target");
            }
        }

        private async Task UploadKzd(PregareProject project, FileInfo file, string remarks, string version)
        {
            await PregareClient.UploadSchedule(project.Id, file, version, remarks, false);
        }

        private async Task UploadKzd(PregareMultiProject multiProject, FileInfo file, string remarks, string version)
        {
            await PregareClient.UploadMultiProjectSchedule(multiProject.Id, file, version, remarks, false);
        }

        public async Task Authenticate()
        {
            await PregareClient.Authenticate(ServiceAuthInfo.UserId, ServiceAuthInfo.Password);
        }

        /// <summary>
        /// Passes the object name straight to the client and returns its display sets unchanged.
        /// </summary>
        public async Task<IEnumerable<ZalriTra.Pregare.Models.Displayset>> Displaysets(string objectName)
        {
            var result = await PregareClient.GetDisplaysets(objectName);
            return result;
        }

        /// <summary>
        /// A null display set becomes 0 before the request. Projects is replaced by a new list
        /// rather than filled in, so a reference taken earlier keeps the old entries.
        /// </summary>
        public async Task FetchProjects(int? displaysetSeq = null)
        {
            Log.Debug($"PREGARE:FetchProjects({displaysetSeq})");
            int _displaysetSeq = 0;
            if (displaysetSeq.HasValue)
            {
                _displaysetSeq = displaysetSeq.Value;
            }

            var projects = await PregareClient.GetProjects(_displaysetSeq);
            Projects = projects.Select(p =>
            {
                return new PregareProject()
                {
                    Id = p.id,
                    Code = p.code,
                    Name = p.name,
                };
            }).ToList();
        }

        /// <summary>
        /// Same as FetchProjects, but for multi-projects, and the result replaces MultiProjects.
        /// </summary>
        public async Task FetchMultiProjects(int? displaysetSeq = null)
        {
            Log.Debug($"PREGARE:FetchMultiProjects({displaysetSeq})");
            int _displaysetSeq = 0;
            if (displaysetSeq.HasValue)
            {
                _displaysetSeq = displaysetSeq.Value;
            }

            var projects = await PregareClient.GetMultiProjects(_displaysetSeq);
            MultiProjects = projects.Select(p =>
            {
                return new PregareMultiProject()
                {
                    Id = p.id,
                    Code = p.code,
                    Name = p.name,
                };
            }).ToList();
        }

        /// <summary>
        /// Converts each template from the client into a PregareScheduleTemplate and returns the
        /// list without storing it on the service.
        /// </summary>
        public async Task<List<PregareScheduleTemplate>> FetchScheduleTemplates()
        {
            var templates = await PregareClient.GetScheduleTemplates();
            return templates.Select(s => { 
                return new PregareScheduleTemplate { Id = s.id, Name = s.name, Version = s.version, Remarks = s.remarks };
            }).ToList();
        }
    }
}
