namespace RALMETEC.Broker.Plugin.Model
{
    /// <summary>
    /// 配置类型参数
    /// </summary>
    public static class ConfigType
    {
        /// <summary>
        /// 双向报价规则
        /// </summary>
        public const string IDCBROKER_CLIENT_DEFAULT_RULE = "ralmetec_broker_client_default_rule";
        /// <summary>
        /// 报价栏数量
        /// </summary>
        public const string IDCBROKER_ORDER_FLOW = "ralmetec_broker_order_flow";
        /// <summary>
        /// 通知交易员crm联系人同步
        /// </summary>
        public const string IDCBROKER_CRM_CONTACT_SYNC_TO_CLIENT = "ralmetec_broker_crm_contact_sync_to_client";
        /// <summary>
        /// 通知交易员crm账户同步
        /// </summary>
        public const string IDCBROKER_CRM_ACCOUNT_SYNC_TO_CLIENT = "ralmetec_broker_crm_account_sync_to_client";
        /// <summary>
        /// 通知交易员crm机构同步
        /// </summary>
        public const string IDCBROKER_CRM_INST_SYNC_TO_CLIENT = "ralmetec_broker_crm_inst_sync_to_client";
        /// <summary>
        /// 通知交易员债券小面同步
        /// </summary>
        public const string BOND_SMALL_VIEW_SYNC_TO_CLIENT = "bond_small_view_sync_to_client";
        /// <summary> 价格核实bp </summary>
        public const string IDCBROKER_PRICECHECK_BP = "ralmetec_broker_pricecheck_bp";
        /// <summary> 价格核实时间 </summary>
        public const string IDCBROKER_PRICECHECK_TIME = "ralmetec_broker_pricecheck_time";
    }
}
