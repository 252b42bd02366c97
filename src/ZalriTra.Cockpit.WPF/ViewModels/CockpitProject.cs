/*
 * Tree-node view models for the cockpit's project tree. CockpitProject holds the display fields
 * and a Children collection. Setting IsExpanded raises a change notification and then calls
 * OnExpanded, which the list nodes override to fetch their children through a service and swap in
 * a new Children collection. Each node's service property must be set before it is expanded, and
 * LazyLoaded turns true only after a load finishes.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using System;
using ZalriTra.Cockpit.Services;

namespace ZalriTra.Cockpit.WPF.ViewModels
{
    public class CockpitProject : BaseViewModel
    {
        private bool _isExpanded = false;
        public bool IsExpanded
        {
            get => _isExpanded;
            // Runs on every set, including collapsing and setting the same value; subclasses act
            // only when expanded is true.
            set
            {
                _isExpanded = value;
                NotifyPropertyChanged(nameof(IsExpanded));
                OnExpanded(value);
            }
        }
        public string Name { get; set; }
        public string Code { get; set; }
        public int Id { get; set; }
        private ObservableCollection<CockpitProject> _children;
        public ObservableCollection<CockpitProject> Children
        {
            get => _children;
            set
            {
                // Loaders replace the whole collection rather than adding items, so this
                // notification is what lets bindings see the new children.
                _children = value;
                NotifyPropertyChanged(nameof(Children));
            }
        }
        public object Target { get; set; }
        internal virtual void OnExpanded(bool expanded)
        {
        }
        /// <summary>
        /// By default a node can be browsed but cannot create; list nodes override these flags.
        /// </summary>
        public virtual bool CanBrowse { get => true; }
        public virtual bool CanCreateProject { get => false; }
        public virtual bool CanCreateMultiProject { get => false; }
    }
    public class DummyProject : CockpitProject
    {
        public DummyProject()
        {
            // Only Name is set; Children stays null and Id stays 0.
            Name = "Loading . . .";
        }
    }
    public class PlanowProject : CockpitProject
    {
        public bool LazyLoaded { get; set; }
        internal override void OnExpanded(bool expanded)
        {
            // Expanding starts the load and returns at once; a failure is shown by ShowErrors.
            // LazyLoaded is set only after a load finishes, so expanding again while one is still
            // running starts another load.
            if (expanded && !LazyLoaded) CockpitViewModel.ShowErrors(LoadPlanSets());
        }
        public PlanowService PlanowService { get; set; }
        public async Task LoadPlanSets()
        {
            // Target must hold a Models.PlanowProject, and the fetch is relied on to fill its
            // PlanSets, which are read just after.
            var planowProject = Target as Models.PlanowProject;
            await PlanowService.FetchPlanSets(planowProject);
            // A null PlanSets still becomes an empty collection, so the node shows no children.
            if (planowProject.PlanSets == null)
            {
                Children = new ObservableCollection<CockpitProject>();
            }
            else
            {
                // Each plan-set child gets an empty Code and keeps the fetched object as its
                // Target.
                Children = new ObservableCollection<CockpitProject>(
                    planowProject.PlanSets.Select(s => new PlanowPlanSet { Id = s.Id, Name = s.Name, Code = "", Target = s }
                ));
            }
            // If the fetch throws, this line is never reached and LazyLoaded stays false, so the
            // next expansion retries.
            LazyLoaded = true;
        }
    }
    public class PlanowPlanSet : CockpitProject
    {
    }
    public class PregareProject : CockpitProject
    {
    }
    public class MultiProject : CockpitProject
    {
    }
    public class PregareProjectListProject : CockpitProject
    {
        public int DisplaySetId { get; set; }
        public bool LazyLoaded { get; set; }
        public override bool CanCreateProject { get => true; }
        public override bool CanBrowse { get => false; }
        internal override void OnExpanded(bool expanded)
        {
            if (expanded && !LazyLoaded) CockpitViewModel.ShowErrors(LoadProjects(DisplaySetId));
        }
        public PregareService PregareService { get; set; }
        public async Task LoadProjects(int displaySetId)
        {
            // The projects are read from the service's Projects property after the await, not from
            // a return value.
            await PregareService.FetchProjects(displaySetId);
            var projects = PregareService.Projects;
            if (projects == null)
            {
                Children = new ObservableCollection<CockpitProject>();
            }
            else
            {
                // Each child keeps its model object as Target and copies Id, Name and Code from
                // it.
                Children = new ObservableCollection<CockpitProject>(
                    projects.Select(p => new PregareProject { Id = p.Id, Name = p.Name, Code = p.Code, Target = p }
                ));
            }
            LazyLoaded = true;
        }
    }
    public class MultiProjectListProject : CockpitProject
    {
        public int DisplaySetId { get; set; }
        public bool LazyLoaded { get; set; }
        public override bool CanCreateMultiProject { get => true; }
        public override bool CanBrowse { get => false; }
        internal override void OnExpanded(bool expanded)
        {
            if (expanded && !LazyLoaded) CockpitViewModel.ShowErrors(LoadMultiProjects(DisplaySetId));
        }
        public PregareService PregareService { get; set; }
        public async Task LoadMultiProjects(int displaySetId)
        {
            // Follows the same steps as LoadProjects, but reads the service's MultiProjects
            // property.
            await PregareService.FetchMultiProjects(displaySetId);
            var multiProjects = PregareService.MultiProjects;
            if (multiProjects == null)
            {
                Children = new ObservableCollection<CockpitProject>();
            }
            else
            {
                Children = new ObservableCollection<CockpitProject>(
                    multiProjects.Select(p => new MultiProject { Id = p.Id, Name = p.Name, Code = p.Code, Target = p }
                ));
            }
            // As in the other loaders, a failed fetch leaves this false so the load can run again.
            LazyLoaded = true;
        }
    }
}
