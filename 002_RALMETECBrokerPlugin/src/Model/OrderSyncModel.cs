/*
 * Holds an ExecId with a status string and a failure reason string, all as settable properties.
 */
using System;

namespace RALMETEC.Broker.Plugin.Model
{
    public class OrderSyncModel
    {
        public String ExecId { get; set; }

        public string ProcessStatus { get; set; }
        
        public String FailedReason { get; set; }
    }
}
