using Newtonsoft.Json;

namespace ComFunction.BleCom
{
    /// <summary>
    /// 测试强电机械 -> 请求
    /// </summary>
    class TestElectricMachineryReq
    {
        /// <summary>
        /// 进入测试，打开继电器(1)，断电，保持(2)，开启，关闭
        /// </summary>
        public enum RelayActionType
        {
            /// <summary>
            /// 测试
            /// </summary>
            Test = 0,
            /// <summary>
            /// 继电器打开
            /// </summary>
            Open1 = 1,
            /// <summary>
            /// 断电
            /// </summary>
            PowerOff = 2,
            /// <summary>
            /// 保持
            /// </summary>
            Keep = 3,
            /// <summary>
            /// 打开
            /// </summary>
            Open = 4,
            /// <summary>
            /// 关闭
            /// </summary>
            Close = 5
        }
    }
}
