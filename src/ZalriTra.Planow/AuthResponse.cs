/*
 * Hold the JSON replies that PlanowClient reads with JsonSerializer's default options. Those
 * options match keys case-sensitively, so each lowercase property name must equal its JSON key
 * exactly.
 */
namespace ZalriTra.Planow
{
    public class AuthResponse
    {
        public string id { get; set; }
        public string token { get; set; }
    }
    public class DisplaysetResponse
    {
        public int displaySetSeq { get; set; }
        public string name { get; set; }

    }
    public class ProjectResponse
    {
        public int id { get; set; }
        public string projectName { get; set; }
    }
    public class PlansetResponse
    {
        public int id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Defaults to true when the key is missing from the JSON.
        /// </summary>
        public bool viewable { get; set; } = true;
        public bool editable { get; set; } = true;
    }
    public class VersionResponse
    {
        public int id { get; set; }
        public string name { get; set; }
        public string summary { get; set; }
        public bool viewable { get; set; } = true;
        public bool editable { get; set; } = true;
    }
    public class ExclusiveEditResponse
    {
        public int mode { get; set; }
        public int editingId { get; set; }
        public string uuid { get; set; }

        /// <summary>
        /// Lets a caller write var (editingId, uuid) = response, which is the pair
        /// ExclusiveEditDownload takes.
        /// </summary>
        public void Deconstruct(out int editingId, out string uuid)
        {
            editingId = this.editingId;
            uuid = this.uuid;
        }
    }
    public class MessageResponse
    {
        public string message { get; set; }
    }
    public class UploadResponse
    {
        /// <summary>
        /// Nullable, so a missing or null batchId stays null.
        /// </summary>
        public int? batchId { get; set; }
        public int batchType { get; set; }
    }


}
