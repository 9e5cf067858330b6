/*
 * Lists the command byte values of the gateway serial protocol as a byte-backed enum, so a command
 * byte casts straight to a member and back. Query product info (0x01) lives in GeneralCommand,
 * which the protocols share.
 */
namespace DebugHelper.Common.CommunicationService
{
    /// <summary>
    /// 网关串口协议的命令字（模块侧发送与应答用的CMD）
    /// </summary>
    public enum GateWayGroup : byte
    {
        /// <summary>
        /// The values are the literal command bytes. Casting a byte that has no member here, such
        /// as 0x0D or 0x14, still succeeds and yields an unnamed value that equals no member.
        /// </summary>
        CMD_QUERY_WORK_MODE = 0x02,                 //查询工作模式
        CMD_QUERY_DEV_NET_STATUS = 0x03,            //上报网关配网状态
        CMD_RESET_WIFI = 0x04,                      //重置WIFI
        CMD_SET_MODE = 0x05,                        //网关状态切换
        CMD_ADD_SUB_DEV_CTRl = 0x06,                //允许子设备配网
        CMD_FORBID_SUB_DEV_CTRL = 0x07,             //关闭子设备配网
        CMD_ADD_SUB_DEV_RESLUT = 0x08,              //子设备加网结果
        CMD_DEL_SUB_DEV = 0x09,                     //删除子设备
        CMD_CHECK_SUB_DEV_HEARTBEAT = 0x0A,         //子设备心跳检查
        CMD_QUERY_SUB_DEV_STATUS = 0x0B,            //查询子设备状态
        CMD_RELAY_DATA = 0x0C,                      //命令下发
        CMD_GROUP_ADD_DEV = 0x0E,                   //将子设备添加到群组
        CMD_GROUP_DEL_DEV = 0x0F,                   //将子设备从群组中移除
        CMD_GREEN_TIME = 0x10,                      //获取绿色时间
        CMD_LOCAL_TIME = 0x11,                      //获取本地时间
        CMD_BATCH_ADD_SUB_DEV = 0x12,               //批量添加子设备
        CMD_GROUP_RESULT_ADD_SUB_DEV = 0x13,        //添加子设备的结果
        CMD_REPORT_FUNC_TEST = 0x15,                //功能测试
        CMD_RESTORE_FACTORY_SETTINGS = 0x18,        //上报移除状态
        CMD_LOCAL_DEL_SUB_DEV = 0x19,               //从本地删除子设备
        CMD_REPORT_CAN_SUBDEV_ADD_OR_DEL = 0x1A,    //可添加/删除子设备的状态
        CMD_GET_MEMORY_SIZE = 0x1B,                 //模块总内存
        CMD_REPORT_SUB_DEV_LIST = 0x1C,             //上报已添加的子设备列表
        /// <summary>
        /// The MCU upgrade commands (0x1D, 0x1E) and the sub-device ones (0x1F, 0x20) are paired
        /// start and file-transfer codes.
        /// </summary>
        CMD_START_UPGRADE = 0x1D,                   //MCU发起升级
        CMD_TRANS_MCU_FILE = 0x1E,                  //传输MCU文件
        CMD_START_SUB_UPGRADE = 0x1F,               //子设备发起升级
        CMD_TRANS_SUB_FILE = 0x20,                  //传输子设备升级文件
        CMD_QUERY_SUB_DEV_VER = 0x21,               //查询子设备版本
        CMD_PORT_CONF_NET = 0x23,                   //串口透传配网
        CMD_UPDATE_SUB_STATUS = 0x29,               //查询子设备DP状态
        CMD_UPDATE_SUBDEV_NET_STATUS = 0x2A,        //更新子设备网络状态
        CMD_GET_MAC = 0x2B,                         //获取MAC
        CMD_REPORT_RECORD_DP = 0x2C,                //上报带时间的DP点数据
        /// <summary>
        /// This is the only value above 0x2C; the members are not contiguous.
        /// </summary>
        CMD_UPDATE_GROUP_ADDRESS = 0x88,            //更新组播地址
    }
}
