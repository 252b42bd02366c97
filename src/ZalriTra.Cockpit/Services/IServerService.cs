/*
 * Contract for one server connection: identify it, authenticate, fetch project lists for an
 * optional display set, and open, upload or link a target record. The target is passed as object,
 * so each implementation checks its runtime type.
 */
using System.Threading.Tasks;

namespace ZalriTra.Cockpit.Services
{
    public interface IServerService
    {
        string Id { get; }

        string Name { get; }

        string ServiceURL { get; }

        string ServiceTypeName { get; }

        Task Authenticate();

        Task FetchProjects(int? displaysetSeq = null);
        Task FetchMultiProjects(int? displaysetSeq = null);

        Task Process(object target, bool edit);
        Task UploadKzd(object target, System.IO.FileInfo file, string notes, string version);

        string GetProjectUrl(object target);
    }
}
