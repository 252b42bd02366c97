/*
 * Backs the cockpit window. It loads saved server connections, then opens one by authenticating a
 * Planow or Pregare service, fills the display-set pickers and the project tree from it, and
 * launches the external Kouteizu editor for a chosen project. Three Visibility properties switch
 * the window between the service list, a loading panel and the project tree. Changing a
 * display-set selection saves it to the ServiceInfo and rebuilds the tree. RunningKouteizu is the
 * shared state for the launched editor: LaunchKouteizu, passed to each service as a callback, sets
 * it; the process Exited handler clears it; and opening, server-list, upload, kill and closing all
 * check it first.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using ZalriTra.ClientCommon.Exceptions;
using ZalriTra.Cockpit.Models;
using ZalriTra.Cockpit.Services;
using ZalriTra.Cockpit.Utils;
using ZalriTra.Cockpit.WPF.Commands;
using ZalriTra.Cockpit.WPF.Properties;
using MessageBox = ModernWpf.MessageBox;
using BadRequestResponse = ZalriTra.Planow.MessageResponse;

namespace ZalriTra.Cockpit.WPF.ViewModels
{
    public class CockpitViewModel : BaseViewModel
    {
        /// <summary>
        /// Set from outside this class, for example by the update manager, which receives this view
        /// model in CheckForUpdate.
        /// </summary>
        private bool _updateAvailable;
        private ObservableCollection<CockpitProject> _projects;
        /// <summary>
        /// Starts as an empty list so bindings have something to show before a service is opened.
        /// The multi-project list starts null instead, because null is what hides its picker.
        /// </summary>
        private List<Displayset> _displaySets = new();
        private List<Displayset> _multiProjectDisplaySets;
        /// <summary>
        /// Holds the Id the tree was last built for. Its setter also saves that Id to the selected
        /// ServiceInfo.
        /// </summary>
        private Displayset _selectedDisplaySet;
        private Displayset _selectedMultiProjectDisplaySet;
        private ServiceInfo _selectedService;
        private Visibility _serviceListVisible;
        private Visibility _projectTreeVisible;
        private Visibility _loadingVisible;

        /// <summary>
        /// Created once per view model and reused by every update check, manual or automatic.
        /// </summary>
        private readonly CockpitUpdateManager updateManager = new CockpitUpdateManager();
        private bool _projectOpening;
        private IServerService _currentService;
        private ObservableCollection<ServiceInfo> _services;
        /// <summary>
        /// Written on the UI thread by LaunchKouteizu and cleared from the process Exited handler
        /// on another thread, so readers copy it to a local before use.
        /// </summary>
        private RunningKouteizu _runningKouteizu;

        public IServerRepositoryService ServerRepositoryService { get; }

        public string VersionText
        {
            // Reads the version of the running assembly on each get, so it always matches the
            // binary that is loaded.
            get => Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public bool UpdateAvailable
        {
            get => _updateAvailable;
            set
            {
                _updateAvailable = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<CockpitProject> Projects
        {
            get => _projects;
            set
            {
                _projects = value;
                NotifyPropertyChanged();
            }
        }

        public List<Displayset> DisplaySets
        {
            get => _displaySets;
            set
            {
                _displaySets = value;
                NotifyPropertyChanged();
            }
        }

        public List<Displayset> MultiProjectDisplaySets
        {
            get => _multiProjectDisplaySets;
            set
            {
                _multiProjectDisplaySets = value;
                NotifyPropertyChanged();
                // MultiProjectDisplaySetsVisible is derived from this list, so it is announced
                // here too. Assigning null, as the Planow path does, collapses the multi-project
                // picker.
                NotifyPropertyChanged(nameof(MultiProjectDisplaySetsVisible));
            }
        }

        public Displayset SelectedDisplaySet
        {
            get => _selectedDisplaySet; set
            {
                _selectedDisplaySet = value;
                NotifyPropertyChanged();
                // The tree update is async, but a setter cannot await it, so ShowErrors runs it
                // without waiting and turns any exception into an error dialog. The setter returns
                // at the first await inside UpdateProjectTreeView, so the tree may fill in after
                // later statements have run.
                ShowErrors(UpdateProjectTreeView(value));
            }
        }
        public Displayset SelectedMultiProjectDisplaySet
        {
            get => _selectedMultiProjectDisplaySet; set
            {
                _selectedMultiProjectDisplaySet = value;
                NotifyPropertyChanged();
                // Runs synchronously because the multi-project update only replaces a node and
                // saves the Id, with no server call.
                UpdateMultiProjectTreeView(value);
            }
        }

        /// <summary>
        /// Depends only on whether the list is null, not on whether it is empty.
        /// </summary>
        public Visibility MultiProjectDisplaySetsVisible => MultiProjectDisplaySets == null ? Visibility.Collapsed : Visibility.Visible;

        public ServiceInfo SelectedService
        {
            get => _selectedService;
            set
            {
                _selectedService = value;
                NotifyPropertyChanged();
            }
        }

        public Visibility ServiceListVisible
        {
            get => _serviceListVisible;
            set
            {
                _serviceListVisible = value;
                NotifyPropertyChanged();
            }
        }
        public Visibility ProjectTreeVisible
        {
            get => _projectTreeVisible;
            set
            {
                _projectTreeVisible = value;
                NotifyPropertyChanged();
                // ServiceNameVisible just mirrors this value, so its change is announced here as
                // well.
                NotifyPropertyChanged(nameof(ServiceNameVisible));
            }
        }
        public Visibility LoadingVisible
        {
            get => _loadingVisible;
            set
            {
                _loadingVisible = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Constant, but LaunchKouteizu and the Exited handler still raise change events for it
        /// together with the other two button flags.
        /// </summary>
        public bool ServerListButtonEnabled => true;

        /// <summary>
        /// Computed from RunningKouteizu. The RunningKouteizu setter announces only itself, so
        /// changes to this flag are announced by LaunchKouteizu and the Exited handler.
        /// </summary>
        public bool UploadButtonEnabled => RunningKouteizu != null && RunningKouteizu.IsEditing;

        public bool KillUranButtonEnabled => RunningKouteizu != null;

        /// <summary>
        /// Set while CurrentService.Process is running, so OpenProjectCallback can refuse a second
        /// open until the first one ends.
        /// </summary>
        public bool ProjectOpening
        {
            get => _projectOpening;
            set
            {
                _projectOpening = value;
                NotifyPropertyChanged();
            }
        }

        public IServerService CurrentService
        {
            get => _currentService;
            set
            {
                _currentService = value;
                NotifyPropertyChanged();
            }
        }

        public Visibility ServiceNameVisible => ProjectTreeVisible;

        public ObservableCollection<ServiceInfo> Services
        {
            get => _services;
            set
            {
                _services = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Null means no editor is tracked. The UI flags, UploadOrKillUran and OnClosing all treat
        /// it that way.
        /// </summary>
        public RunningKouteizu RunningKouteizu
        {
            get => _runningKouteizu; set
            {
                _runningKouteizu = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// The host control that LaunchKouteizu passes to ProcessUtil when it starts the editor,
        /// and that ResizeUran uses to fit the editor window.
        /// </summary>
        private System.Windows.Forms.Control UranWindow { get; }


        public CockpitViewModel(ServerRepositoryService serverRepositoryService, Control uranWindow)
        {
            // Goes through the setters, so the window starts on the service list, with the tree
            // and the loading panel collapsed.
            ServerRepositoryService = serverRepositoryService;
            UranWindow = uranWindow;
            ServiceListVisible = Visibility.Visible;
            ProjectTreeVisible = Visibility.Collapsed;
            LoadingVisible = Visibility.Collapsed;
        }

        public async Task CheckForUpdate(bool forced)
        {
            // Passes the main window and this view model, so the update manager can parent its
            // dialogs and write UpdateAvailable. The forced flag is passed through unchanged.
            await updateManager.CheckForUpdate(System.Windows.Application.Current.MainWindow, this, forced);
        }

        public void LoadServices()
        {
            var services = new ObservableCollection<ServiceInfo>();
            // A new collection is built and swapped in, instead of clearing the old one, so the
            // Services setter raises one change notification for the whole list.
            ServerRepositoryService.LoadServices().ForEach(s => services.Add(s));
            Services = services;
            // With no saved connections, the registration dialog opens at once. Its callback gets
            // null and starts from a blank ServiceInfo.
            if (services.Count == 0)
            {
                RegisterViewCommand.Execute(null);
            }
        }

        public bool OnClosing()
        {
            // Taken once, because the Exited handler may clear RunningKouteizu at any time.
            var running = RunningKouteizu;
            if (running != null)
            {
                Log.Information("OnClose: Found Running Process");

                // appClosing labels the third button as ending the application instead of killing
                // the editor. A false result, either cancel or an upload started, keeps the window
                // open.
                if (!UploadOrKillUran(Resources.AskUpload, false, true))
                    return false;

                // Once we forcibly say to exit in terminateUran, uran sometimes keeps handle in read-only mode
                // Let's wait for it to exit before exiting this app
                running.Process.WaitForExit();
                Task.Delay(2000).Wait();
            }

            return true;
        }

        /// <returns>If canceled, returns false.</returns>
        private bool UploadOrKillUran(string confirmationMessage, bool confirmEvenIfNotEditing = false, bool appClosing = false)
        {
            // Precondition: RunningKouteizu is not null. Every caller checks this before calling.
            // It is taken once, because the Exited handler may clear it while a dialog is open.
            var running = RunningKouteizu;
            // An editor opened for editing asks about uploading. A view-only editor only asks when
            // the caller sets confirmEvenIfNotEditing, and closing the app does not set it.
            if (running.IsEditing)
            {
                switch (ConfirmUpload(confirmationMessage, appClosing))
                {
                    // Yes starts UploadCallback without waiting for it and returns false, so the
                    // caller stops. UploadCallback ends the editor itself when the upload
                    // succeeds.
                    case MessageBoxResult.Yes: UploadCallback(null); return false;
                    // Any result other than Yes or Cancel, such as the third button, leaves the
                    // switch and falls through to termination below.
                    case MessageBoxResult.Cancel: return false;
                }
            }
            else
            {
                if (confirmEvenIfNotEditing && ConfirmKillUran() == MessageBoxResult.Cancel)
                {
                    return false;
                }
            }
            // Passes true, unlike KillUranCallback, which passes false for the same editor window.
            ProcessUtil.TerminateUran(running.AppWin, true);
            return true;
        }

        /// <summary>
        /// Each command property builds a new command object on every get, so a binding receives a
        /// fresh instance each time it reads one.
        /// </summary>
        public ICommand ServerListCommand => new RelayCommand<object>(ServerListCallback, null);


        public ICommand UploadCommand => new AsyncRelayCommand<object>(UploadCallback, null);
        public ICommand KillUranCommand => new AsyncRelayCommand<object>(KillUranCallback, null);
        public ICommand RegisterViewCommand => new RelayCommand<ServiceInfo>(RegisterViewCallback);
        public ICommand OpenServiceCommand => new AsyncRelayCommand<ServiceInfo>(OpenServiceCallback);
        public ICommand OpenServerInBrowserServiceCommand => new RelayCommand<ServiceInfo>(OpenServerInBrowserCallback);
        /// <summary>
        /// Editing uses the same dialog as registering. Here the existing ServiceInfo is passed, so
        /// the dialog is filled instead of blank.
        /// </summary>
        public ICommand EditServiceCommand => new RelayCommand<ServiceInfo>(RegisterViewCallback);
        public ICommand DeleteServiceCommand => new RelayCommand<ServiceInfo>(DeleteServiceCallback);

        public ICommand OpenProjectCommand => new AsyncRelayCommand<CockpitProject>(OpenProjectCallback);
        public ICommand OpenProjectInBrowserCommand => new RelayCommand<CockpitProject>(OpenProjectInBrowserCallback);

        public ICommand VersionInfoCommand => new RelayCommand<object>(VersionInfoCallback);
        public ICommand OpenManualCommand => new RelayCommand<object>(OpenManualCallback);
        public ICommand ReloadProjectListCommand => new AsyncRelayCommand<object>(ReloadProjectListCallback);

        public ICommand UpdateCockpitCommand => new AsyncRelayCommand<bool>(CheckForUpdate);

        private void ServerListCallback(object unused)
        {
            if (RunningKouteizu != null)
            {
                // An open editor, whether editing or view-only, must be uploaded or ended before
                // the list is shown. Cancelling keeps the tree on screen.
                if (!UploadOrKillUran(Resources.AskUploadWhenViewingServerList, true))
                {
                    return;
                }
            }
            LoadServices();
            // Hidden rather than Collapsed, matching the error paths of the open and reload
            // callbacks.
            LoadingVisible = Visibility.Hidden;
            ServiceListVisible = Visibility.Visible;
            ProjectTreeVisible = Visibility.Collapsed;
        }

        private void VersionInfoCallback(object unused)
        {
            var dialog = new VersionInfoDialog();
            dialog.ShowDialog();
        }

        private void OpenManualCallback(object unused)
        {
            System.Diagnostics.Process.Start(Settings.Default.CockpitManualUrl);
        }

        private async Task UploadCallback(object unused)
        {
            // Copied once, so the Exited handler clearing the property during the dialogs below
            // does not affect this upload.
            var proc = RunningKouteizu;
            if (proc == null)
            {
                MessageBoxDialog.Show(
                    Resources.NoDataToUpload, 
                    Resources.KzdUpdateCheck, MessageBoxButton.OK, MessageBoxImage.None);
                return;
            }
            // Any answer other than Yes to the "data saved?" question stops the upload with a
            // reminder to save first, so an unsaved file is never sent.
            if (MessageBoxDialog.Show(
                    Resources.AskDataSaved, Resources.KzdSaveCheck, 
                    MessageBoxButton.YesNo, MessageBoxImage.None) != MessageBoxResult.Yes)
            {
                MessageBoxDialog.Show(
                    Resources.SaveDataAndRetryUpload, Resources.KzdSaveCheck,
                    MessageBoxButton.OK, MessageBoxImage.None);
                return;
            }
            // Only Pregare uploads ask for a version string. For Planow, the dialog hides that
            // field.
            var (result, notes, version) = ConfirmUploadKzd(CurrentService is PregareService);
            if (result != MessageBoxResult.OK)
            {
                return;
            }
            try
            {
                await CurrentService.UploadKzd(proc.Target, proc.KzdFile, notes, version);
                // The editor is ended only after the upload call returns without throwing. A
                // failed upload leaves it running, so the user can retry.
                ProcessUtil.TerminateUran(proc.AppWin, true);
            }
            catch (Exception ex) when (ex is KzdUploadFailedException || ex is BadRequestException) 
            {
                // Upload and bad-request failures get the generic failed-upload message naming the
                // service type. Everything else goes through HandleException's detailed mapping.
                FailedToUpload(ex, CurrentService.ServiceTypeName);
                return;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return;
            }
            MessageBoxDialog.Show(
                string.Format(Resources.UpdatedSuccessfully, proc.ProjectName), Resources.KzdUploadSuccessful,
                MessageBoxButton.OK, MessageBoxImage.None);
        }
        private async Task KillUranCallback(object unused)
        {
            var proc = RunningKouteizu;
            if (proc == null)
            {
                return;
            }
            // A view-only editor is killed without any prompt. An editing one first offers upload,
            // cancel or kill.
            if (proc.IsEditing)
            {
                switch (ConfirmUpload(Resources.AskUpload))
                {
                    case MessageBoxResult.Cancel: return;
                    // Uploading ends the editor on success inside UploadCallback, so this path
                    // returns instead of terminating.
                    case MessageBoxResult.Yes: await UploadCallback(unused); return;
                    case MessageBoxResult.No: break;
                }
            }
            ProcessUtil.TerminateUran(proc.AppWin, false);
        }

        private MessageBoxResult ConfirmKillUran()
        {
            var msgBox = new MessageBoxDialog(
                Resources.Confirmation, Resources.AskToKillUran, Resources.KillUran, Resources.Cancel);
            msgBox.ShowDialog();
            return msgBox.Result;
        }
        private MessageBoxResult ConfirmUpload(string confirmationMessage, bool appClosing = false)
        {
            // The same three-button dialog is reused. Only the third label changes, to ending the
            // app when closing, otherwise to killing the editor.
            var button3Text = appClosing ? Resources.TerminateApp : Resources.KillUran;

            var msgBox = new MessageBoxDialog(
                Resources.Confirmation, confirmationMessage, Resources.Upload, Resources.Cancel, button3Text);
            msgBox.ShowDialog();
            return msgBox.Result;
        }

        /// <summary>
        /// ダイアログで入力された備考とバージョンを返します。
        /// </summary>
        /// <param name="withVersion">バージョンを入力するかどうか</param>
        private static (MessageBoxResult, string notes, string version) ConfirmUploadKzd(bool withVersion)
        {
            // withVersion controls whether the dialog shows a version field.
            var uploadDialog = new UploadDialog(Resources.KzdUploadCheck, Resources.AskOkToUpload, withVersion);
            var result = uploadDialog.ShowDialog();
            // ShowDialog returns bool?, so only true counts as OK, and false or null becomes
            // Cancel. Notes and version are trimmed even when the dialog was cancelled.
            return ((result == true) ? MessageBoxResult.OK : MessageBoxResult.Cancel, 
                uploadDialog.Notes.Trim(), uploadDialog.Version.Trim());
        }

        private void RegisterViewCallback(ServiceInfo serviceAuthInfo)
        {
            // Null, from the register command or an empty list, becomes a blank ServiceInfo, so
            // the dialog always receives an object to fill.
            var serverInfoDialog = new ServerInfoDialog(ServerRepositoryService, serviceAuthInfo ?? new ServiceInfo());
            var result = serverInfoDialog.ShowDialog();
            // Only a true result means something was saved, so the list is reloaded just then.
            if (result == true)
            {
                LoadServices();
            }
        }

        private async Task UpdatePlanowDisplaySet(PlanowService service, ServiceInfo si)
        {
            // Planow sets get no synthetic "all" entry. If no set has the saved Id, or Id 0 when
            // none is saved, the selection becomes null and the tree is not built.
            DisplaySets = await service.Displaysets();
            // Planow has no multi-project sets, so this hides their picker.
            MultiProjectDisplaySets = null;
            // Assigning the selection triggers UpdateProjectTreeView through the setter. That is
            // what fetches the projects.
            SelectedDisplaySet = DisplaySets.FirstOrDefault(d => d.Id == (si.DisplaySetId ?? 0));
        }

        private async Task UpdatePregareDisplaySet(PregareService service, ServiceInfo si)
        {
            // Each set's name is built from up to three name parts by Join.
            var displaySets = (await service.Displaysets("project")).Select(d => new Displayset { Id = d.id, Name = Join(d.name, d.name2, d.name3) }).ToList();
            // Id 0 is inserted at the front as the "all projects" choice. A ServiceInfo with no
            // saved Id maps to it through the ?? 0 below.
            displaySets.Insert(0, new Displayset { Id = 0, Name = Resources.AllProjects });
            DisplaySets = displaySets;
            // Set before the multi-project list is loaded. This starts the project tree rebuild
            // while the second request is still pending.
            SelectedDisplaySet = DisplaySets.FirstOrDefault(d => d.Id == (si.DisplaySetId ?? 0));

            var multiProjectDisplaySets = (await service.Displaysets("multiproject")).Select(d => new Displayset { Id = d.id, Name = Join(d.name, d.name2, d.name3) }).ToList();
            multiProjectDisplaySets.Insert(0, new Displayset { Id = 0, Name = Resources.AllMultiProjects });
            MultiProjectDisplaySets = multiProjectDisplaySets;
            // Assigning the selection rebuilds slot 1 of the tree through
            // UpdateMultiProjectTreeView.
            SelectedMultiProjectDisplaySet = MultiProjectDisplaySets.FirstOrDefault(d => d.Id == (si.MultiProjectDisplaySetId ?? 0));
        }
        private static string Join(params string[] list)
            => string.Join(" >> ", list.Where(s => !string.IsNullOrWhiteSpace(s)).ToList());

        private async Task UpdateProjectTreeView(Displayset displaySet)
        {
            // A null selection, which happens when no set matched the saved Id, leaves the tree as
            // it is.
            if (displaySet == null)
                return;
            var id = displaySet.Id;
            // Copied once, so a service switch during the await below does not change which
            // service is used.
            var service = CurrentService;
            if (service == null)
                return;
            // The chosen Id is saved before fetching. A failed fetch still keeps the new choice
            // for the next time the service is opened.
            if (SelectedService != null)
            {
                SelectedService.DisplaySetId = id;
                ServerRepositoryService.UpdateService(SelectedService);
            }
            if (service is PlanowService ps)
            {
                await ps.FetchProjects(id);
                // Each project gets one DummyProject child, so every node starts with a single
                // placeholder entry under it.
                var ppList = ps.Projects.Select(
                    p => new PlanowProject
                    {
                        Id = p.Id,
                        Name = p.Name,
                        Code = "",
                        Target = p,
                        Children = new ObservableCollection<CockpitProject> { new DummyProject() },
                        PlanowService = ps,
                    });
                Projects = new ObservableCollection<CockpitProject>(ppList);
            }
            // Pregare replaces slot 0, which MakePregareProjectList created. Projects must already
            // hold that two-node list before this runs.
            if (service is PregareService pregareService)
            {
                var projectList = new PregareProjectListProject()
                {
                    Name = Resources.Project,
                    DisplaySetId = id,
                    PregareService = pregareService,
                    IsExpanded = false,
                };
                // The node is created collapsed and only expanded after it sits in Projects with
                // its placeholder child, so the switch from false to true happens on the instance
                // the tree shows.
                Projects[0] = projectList;
                projectList.Children = new ObservableCollection<CockpitProject> { new DummyProject() };
                projectList.IsExpanded = true;
            }
        }

        private void UpdateMultiProjectTreeView(Displayset displaySet)
        {
            if (displaySet == null)
                return;
            var id = displaySet.Id;
            if (SelectedMultiProjectDisplaySet != null && SelectedService != null)
            {
                // Saves the chosen multi-project Id to the connection, in the same way the project
                // set Id is saved.
                SelectedService.MultiProjectDisplaySetId = id;
                ServerRepositoryService.UpdateService(SelectedService);
            }
            if (CurrentService is PregareService pregareService)
            {
                // Slot 1 is the multi-project node from MakePregareProjectList. Planow services
                // are skipped, because they have no such node.
                Projects[1] = new MultiProjectListProject()
                {
                    Name = Resources.MultiProject,
                    DisplaySetId = id,
                    PregareService = pregareService,
                    IsExpanded = false,
                };
                Projects[1].Children = new ObservableCollection<CockpitProject> { new DummyProject() };
                Projects[1].IsExpanded = true;
            }
        }

        /// <summary>
        /// グループ一覧をwebブラウザで開く
        /// </summary>
        private void OpenServerInBrowserCallback(ServiceInfo serviceInfo)
        {
            // The URL comes from the saved connection, not from the open service, so this works
            // before any service is opened.
            var url = serviceInfo.GetProjectListUrl();
            System.Diagnostics.Process.Start(url);
        }


        /// <summary>
        /// サービスを開く
        /// </summary>
        private async Task OpenServiceCallback(ServiceInfo si)
        {
            // A connection without a user Id is sent to the registration dialog to be completed,
            // instead of being opened.
            if (string.IsNullOrEmpty(si.UserId))
            {
                RegisterViewCallback(si);
                return;
            }

            LoadingVisible = Visibility.Visible;
            ServiceListVisible = Visibility.Collapsed;
            ProjectTreeVisible = Visibility.Collapsed;
            // Set before authentication, so the display-set code below can save selections to this
            // ServiceInfo.
            SelectedService = si;

            try
            {
                if (si.ServerType == ServerType.PLANOW)
                {
                    // Each service gets this view model's view-only confirmation prompt and
                    // LaunchKouteizu as callbacks. Launching the editor and tracking it in
                    // RunningKouteizu happen through these callbacks.
                    PlanowService service = new(si,
                            ConfirmViewOnlyDownloadForPlanow,
                            LaunchKouteizu);
                    await service.Authenticate();
                    // Planow clears the tree here. It is rebuilt when UpdatePlanowDisplaySet
                    // selects a set.
                    Projects = null;
                    CurrentService = service;
                    await UpdatePlanowDisplaySet(service, si);
                }
                else if (si.ServerType == ServerType.PREGARE)
                {
                    PregareService service = new(si,
                            ConfirmViewOnlyDownloadForPregare,
                            LaunchKouteizu);
                    await service.Authenticate();
                    // Projects is filled with its two fixed nodes before CurrentService is set and
                    // before the display sets load. The tree updates need both: one writes into
                    // Projects[0] and [1], the other returns early while CurrentService is null.
                    Projects = MakePregareProjectList(service, si);
                    CurrentService = service;
                    await UpdatePregareDisplaySet(service, si);
                }
                else
                {
                    // Any other server type goes to the catch below and returns to the service
                    // list.
                    throw new Exception("Unknown ServerType: " + si.ServerType);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                // On failure the window returns to the service list, and the previous
                // CurrentService, if any, stays in place.
                LoadingVisible = Visibility.Hidden;
                ServiceListVisible = Visibility.Visible;
                ProjectTreeVisible = Visibility.Collapsed;
                return;
            }
            LoadingVisible = Visibility.Collapsed;
            ServiceListVisible = Visibility.Collapsed;
            ProjectTreeVisible = Visibility.Visible;
        }

        private async Task ReloadProjectListCallback(object unused)
        {
            LoadingVisible = Visibility.Visible;
            ServiceListVisible = Visibility.Collapsed;
            ProjectTreeVisible = Visibility.Collapsed;
            try
            {
                if (CurrentService is PlanowService ps)
                {
                    Projects = null;
                    // Assigning the same service again re-raises its change notification before
                    // the display sets are reloaded.
                    CurrentService = ps;
                    await UpdatePlanowDisplaySet(ps, SelectedService);
                }
                else if (CurrentService is PregareService pregareService)
                {
                    var si = SelectedService;
                    // Rebuilding the two fixed nodes first gives the display-set selections fresh
                    // slots to replace.
                    Projects = MakePregareProjectList(pregareService, si);
                    await UpdatePregareDisplaySet(pregareService, si);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                LoadingVisible = Visibility.Hidden;
                ServiceListVisible = Visibility.Visible;
                ProjectTreeVisible = Visibility.Collapsed;
                return;
            }
            // If CurrentService is neither type, nothing is reloaded and the tree view is simply
            // shown again.
            LoadingVisible = Visibility.Collapsed;
            ServiceListVisible = Visibility.Collapsed;
            ProjectTreeVisible = Visibility.Visible;
        }

        private static ObservableCollection<CockpitProject> MakePregareProjectList(
            PregareService service, ServiceInfo si)
        {
            // The order is fixed: index 0 is the project list and index 1 is the multi-project
            // list. UpdateProjectTreeView and UpdateMultiProjectTreeView write to those indexes.
            return new ObservableCollection<CockpitProject>
            {
                new PregareProjectListProject
                {
                    Name=Resources.Project, 
                    Children=new ObservableCollection<CockpitProject> {new DummyProject()},
                    DisplaySetId = si.DisplaySetId ?? 0,
                    PregareService = service,
                },
                new MultiProjectListProject
                {
                    Name = Resources.MultiProject,
                    Children = new ObservableCollection<CockpitProject> { new DummyProject() },
                    DisplaySetId = si.MultiProjectDisplaySetId ?? 0,
                    PregareService = service,
                }
            };
        }

        public static void FailedToUpload(Exception ex, string serviceTypeName)
        {
            // Logs the exception with its stack, but shows the user only the service type, not the
            // exception text.
            Log.Information(ex, "ERROR:");
            MessageBox.Show(
                string.Format(Resources.FailedToUpload, serviceTypeName), 
                Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Shows the error of a task that a setter or an expand cannot await.
        /// </summary>
        internal static async void ShowErrors(Task task)
        {
            try
            {
                // Awaiting here moves the exception into this method, where it can be caught. As
                // async void, the caller has already moved on and never sees the result.
                await task;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        public static void HandleException(Exception ex)
        {
            Log.Information(ex, "ERROR:");
            // The default text is the exception message plus the inner exception message on a new
            // line. The known types below replace it with a resource string.
            var message = ex.Message;
            if (ex.InnerException != null) { message += "\n"; message += ex.InnerException.Message; }
            switch (ex)
            {
                case BadRequestException be:
                    // The response body is read as JSON. A JSON null gives a null resp, which
                    // skips every branch and keeps the default text.
                    var resp = JsonSerializer.Deserialize<BadRequestResponse>(be.ResponseBody);
                    // Checks run in order and the first substring match wins. The last three known
                    // texts all map to the same "no bars found" message.
                    if (resp?.message?.Contains("no schedule") == true)
                    {
                        message = Resources.NoSchedulesRegistered;
                    }
                    else if (resp?.message?.Contains("No matching bars") == true)
                    {
                        message = Resources.NoBarsFound;
                    }
                    else if (resp?.message?.Contains("検索条件に合致するデータが見つかりません") == true)
                    {
                        message = Resources.NoBarsFound;
                    }
                    else if (resp?.message?.Contains("編集できるグループはありません") == true)
                    {
                        message = Resources.NoBarsFound;
                    }
                    else if (resp?.message != null)
                    {
                        // An unrecognised server message is shown after the generic 400 text. A
                        // response with no message keeps the exception text.
                        message = Resources.Error400 + "\n" + resp?.message;
                    }
                    break;
                case ForbiddenException fe:
                    message = Resources.Forbidden;
                    break;
                case UnauthorizedException ue:
                    message = Resources.Unauthorized;
                    break;
                case NotFoundException nfe:
                    message = Resources.NotFound;
                    break;
                case NoValidLicenseException nvle:
                    message = Resources.NoValidLicense;
                    break;

            }
            // Other exception types reach here with the default message from above.
            MessageBox.Show(message, Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void DeleteServiceCallback(ServiceInfo serviceAuthInfo)
        {
            // A null argument does nothing. The list is reloaded only when the removal prompt
            // answered Yes.
            if (serviceAuthInfo != null &&
                new ServiceInfoViewModel(ServerRepositoryService, serviceAuthInfo).RemoveService() == MessageBoxResult.Yes)
            {
                LoadServices();
            }
        }

        private void OpenProjectInBrowserCallback(CockpitProject project)
        {
            // A real project opens its own page through the current service. The two fixed Pregare
            // list nodes, which have no Target, open list pages from the saved connection instead.
            if (project.Target != null)
            {
                var url = CurrentService.GetProjectUrl(project.Target);
                System.Diagnostics.Process.Start(url);
            }
            else if (project is PregareProjectListProject)
            {
                System.Diagnostics.Process.Start(SelectedService.GetProjectListUrl());
            }
            else if (project is MultiProjectListProject)
            {
                System.Diagnostics.Process.Start(SelectedService.GetMultiProjectListUrl());
            }
        }

        private async Task OpenProjectCallback(CockpitProject project)
        {
            // Placeholder and list nodes have no Target. ProjectOpening blocks a second open while
            // one is still being processed.
            if (project.Target == null || ProjectOpening) return;

            if (RunningKouteizu != null)
            {
                // An existing editor must be uploaded or ended first, even a view-only one.
                if (!UploadOrKillUran(Resources.AskUploadWhenOpeningAnotherProject, true))
                {
                    return;
                }
            }
            var result = await Confirm(project);
            if (result == MessageBoxResult.Cancel)
                return;
            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                ProjectOpening = true;
                // Yes means the edit or check-out button was pressed. Any other non-cancel answer,
                // such as the view-only button, opens read-only.
                var isEditing = result == MessageBoxResult.Yes;
                await CurrentService.Process(project.Target, isEditing);
            }
            catch (NoScheduleException)
            {
                // The wait cursor is cleared before the dialog, so the prompt does not show a busy
                // cursor. finally clears it again on every path.
                Mouse.OverrideCursor = null;
                if (ConfirmCreateInitialSchedule())
                {
                    // Runs while ProjectOpening is still true, so the project cannot be opened
                    // again while the template dialog is open.
                    await CreateInitialSchedule(project);
                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                HandleException(ex);
            }
            finally
            {
                ProjectOpening = false;
                Mouse.OverrideCursor = null;
            }
        }

        private bool ConfirmCreateInitialSchedule()
        {
            var result = 
                Show(Resources.Confirmation, Resources.ConfirmCreateSchedule, Resources.CreateSchedule, Resources.Cancel);
            return result == MessageBoxResult.Yes;
        }

        private bool ConfirmViewOnlyDownloadForPlanow()
        {
            // Returns true only for Yes, which tells the service to continue with a view-only
            // download.
            var result = MessageBoxDialog.Show(
                Resources.UnderEditByAnotherUser,
                Resources.Confirmation, MessageBoxButton.YesNo, MessageBoxImage.Question);
            return result == MessageBoxResult.Yes;
        }

        private bool ConfirmViewOnlyDownloadForPregare(bool forbidden)
        {
            var result = MessageBoxDialog.Show(
                forbidden ?  Resources.ForbiddenAndAskViewOnly: Resources.CheckedOutByAnotherUser,
                Resources.Confirmation, MessageBoxButton.YesNo, MessageBoxImage.Question);
            return result == MessageBoxResult.Yes;
        }

        public async Task<MessageBoxResult> Confirm(CockpitProject project)
        {
            // The type order matters, because each branch casts Target to the matching model type.
            // Unknown types end at Cancel.
            if (project is DummyProject)
            {
                return MessageBoxResult.Cancel;
            }
            else if (project is PregareProject)
            {
                // The buttons map to Yes (check out), the Cancel result, and a third result for
                // view-only, which OpenProjectCallback treats as read-only.
                return Show(
                    Resources.CheckActiveEditor, Resources.AskCheckOutOrView,
                    Resources.CheckOut, Resources.Cancel, Resources.ViewOnly);
            }
            else if (project is MultiProject)
            {
                return Show(Resources.Download, Resources.AskDownload, Resources.Yes, Resources.No);
            }
            else if (project is PlanowProject)
            {
                var p = project.Target as ZalriTra.Cockpit.Models.PlanowProject;
                // Planow projects fetch fresh version info from the server, so rights are checked
                // at open time. Plan sets use the flags already on their Target.
                var version = await (CurrentService as PlanowService).GetVersionInfo(p);
                return ConfirmPlanow(version.Viewable, version.Editable);
            }
            else if (project is PlanowPlanSet)
            {
                var p = project.Target as ZalriTra.Cockpit.Models.PlanowPlanSet;
                return ConfirmPlanow(p.Viewable, p.Editable);
            }
            return MessageBoxResult.Cancel;
        }

        private MessageBoxResult ConfirmPlanow(bool viewable, bool editable)
        {
            // Editable takes priority. Viewable alone hides the first button by passing null, and
            // neither shows an info box and returns Cancel.
            if (editable)
            {
                return Show(
                        Resources.CheckActiveEditor, Resources.AskEditOrView,
                        Resources.Edit, Resources.Cancel, Resources.ViewOnly);
            }
            else if (viewable)
            {
                return Show(
                    Resources.CheckActiveEditor, Resources.AskReferenceDownload,
                    null, Resources.Cancel, Resources.ViewOnly);
            }
            else
            {
                MessageBoxDialog.Show(Resources.CannotDownload,
                    Resources.CheckActiveEditor, MessageBoxButton.OK, MessageBoxImage.None);
                return MessageBoxResult.Cancel;
            }
        }

        public static MessageBoxResult Show(string title, string message, string btnText1, string btnText2, string btnText3=null)
        {
            // Result holds whichever button closed the dialog. That is what Confirm and the other
            // prompts compare against.
            var msgBox = new MessageBoxDialog(title, message, btnText1, btnText2, btnText3);
            msgBox.ShowDialog();
            return msgBox.Result;
        }

        public async Task CreateInitialSchedule(CockpitProject project)
        {
            var dialog = new ScheduleTemplatesDialog(new ScheduleTemplatesViewModel(CurrentService as PregareService));
            var result = dialog.ShowDialog();
            // Template Id 0 counts as no template chosen, so a confirmed dialog without a choice
            // creates nothing.
            if (result == true && dialog.SelectedTemplateId != 0)
            {
                // Only reached from the NoScheduleException path of OpenProjectCallback. It uses
                // the Pregare service and the project's Target as a Pregare model.
                await (CurrentService as PregareService).CreateSchedule(project.Target as ZalriTra.Cockpit.Models.PregareProject, dialog.SelectedTemplateId);
            }
        }

        /// <returns>Kouteizu process, otherwise null</returns>
        public Process LaunchKouteizu(FileInfo kzdFile, object target, string projectName, bool isEditing)
        {
            // A null file launches nothing and leaves RunningKouteizu as it was. The null return
            // tells the calling service that no process was started.
            if (kzdFile == null) return null;
            (var process, var appWin) = ProcessUtil.LaunchKouteizu(kzdFile, UranWindow, isEditing);
            // Without this flag, Process does not raise Exited, and RunningKouteizu would never be
            // cleared when the editor closes.
            process.EnableRaisingEvents = true;
            process.Exited += (o, e) =>
            {
                // Exited is raised on a thread-pool thread, not the UI thread. Clearing
                // RunningKouteizu re-enables project opening without closing prompts. Only this
                // editor's record is cleared; a newer editor may already be registered.
                if (RunningKouteizu?.Process == process) RunningKouteizu = null;
                // The button flags derive from RunningKouteizu, so they are announced even when
                // this handler cleared nothing.
                NotifyPropertyChanged(nameof(UploadButtonEnabled));
                NotifyPropertyChanged(nameof(KillUranButtonEnabled));
                NotifyPropertyChanged(nameof(ServerListButtonEnabled));
            };
            // A new editor replaces any earlier record. Callers end the previous editor first
            // through UploadOrKillUran.
            RunningKouteizu = new()
            {
                Process = process,
                AppWin = appWin,
                KzdFile = kzdFile,
                Target = target,
                ProjectName = projectName,
                IsEditing = isEditing,
            };
            // The three button flags are computed properties, so they are announced here after the
            // new record is stored.
            NotifyPropertyChanged(nameof(UploadButtonEnabled));
            NotifyPropertyChanged(nameof(KillUranButtonEnabled));
            NotifyPropertyChanged(nameof(ServerListButtonEnabled));
            return process;
        }

        public void ResizeUran()
        {
            // A zero handle means no editor window was found at launch, so there is nothing to
            // resize.
            if (RunningKouteizu != null && RunningKouteizu.AppWin != IntPtr.Zero)
            {
                ProcessUtil.ResizeKouteizu(RunningKouteizu.AppWin, UranWindow);
            }
        }

    }
}
