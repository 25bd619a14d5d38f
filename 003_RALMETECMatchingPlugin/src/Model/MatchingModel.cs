using System.Collections.Generic;

namespace RALMETEC.Matching.Plugin.Model
{
    /// <summary>
    /// Session（场次）
    /// </summary>
    public class MatchingModel
    {
        public string id { get; set; }
        /// <summary>
        /// 操作：0 新增 1 修改 2 撤销 3 终止 5 完成本轮撮合
        /// </summary>
        public string Action { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public int seq { get; set; }
        /// <summary>
        /// 可见的群发组id，逗号分隔
        /// </summary>
        public string groups { get; set; }
        public string status { get; set; }
        public string closeby { get; set; }
        /// <summary>
        /// yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string sessionfromtime { get; set; }
        public string sessiontotime { get; set; }
        /// <summary>
        /// 撮合截止时刻
        /// </summary>
        public string MatchingTime { get; set; }
        public List<Sessiondetail> sessiondetails { get; set; }
    }
}
