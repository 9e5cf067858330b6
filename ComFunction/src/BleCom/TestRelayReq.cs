using Newtonsoft.Json;

namespace ComFunction.BleCom
{
    /// <summary>
    /// 测试继电器 -> 请求
    /// </summary>
    class TestRelayReq
    {
        /// <summary>
        /// 进入测试，打开继电器，断电
        /// </summary>
        public enum RelayActionType
        {
            /// <summary>
            /// 关闭继电器
            /// </summary>
            Test = 0,
            /// <summary>
            /// 打开继电器
            /// </summary>
            Open = 1,
            /// <summary>
            /// 断电继电器
            /// </summary>
            PowerOff = 2,
        }
    }
}
