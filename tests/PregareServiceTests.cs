/*
 * Tests PregareService against a live server at Servers.PregareUrl: signing in, listing display
 * sets, projects and multi-projects, opening schedules for editing or viewing, creating a schedule
 * from a template, uploading files and rejecting a wrong password. Each service is built with a
 * view-offer callback and with an Editor's Launch as its launcher, so a test checks what the
 * service opened by reading that Editor's Launches. Authenticate runs before any fetch. Find
 * fetches the project list again before picking a project by name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalriTra.ClientCommon.Exceptions;
using ZalriTra.Cockpit.Models;
using ZalriTra.Cockpit.Services;

namespace ZalriTra.Cockpit.Tests
{
    public class PregareServiceTests
    {
        /// <summary>
        /// The view-only question records whether editing was forbidden and gets the answer given.
        /// </summary>
        static PregareService Pregare(string user, Editor editor, List<bool> asked = null, bool viewOnly = true, string password = null)
        {
            // The password defaults to the user name plus "-pw", so "dave" signs in with "dave-pw"
            // unless a test passes its own password.
            var info = new ServiceInfo { ServiceName = "Yard", ServiceURL = Servers.PregareUrl, UserId = user, Password = password ?? user + "-pw", ServerType = ServerType.PREGARE };
            // The callback adds its flag to asked when a list was given, and hands back viewOnly
            // as the answer to the view offer.
            return new PregareService(info, forbidden => { asked?.Add(forbidden); return viewOnly; }, editor.Launch);
        }

        /// <summary>
        /// Returns a service that is already authenticated, so callers can fetch straight away.
        /// </summary>
        static async Task<PregareService> SignIn(string user, Editor editor, List<bool> asked = null, bool viewOnly = true)
        {
            var service = Pregare(user, editor, asked, viewOnly);
            await service.Authenticate();
            return service;
        }

        /// <summary>
        /// Single throws unless exactly one fetched project has that name.
        /// </summary>
        static async Task<PregareProject> Find(PregareService service, string name)
        {
            await service.FetchProjects();
            return service.Projects.Single(p => p.Name == name);
        }

        [Fact]
        public async Task OpensAServiceWithItsDisplaySetsAndLists()
        {
            var service = await SignIn("dave", new Editor());

            Assert.Equal(new[] { "North", "South" }, (await service.Displaysets("project")).Select(d => d.name));
            Assert.Equal("Programmes", (await service.Displaysets("multiproject")).Single().name);
            await service.FetchProjects();
            Assert.Equal(3, service.Projects.Count);
            // The argument narrows the list from three projects to two, and Projects holds only
            // the latest fetch rather than adding to the earlier one.
            await service.FetchProjects(1);
            Assert.Equal(new[] { "P-21", "P-22" }, service.Projects.Select(p => p.Code));
            await service.FetchMultiProjects(3);
            Assert.Equal("Harbour", service.MultiProjects.Single().Name);
        }

        [Fact]
        public async Task ACheckedOutProjectOffersOthersAViewUntilTheEditorExits()
        {
            var editor = new Editor();
            var dave = await SignIn("dave", editor);
            var erinsEditor = new Editor();
            var asked = new List<bool>();
            var erin = await SignIn("erin", erinsEditor, asked);
            var waitingEditor = new Editor();
            // Signs in as erin a second time but declines the view offer, so this service keeps
            // asking to edit.
            var waiting = await SignIn("erin", waitingEditor, viewOnly: false);

            // dave checks the project out first, so erin's edit request finds it taken.
            await dave.Process(await Find(dave, "Dock crane"), true);
            await erin.Process(await Find(erin, "Dock crane"), true);

            Assert.True(editor.Launches.Single().IsEditing);
            // The offer arrives with the flag false, because erin may edit but the project is
            // checked out, and her editor then opens read-only.
            Assert.Equal(new[] { false }, asked);
            Assert.False(erinsEditor.Launches.Single().IsEditing);
            Assert.Equal(editor.Launches.Single().Content, erinsEditor.Launches.Single().Content);
            // Waiting for dave's editor to exit ends his editing session; the step given to
            // Eventually calls Process again and reports whether the waiting service has launched
            // an editor for editing.
            editor.Launches.Single().Process.WaitForExit();
            var project = await Find(waiting, "Dock crane");
            await Editor.Eventually(async () =>
            {
                await waiting.Process(project, true);
                return waitingEditor.Launches.Any(l => l.IsEditing);
            });
        }

        [Fact]
        public async Task OpeningForViewDownloadsTheLatestSchedule()
        {
            var editor = new Editor();
            var erin = await SignIn("erin", editor);

            // Passing false asks for a view, so no offer is made and no check-out happens.
            await erin.Process(await Find(erin, "Warehouse"), false);

            Assert.False(editor.Launches.Single().IsEditing);
            Assert.StartsWith("warehouse", editor.Launches.Single().Content);
        }

        [Fact]
        public async Task AUserWhoMayNotEditIsOfferedAView()
        {
            var editor = new Editor();
            var asked = new List<bool>();
            var erin = await SignIn("erin", editor, asked);

            await erin.Process(await Find(erin, "Warehouse"), true);

            // Here the flag is true, because erin may not edit Warehouse at all.
            Assert.Equal(new[] { true }, asked);
            Assert.False(editor.Launches.Single().IsEditing);
        }

        [Fact]
        public async Task AProjectWithoutScheduleIsCreatedFromATemplateAndCheckedOut()
        {
            var editor = new Editor();
            var dave = await SignIn("dave", editor);
            var project = await Find(dave, "Quay wall");

            // A project with no schedule cannot be processed. CreateSchedule with a template id
            // starts the schedule from the template text and opens it for editing.
            await Assert.ThrowsAsync<NoScheduleException>(() => dave.Process(project, true));
            var template = (await dave.FetchScheduleTemplates()).Single();
            Assert.Equal(("Standard", "1.0"), (template.Name, template.Version));
            await dave.CreateSchedule(project, template.Id);

            var launch = editor.Launches.Single();
            Assert.True(launch.IsEditing);
            Assert.Equal("template standard", launch.Content);
            launch.Process.WaitForExit();
        }

        [Fact]
        public async Task UploadedFilesAreWhatTheNextDownloadReturns()
        {
            var editor = new Editor();
            var dave = await SignIn("dave", editor);
            var project = await Find(dave, "Warehouse");
            await dave.FetchMultiProjects();
            var multiProject = dave.MultiProjects.Single(p => p.Name == "Inland");

            await dave.Process(project, true);
            // Overwrites the downloaded file in place, so the upload below sends the edited text.
            File.WriteAllText(editor.Launches[0].File.FullName, "warehouse r2");
            await dave.Process(multiProject, true);
            // The project upload passes a name and a version, while the multi-project upload
            // passes null for both.
            await dave.UploadKzd(project, editor.Launches[0].File, "roof", "2.0");
            await dave.UploadKzd(multiProject, Editor.TempFile("inland r2"), null, null);
            await dave.Process(project, false);
            await dave.Process(multiProject, true);

            // The first two launches show the original texts and the last two show the uploaded
            // ones, so each download returns the latest upload.
            Assert.Equal(new[] { "warehouse r1", "inland r1", "warehouse r2", "inland r2" }, editor.Launches.Select(l => l.Content));
            editor.Launches.First().Process.WaitForExit();
        }

        [Fact]
        public async Task AWrongPasswordIsUnauthorizedAndBorrowsNoOtherSignIn()
        {
            await SignIn("erin", new Editor());
            var service = Pregare("dave", new Editor(), password: "wrong");

            // erin is signed in on another service, yet dave's fetch still fails, so a failed
            // sign-in does not fall back on another user's session.
            await Assert.ThrowsAsync<UnauthorizedException>(() => service.Authenticate());
            await Assert.ThrowsAsync<UnauthorizedException>(() => service.FetchProjects());
        }
    }
}
