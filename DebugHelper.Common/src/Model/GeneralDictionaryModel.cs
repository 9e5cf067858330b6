using Newtonsoft.Json;
using System.Collections.Generic;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 功能类型：创建
    /// 功    能：GeneralDictionaryModel
    /// </summary>
    public class GeneralDictionaryModel
    {
        /// <summary>
        /// 通知字典表
        /// </summary>
        [JsonProperty("noticeDic")]
        public List<DicModel> NoticeDic { get; set; }

        /// <summary>
        /// 管理员密码变更
        /// </summary>
        [JsonProperty("adminPwdManage")]
        public List<AdminPwdManageModel> AdminPwdManage { get; set; }

        /// <summary>
        /// 门显网络状态汇报字典表
        /// </summary>
        [JsonProperty("devNetStatus")]
        public List<DicModel> DevNetStatus { get; set; }

        /// <summary>
        /// 动态密码二次确认字典表
        /// </summary>
        [JsonProperty("dynamicPwdCheck")]
        public List<DicModel> DynamicPwdCheck { get; set; }
    }

    /// <summary>
    /// 功能类型：创建
    /// 功    能：DicModel
    /// </summary>
    public class DicModel
    {
        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// 十六进制编码
        /// </summary>
        [JsonProperty("decCode")]
        public string DecCode { get; set; }
    }

    /// <summary>
    /// 功能类型：创建
    /// 功    能：AdminPwdManageModel
    /// </summary>
    public class AdminPwdManageModel: DicModel
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        [JsonProperty("operation")]
        public List<DicModel> Operation { get; set; }
    }
}
