namespace RALMETEC.Broker.Plugin.Model.CrossBridge
{
    /// <summary>
    /// Request for opening, changing or closing a bank connection channel. bridgeChangeType holds
    /// one of the codes listed below. bridgeId is left unset when applying for a new channel. The
    /// fee fields name the participant that pays, which may differ from the requesting bank.
    /// </summary>
    public class UserBridgeChangeRequestPo
    {
        /// <summary>
        /// 通道变更类型 R--申请开通C－－－变更OpenFirst--开通F－－－关闭
        /// </summary>
        public string bridgeChangeType;
        /// <summary>
        /// 通道ID，申请时不传
        /// </summary>
        public string bridgeId;
        /// <summary>
        /// 经纪公司ID
        /// </summary>
        public string brokerId;
        /// <summary>
        /// 经纪公司简称
        /// </summary>
        public string brokerName;
        /// <summary>
        /// 参与者银行Id
        /// </summary>
        public string bankId;
        /// <summary>
        /// 参与者银行简称
        /// </summary>
        public string bankName;
        /// <summary>
        /// 参与者机构Id
        /// </summary>
        public string bankAgentId;
        /// <summary>
        /// 参与者机构名称
        /// </summary>
        public string bankAgentName;
        /// <summary>
        /// 联系人
        /// </summary>
        public string contactType;
        /// <summary>
        /// 付费参与者行号
        /// </summary>
        public string feeBankId;
        /// <summary>
        /// 付费银行简称
        /// </summary>
        public string feeBankName;
        /// <summary>
        /// 付费参与者机构Id
        /// </summary>
        public string feeBankAgentId;
        /// <summary>
        /// 付费参与者机构名称
        /// </summary>
        public string feeBankAgentName;
        /// <summary>
        /// 申请渠道
        /// </summary>
        public string channel;
        /// <summary>
        /// 发送方向
        /// </summary>
        public string sendto;
        /// <summary>
        /// 备注
        /// </summary>
        public string remark;
    }
}
