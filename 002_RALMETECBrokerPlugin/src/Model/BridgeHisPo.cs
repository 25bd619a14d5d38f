/*
 * Stores six state values as plain ints, each paired with an enum-typed property that casts to and
 * from that int, so both forms read and write the same storage. The operation type follows the
 * same pattern. The remaining fields are plain strings with no parsing.
 */
namespace RALMETEC.Broker.Plugin.Model
{
    public class BridgeHisPo
    {
        public string borderID { get; set; }

        public int beforeState;

        /// <summary>
        /// The cast never validates: an int with no matching EBridgeState member comes back as an
        /// unnamed enum value instead of throwing.
        /// </summary>
        public EBridgeState beforeStateEnum
        {
            get { return (EBridgeState)this.beforeState; }
            set { beforeState = (int)value; }
        }

        public int afterState;

        public EBridgeState afterStateEnum
        {
            get { return (EBridgeState)this.afterState; }
            set { afterState = (int)value; }
        }

        public int beforeBidState;

        public ECDBridgeState beforeBidStateEnum
        {
            get { return (ECDBridgeState)this.beforeBidState; }
            set { beforeBidState = (int)value; }
        }

        public int beforeOfrState;

        public ECDBridgeState beforeOfrStateEnum
        {
            get { return (ECDBridgeState)this.beforeOfrState; }
            set { beforeOfrState = (int)value; }
        }

        public int afterBidState;

        public ECDBridgeState afterBidStateEnum
        {
            get { return (ECDBridgeState)this.afterBidState; }
            set { afterBidState = (int)value; }
        }

        public int afterOfrState;

        public ECDBridgeState afterOfrStateEnum
        {
            get { return (ECDBridgeState)this.afterOfrState; }
            set { afterOfrState = (int)value; }
        }

        public int stateChangeRange;

        /// <summary>
        /// Wraps the public stateChangeRange field with no extra logic, so a write through either
        /// name lands in the same storage.
        /// </summary>
        public int StateChangeRange
        {
            get { return stateChangeRange; }
            set { stateChangeRange = value; }
        }

        public int operateType { get; set; }

        public EOperateType operateTypeEnum
        {
            get { return (EOperateType)this.operateType; }
            set { operateType = (int)value; }
        }

        public string operateMsg { get; set; }

        public string remark { get; set; }

        public string createBy { get; set; }

        /// <summary>
        /// Times are kept as strings, and no format is enforced here.
        /// </summary>
        public string createTime { get; set; }

        public string updateBy { get; set; }

        public string updateTime { get; set; }
    }
}
