/*
 * Loads the schedule templates from a PregareService into a bindable list. FetchScheduleTemplates
 * assigns the awaited result to ScheduleTemplates, whose setter raises PropertyChanged so a bound
 * view refreshes. A failure goes to CockpitViewModel.HandleException instead of faulting the
 * returned task, and the previous list stays in place.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalriTra.Cockpit.Models;
using ZalriTra.Cockpit.Services;

namespace ZalriTra.Cockpit.WPF.ViewModels
{
    /// <summary>
    /// The templates a first schedule of a Pregare project can be created from.
    /// </summary>
    public class ScheduleTemplatesViewModel : BaseViewModel
    {
        private readonly PregareService pregareService;
        private List<PregareScheduleTemplate> _scheduleTemplates;

        public ScheduleTemplatesViewModel(PregareService pregareService)
        {
            this.pregareService = pregareService;
        }

        public List<PregareScheduleTemplate> ScheduleTemplates
        {
            get => _scheduleTemplates;
            set
            {
                // The setter notifies even when the same list is assigned again. Adding to or
                // removing from the list raises nothing, because List<T> does not report its
                // changes.
                _scheduleTemplates = value;
                NotifyPropertyChanged();
            }
        }

        public async Task FetchScheduleTemplates()
        {
            try
            {
                ScheduleTemplates = await pregareService.FetchScheduleTemplates();
            }
            catch (Exception ex)
            {
                CockpitViewModel.HandleException(ex);
            }
        }
    }
}
