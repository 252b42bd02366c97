/*
 * Exercises PlanowService against the server at Servers.PlanowUrl, with Editor standing in for the
 * embedded editor so that each test can read what was opened, under which title and in which mode.
 * Tests sign in as alice, bob or carol. Some tests hold edit locks until an editor process exits,
 * or upload a new file, and these tests wait on the editor process or poll with Editor.Eventually
 * before ending.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalriTra.ClientCommon.Exceptions;
using ZalriTra.Cockpit.Models;
using ZalriTra.Cockpit.Services;

namespace ZalriTra.Cockpit.Tests
{
    public class PlanowServiceTests
    {
        /// <summary>
        /// The password defaults to the user name plus "-pw". The view-only confirmation is always
        /// answered with the fixed confirmViewOnly value, and every launch is recorded by the given
        /// Editor.
        /// </summary>
        static PlanowService Planow(string user, Editor editor, bool confirmViewOnly = false, string password = null)
        {
            var info = new ServiceInfo { ServiceName = "Plant", ServiceURL = Servers.PlanowUrl, UserId = user, Password = password ?? user + "-pw", ServerType = ServerType.PLANOW };
            return new PlanowService(info, () => confirmViewOnly, editor.Launch);
        }

        /// <summary>
        /// Lists display set 1 before searching, and Single throws if no project, or more than one,
        /// has that name.
        /// </summary>
        static async Task<PlanowProject> SignInAndFind(PlanowService service, string projectName)
        {
            await service.Authenticate();
            await service.FetchProjects(1);
            return service.Projects.Single(p => p.Name == projectName);
        }

        [Fact]
        public async Task OpensAServiceWithTheUsersDisplaySet()
        {
            // FetchProjects with no argument lists the signed-in user's own display set, which for
            // bob holds only "Boiler house", while Displaysets returns every set.
            var service = Planow("bob", new Editor());
            await service.Authenticate();

            Assert.Equal(new[] { "Plant A", "Plant B" }, (await service.Displaysets()).Select(d => d.Name));
            await service.FetchProjects();
            Assert.Equal(new[] { "Boiler house" }, service.Projects.Select(p => p.Name));
        }

        [Fact]
        public async Task ChangingTheDisplaySetListsItsProjectsSortedByName()
        {
            var service = Planow("bob", new Editor());
            await service.Authenticate();

            // Display set 1 holds three projects, and the expected order is alphabetical by name.
            await service.FetchProjects(1);

            Assert.Equal(new[] { "Annex", "Boiler house", "Turbine hall" }, service.Projects.Select(p => p.Name));
        }

        [Fact]
        public async Task ExpandingAProjectListsThePlanSetsOfItsLatestVersion()
        {
            var service = Planow("alice", new Editor());
            var project = await SignInAndFind(service, "Turbine hall");

            // FetchPlanSets also records the version the plan sets came from: 111 for this
            // project, whose second plan set, "Cabling", is not editable.
            await service.FetchPlanSets(project);

            Assert.Equal(new[] { "Piping", "Cabling" }, project.PlanSets.Select(p => p.Name));
            Assert.False(project.PlanSets[1].Editable);
            Assert.Equal(111, project.VersionInfo.VersionId);
        }

        [Fact]
        public async Task AProjectWithoutVersionsHasNoPlanSetsAndOpensNothing()
        {
            var editor = new Editor();
            var service = Planow("alice", editor);
            var project = await SignInAndFind(service, "Annex");

            // With no versions, FetchPlanSets leaves PlanSets null instead of empty, and Process
            // on the project launches no editor.
            await service.FetchPlanSets(project);
            await service.Process(project, true);

            Assert.Null(project.PlanSets);
            Assert.Empty(editor.Launches);
        }

        [Fact]
        public async Task OpeningForEditLocksTheVersionUntilTheEditorExits()
        {
            var editor = new Editor();
            var alice = Planow("alice", editor);
            var project = await SignInAndFind(alice, "Boiler house");
            var bob = Planow("bob", new Editor());
            var bobsProject = await SignInAndFind(bob, "Boiler house");

            await alice.Process(project, true);

            var launch = editor.Launches.Single();
            Assert.True(launch.IsEditing);
            Assert.Equal("Boiler house", launch.Title);
            Assert.StartsWith("boiler", launch.Content);
            // While alice's editor runs, her lock makes bob's ExclusiveEdit attempt come back with
            // no downloaded file.
            Assert.Null((await bob.ExclusiveEdit(bobsProject, true)).downloaded);

            launch.Process.WaitForExit();
            // Once alice's editor has exited, bob retries for up to five seconds until a download
            // succeeds. Each attempt's editing is cancelled at once, so no retry leaves bob
            // holding a lock.
            await Editor.Eventually(async () =>
            {
                var (downloaded, editingId, edit) = await bob.ExclusiveEdit(bobsProject, true);
                await bob.CancelEditing(bobsProject, editingId, edit);
                return downloaded != null;
            });
        }

        [Fact]
        public async Task OpeningAPlanSetForViewDownloadsTheReferenceCopy()
        {
            var editor = new Editor();
            var alice = Planow("alice", editor);
            var project = await SignInAndFind(alice, "Turbine hall");
            await alice.FetchPlanSets(project);

            // Opening plan set 1 for view launches a non-editing session titled with the project
            // and plan set names joined by " - ".
            await alice.Process(project.PlanSets[1], false);

            var launch = editor.Launches.Single();
            Assert.False(launch.IsEditing);
            Assert.Equal("Turbine hall - Cabling", launch.Title);
            Assert.StartsWith("turbine v2", launch.Content);
        }

        [Fact]
        public async Task AnotherUsersLockOffersTheReferenceCopy()
        {
            var aliceEditor = new Editor();
            var alice = Planow("alice", aliceEditor);
            var project = await SignInAndFind(alice, "Turbine hall");
            await alice.FetchPlanSets(project);
            // Alice locks plan set 0 for edit, and her editor keeps running until the wait at the
            // end of this test.
            await alice.Process(project.PlanSets[0], true);
            var declinedEditor = new Editor();
            var declining = Planow("bob", declinedEditor);
            var bobEditor = new Editor();
            // Both services sign in as bob, and they differ only in how the view-only offer is
            // answered: declining gets false, bob gets true.
            var bob = Planow("bob", bobEditor, confirmViewOnly: true);

            await declining.Process(await SignInAndFind(declining, "Turbine hall"), true);
            await bob.Process(await SignInAndFind(bob, "Turbine hall"), true);

            // The declined offer launches nothing. The accepted one opens read-only the same
            // content that alice is editing.
            Assert.Empty(declinedEditor.Launches);
            var launch = bobEditor.Launches.Single();
            Assert.False(launch.IsEditing);
            Assert.Equal(aliceEditor.Launches.Single().Content, launch.Content);
            aliceEditor.Launches.Single().Process.WaitForExit();
        }

        [Fact]
        public async Task UploadWaitsForTheBatchAndTheNextDownloadHasTheFile()
        {
            var editor = new Editor();
            var alice = Planow("alice", editor);
            var project = await SignInAndFind(alice, "Turbine hall");
            await alice.Process(project, true);
            // Writes new text into the file alice's editor received. The edited text keeps the
            // prefix "turbine v2" that OpeningAPlanSetForViewDownloadsTheReferenceCopy checks.
            File.WriteAllText(editor.Launches[0].File.FullName, "turbine v2 edited");
            await alice.Process(alice.Projects.Single(p => p.Name == "Boiler house"), false);

            // UploadKzd must not return before the server has stored the upload, or the view
            // opened next would still show the old text.
            await alice.UploadKzd(project, editor.Launches[0].File, "new piping", "");
            await alice.Process(project, false);

            Assert.Equal("turbine v2 edited", editor.Launches.Last().Content);
            editor.Launches.First().Process.WaitForExit();
        }

        [Fact]
        public async Task AFailedBatchRaisesTheServersMessages()
        {
            var alice = Planow("alice", new Editor());
            var project = await SignInAndFind(alice, "Boiler house");
            // GetVersionInfo runs first, so UploadKzd has a version to upload against.
            await alice.GetVersionInfo(project);

            // An empty file fails on the server, and the server's message comes back as the
            // exception's Details.
            var error = await Assert.ThrowsAsync<KzdUploadFailedException>(() => alice.UploadKzd(project, Editor.TempFile(""), null, ""));

            Assert.Equal("The uploaded file is empty.", error.Details);
        }

        [Fact]
        public async Task AWrongEditingPairIsNotFoundAndLeavesTheFileAlone()
        {
            // Calls PlanowClient directly to reach ExclusiveEditDownload with an editing id and
            // uuid that match no lock.
            var client = new ZalriTra.Planow.PlanowClient(Servers.PlanowUrl);
            await client.Authenticate("alice", "alice-pw");
            var file = Editor.TempFile("kept");

            await Assert.ThrowsAsync<NotFoundException>(() => client.ExclusiveEditDownload(999, "no-such-uuid", null, file));

            // On NotFoundException the target file keeps its previous content.
            Assert.Equal("kept", File.ReadAllText(file.FullName));
        }

        [Fact]
        public async Task SignInFailuresRaiseTheirOwnExceptions()
        {
            // A wrong password raises UnauthorizedException, and a user without a license, carol,
            // raises NoValidLicenseException.
            await Assert.ThrowsAsync<UnauthorizedException>(() => Planow("alice", new Editor(), password: "wrong").Authenticate());
            await Assert.ThrowsAsync<NoValidLicenseException>(() => Planow("carol", new Editor()).Authenticate());
        }
    }
}
