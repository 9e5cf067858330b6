/*
 * Adds the selection used when querying cached DPs to the base model. Its setter raises
 * PropertyChanged so a bound selector and the code stay in step.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;

namespace DebugHelper.WiFi.Model
{
    /// <summary>
    /// 低功耗MCU调试数据模型
    /// </summary>
    public class LowPowerMcuModel : BaseDataModel
    {
        /// <summary>
        /// 查询DP缓存时选择的类型：全部或所选DP
        /// </summary>
        public SelectType SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                RaisePropertyChanged(() => SelectedType);
            }
        }

        private SelectType _selectedType;
    }
}
