// 手动下单中的一条报价(GoodsVolumeVo)就是推送价格中的 GoodsVolumePo
global using GoodsVolumeVo = RALMETEC.Broker.Plugin.Model.GoodsVolumePo;

namespace RALMETEC.Broker.Plugin.UI.Manual
{
    /// <summary>
    /// 价格列表中的一行；Vo 为该行的报价，空行为 null
    /// </summary>
    public class VolumeData
    {
        public GoodsVolumeVo Vo { get; set; }
    }
}
