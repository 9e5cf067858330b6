/*
 * Sends one ZigBee frame to the MCU and reports whether a matching reply came back. The command
 * byte and payload become both a request frame and a match template. A copy of the request, with
 * DP details when they are given, is posted to the cloud message area before FrameHandler sends
 * the request and waits for the reply. Any exception is logged, shown to the user and returns
 * false.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using System;
using Tuya.Util;

namespace DebugHelper.ZigBee.BLL
{
    /// <summary>
    /// ZigBee门锁协议通信逻辑（模组端）：调试助手扮演模组，与真实MCU收发帧，发送的数据显示在云端消息区
    /// </summary>
    public class ZigbeeCloudDoorClockSever : Tuya.Module.CommunicationServer
    {
        /// <summary>
        /// 发送数据并等待同命令字、同序列号的应答帧（默认10*5*10ms）；唤醒帧在帧头前加7个0x00
        /// </summary>
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, byte[] serialNumber, DPCmdInfo cmdInfo = null, int receiveRetryTimes = 10, int retryInterval = 5, bool ActiveWakeUp = false)
        {
            rsp = default(TRsp);
            try
            {
                // 单字节或字节数组；null为无数据
                byte[] sendByte = typeof(TReq) == typeof(byte) ? new byte[] { Convert.ToByte(req) } : req as byte[];

                // DataLength is a two-byte field. It is two zero bytes when there is no payload;
                // otherwise it is the payload length from CalculateLength, so the wake-up prefix
                // is not counted.
                ZigbeeFrame sendFrame = new ZigbeeFrame()
                {
                    Header = ActiveWakeUp ? new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x55, 0xAA } : new byte[] { 0x55, 0xAA },
                    Version = version,
                    SerialNumber = serialNumber,
                    CMD = new byte[] { cmd },
                    DataLength = (sendByte == null) ? new byte[2] : CommunicationHelper.CalculateLength(sendByte.Length, 2),
                    Data = sendByte
                };
                // The reply is matched on header, version, serial number and command, and uses the
                // plain 55 AA header even after a wake-up send.
                ZigbeeFrame matchFrame = new ZigbeeFrame()
                {
                    Header = new byte[] { 0x55, 0xAA },
                    Version = version,
                    SerialNumber = serialNumber,
                    CMD = new byte[] { cmd }
                };

                ZigbeeFrameMsg zigbeeFrameMsg = new ZigbeeFrameMsg()
                {
                    Data = sendFrame,
                    state = DataState.Send,
                    timestamp = Function.Gettimestamp(),
                    msg = SingletonInfo.GetInstance().globalresdic["Message20"].ToString()
                };
                // Only DP commands that have a FunctionCmd get the dpid, name, type and shown
                // value appended.
                if (cmdInfo != null && cmdInfo.DpCmd?.FunctionCmd != null)
                {
                    zigbeeFrameMsg.msg += $"\r\ndpid: {cmdInfo.DpCmd.DataItem.Id}\r\nname: {cmdInfo.DpCmd.DataItem.Name}\r\ntype: {cmdInfo.DpCmd.DataItem.Property.Type}\r\nvalue: {cmdInfo.PropertyShow}";
                }
                // The copy is posted before sending, so it appears even when no reply comes or the
                // send throws.
                Messenger.Default.Send(zigbeeFrameMsg, MessengerCmd.ZigBeeCloudShowMsg);

                // The result is true only when rspFrame comes back non-null, meaning a frame
                // matching matchFrame arrived within the receive retries.
                FrameHandler.SendWaitFrame<ZigbeeFrame, ZigbeeFrame>(sendFrame, matchFrame, out ZigbeeFrame rspFrame, 1, receiveRetryTimes, retryInterval);
                return rspFrame != null;
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-向串口写入数据异常：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
            return false;
        }
    }
}
