/*
 * Carries batches of cross-bridge orders grouped by institution and trader, and reduces a batch to
 * the form used for confirmation. BatchCrossBridgeModel holds quota counts, a priority and the
 * orders keyed in ProcessDetails. ConvertToConfirmModel copies the identity fields and keeps only
 * each order's ExecId. BatchCrossBridgeResponse returns a list of batches.
 */
using System.Collections.Generic;

namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class BatchCrossBridgeConfirmModel
    {
        public string BatchNumber { get; set; }

        public string InstId { get; set; }

        public string InstName { get; set; }

        public string InstTraderId { get; set; }

        public string InstTraderName { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null, so ConvertToConfirmModel can add ExecIds
        /// straight away.
        /// </summary>
        public List<string> ProcessDetails { get; set; } = new List<string> { };
    }

    public class BatchCrossBridgeModel
    {
        public string BatchNumber { get; set; }

        public string InstId { get; set; }

        public string InstName { get; set; }

        public string InstTraderId { get; set; }

        public string InstTraderName { get; set; }

        public int BridgeOrderQuota { get; set; }

        public int UsedOrderQuota { get; set; }

        public int ProcessOrderQuota { get; set; }

        public int Priority { get; set; }

        public Dictionary<string, BridgeOrderModel> ProcessDetails { get; set; } = new Dictionary<string, BridgeOrderModel> { };

        public List<CrossBridgeOrderInfo> BridgeOrderInfo { get; set; } = new List<CrossBridgeOrderInfo> { };

        /// <summary>
        /// 转换为确认实体模型
        /// </summary>
        public BatchCrossBridgeConfirmModel ConvertToConfirmModel() {
            var confirmModel = new BatchCrossBridgeConfirmModel {
                BatchNumber = BatchNumber,
                InstId = InstId,
                InstName = InstName,
                InstTraderId = InstTraderId,
                InstTraderName = InstTraderName,
            };

            // A null dictionary yields a confirm model with an empty ExecId list. Otherwise the
            // keys are dropped and one ExecId is added per entry.
            if (ProcessDetails != null) {
                foreach (var item in ProcessDetails) {
                    confirmModel.ProcessDetails.Add(item.Value.ExecId);
                }
            }

            return confirmModel;
        }
    }

    public class BatchCrossBridgeResponse : BaseReplyPo
    {
        /// <summary>
        /// Data is a field rather than a property and has no initializer, so it stays null unless
        /// set.
        /// </summary>
        public List<BatchCrossBridgeModel> Data;

        public int ExecutableOrderSize { get; set; }
    }
}
