namespace DebugHelper.Common.CommunicationService
{
    /// <summary>
    /// 各协议共用的命令字
    /// </summary>
    public enum GeneralCommand : byte
    {
        /// <summary>
        /// Same command byte in every protocol, so GateWayGroup starts at 0x02.
        /// </summary>
        QUERY_PRODUCT_INFO = 0x01,                  //查询产品信息
    }
}
