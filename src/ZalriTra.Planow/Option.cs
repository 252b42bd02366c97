/*
 * Maps each Api value to a fixed path under /api/v3 and appends it to a base URL. PlanowClient
 * builds every request address through GetApiUrl.
 */
using System;

namespace ZalriTra.Planow
{
    public enum Api
    {
        AUTHENTICATE,
        PROJECT_LIST,
        VERSION_LIST,
        PLANSET_LIST,
        REFERENCE_DOWNLOAD,
        EXCLUSIVE_EDIT,
        EXCLUSIVE_EDIT_DOWNLOAD,
        KZD_VERSION_UPLOAD,
        BATCH_STATUS,
        EXCLUSIVE_EDIT_CANCEL,
        DISPLAYSET, 
        USER_DISPLAYSET
    }

    [Serializable]
    public class Option
    {
        public Option(string url)
        {
            // Removes every trailing slash, so joining with a path that starts with '/' never
            // gives '//'. For example, a base ending in "server//" becomes "server". A null url
            // throws NullReferenceException.
            this.Url = url.TrimEnd('/');
        }

        public string GetApiUrl(Api api)
        {
            return this.Url + GetLevel3Api(api);
        }

        private string GetLevel3Api(Api api)
        {
            switch (api)
            {
                case Api.AUTHENTICATE: return "/api/v3/authenticate";
                case Api.PROJECT_LIST: return "/api/v3/projects";
                case Api.VERSION_LIST: return "/api/v3/versions";
                case Api.PLANSET_LIST: return "/api/v3/plansets";
                case Api.REFERENCE_DOWNLOAD: return "/api/v3/kzd";
                case Api.EXCLUSIVE_EDIT: return "/api/v3/exclusive-edit";
                case Api.EXCLUSIVE_EDIT_DOWNLOAD: return "/api/v3/exclusive-edit-download";
                case Api.KZD_VERSION_UPLOAD: return "/api/v3/kzd-version-upload";
                case Api.BATCH_STATUS: return "/api/v3/batch-status";
                case Api.EXCLUSIVE_EDIT_CANCEL: return "/api/v3/edit/cancel";
                case Api.DISPLAYSET: return "/api/v3/displaysets";
                case Api.USER_DISPLAYSET: return "/api/v3/user-displayset";
                // Reached only by a value outside the declared members, such as (Api)99, which
                // throws with "99" in the message.
                default: throw new Exception("unknown api: " + api.ToString());
            }
        }

        public string Url { get; }
    }
}
