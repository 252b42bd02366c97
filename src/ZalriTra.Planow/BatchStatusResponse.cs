/*
 * Holds a batch status reply and reduces its status string to two flags: Running for "waiting" or
 * "executing", and Failed for "failed". Any other status leaves both false.
 */
using System;
using System.Collections.Generic;

namespace ZalriTra.Planow
{
    public class BatchResult
    {
        public int? errorCode;
        public List<string> messages { get; set; }
    }
    public class BatchStatusResponse
    {
        public int? batchId { get; set; }
        public string status { get; set; }

        public BatchResult result { get; set; }

        public Boolean Running => (this.status == "waiting" || this.status == "executing");

        public Boolean Failed => (this.status == "failed");

    }
}
