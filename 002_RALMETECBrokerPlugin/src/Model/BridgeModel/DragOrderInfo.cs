/*
 * Serializable pairing of ExecId with Seq, both kept as strings.
 */
namespace RALMETEC.Broker.Plugin.Model.BridgeModel
{
    using System;

    [Serializable]
    public class DragOrderInfo
    {
        public string ExecId { get; set; }
        public string Seq { get; set; }
    }
}
