/*
 * Reports the reserve-bridge state of one bridge order and deal. Each state is stored as a raw int
 * field, with a typed enum property reading and writing it. The overall state pairs bridgeState
 * with EBridgeState; the offer and bid states pair ofrState and bidState with BridgeState.
 */
namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    public class BridgeReserveState
    {
        /// <summary>
        /// 桥接单Id
        /// </summary>
        public string borderId;

        /// <summary>
        /// 成交单Id
        /// </summary>
        public string execId;

        /// <summary>
        /// 另一方是否已经预桥接
        /// </summary>
        public int bridgeState;

        /// <summary>
        /// 桥接状态
        /// </summary>
        public EBridgeState bridgeStateEnum
        {
            get
            {
                // The cast does no range check, so an int outside EBridgeState's named members
                // comes back as an unnamed enum value instead of failing.
                return (EBridgeState)this.bridgeState;
            }

            set
            {
                this.bridgeState = (int)value;
            }
        }

        /// <summary>
        /// 报价方桥接状态
        /// </summary>
        public int ofrState { get; set; }

        /// <summary>
        /// 应价方桥接状态
        /// </summary>
        public int bidState { get; set; }

        /// <summary>
        /// 报价方桥接状态
        /// </summary>
        public BridgeState OfrbridgeStateEnum
        {
            get
            {
                return (BridgeState)this.ofrState;
            }

            set
            {
                this.ofrState = (int)value;
            }
        }

        /// <summary>
        /// 应价方桥接状态
        /// </summary>
        public BridgeState BidbridgeStateEnum
        {
            get
            {
                return (BridgeState)this.bidState;
            }

            set
            {
                this.bidState = (int)value;
            }
        }
    }
}
