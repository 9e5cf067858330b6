/*
 * Builds and sends ZigBee serial frames for door-lock MCU debugging, either as raw bytes or as
 * framed commands that wait for a matching reply. Before each send, a ZigbeeFrameMsg is posted
 * through the MVVM Light Messenger under ZigBeeMCUShowMsg so the UI can log it. The framed path
 * turns the request into a payload and wraps it with header, version, serial number, command and
 * length. It then hands that frame, together with a reply template, to the inherited FrameHandler.
 * The supportOtaFlag state, set through SetSupportFlag, is appended to command 1 payloads.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using Tuya.Util;


namespace DebugHelper.ZigBee.BLL
{
    /// <summary>
    /// ZigBee门锁协议通信逻辑，实现ZigBee的MCU调试的数据层和应用层通信，支持OTA升级标志位
    /// </summary>
    public class ZigbeeMcuDoorClockSever : Tuya.Module.CommunicationServer
    {
        /// <summary>
        /// OTA支持标识
        /// </summary>
        private int supportOtaFlag { get; set; } = 1;
        /// <summary>
        /// Stores the flag that is appended to later command 1 payloads; only its low byte is sent,
        /// so 256 goes out as 0.
        /// </summary>
        public void SetSupportFlag(int flag)
        {
            this.supportOtaFlag = flag;
        }
        /// <summary>
        /// 直接发送数据
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public bool SendData(byte[] bytes)
        {
            //通知UI界面更新 接收到的数据
            ZigbeeFrameMsg frameMsg = new ZigbeeFrameMsg()
            {
                bareData = bytes,
                msg = SingletonInfo.GetInstance().globalresdic["Message13"].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(frameMsg, MessengerCmd.ZigBeeMCUShowMsg);

            // The raw bytes go out unframed and without waiting for a reply, and the result is
            // whatever SendNoWait reports.
            return base.DataHandler.SendNoWait(bytes, 1);
        }

        /// <summary>
        /// 发送数据并等待应答帧
        /// 结果默认50*200=10s
        /// </summary>
        /// <typeparam name="TReq"></typeparam>
        /// <typeparam name="TRsp"></typeparam>
        /// <param name="cmd"></param>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <param name="version"></param>
        /// <param name="serialNumber"></param>
        /// <param name="cmdInfo"></param>
        /// <param name="receiveRetryTimes"></param>
        /// <param name="retryInterval"></param>
        /// <param name="ActiveWakeUp"></param>
        /// <returns></returns>
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, byte[] serialNumber, DPCmdInfo cmdInfo = null, int receiveRetryTimes = 10, int retryInterval = 5, bool ActiveWakeUp = false)
        {
            try
            {
                rsp = default(TRsp);
                byte[] sendByte;
                // A single byte becomes a one-byte payload and a byte array is used as given, with
                // no copy; neither case gets the OTA flag below.
                if (typeof(TReq) == typeof(byte))
                {
                    sendByte = new byte[] { Convert.ToByte(req) };
                }
                else if (typeof(TReq) == typeof(byte[]))
                {
                    sendByte = req as byte[];
                }
                else
                {
                    if (typeof(TReq) == typeof(string))
                    {
                        sendByte = req == null ? null : Encoding.UTF8.GetBytes(req.ToString());
                    }
                    else
                    {
                        sendByte = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
                    }

                    // Only string or JSON payloads of command 1 get the supportOtaFlag byte
                    // appended, so a 3-byte JSON body becomes 4 bytes and the length field then
                    // counts the extra byte.
                    if (cmd == 1)
                    {
                        var req_list = new List<byte>();
                        req_list.AddRange(sendByte);
                        req_list.Add((byte)supportOtaFlag);
                        sendByte = req_list.ToArray();
                    }
                }

                // With ActiveWakeUp set, seven 0x00 bytes precede the usual 0x55 0xAA header; the
                // length field comes from CommunicationHelper.CalculateLength with width 2, or is
                // two zero bytes when there is no payload.
                ZigbeeFrame sendFrame = new ZigbeeFrame()
                {
                    Header = ActiveWakeUp ? new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x55, 0xAA } : new byte[] { 0x55, 0xAA },
                    Version = version,
                    SerialNumber = serialNumber,
                    CMD = new byte[] { cmd },
                    DataLength = (sendByte == null) ? new byte[2] : CommunicationHelper.CalculateLength(sendByte.Length, 2),
                    Data = sendByte
                };

                // Template for the expected reply: it repeats header, version, serial number and
                // command but has no length or data, and its header is plain 0x55 0xAA even when
                // the sent frame carried the leading zeros.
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
                    timestamp = Function.Gettimestamp()
                };

                // Dp commands with a FunctionCmd get their id, name, type and shown value added to
                // the UI text; anything else shows only the localized resource string.
                if (cmdInfo != null && cmdInfo.DpCmd?.FunctionCmd != null)
                {
                    zigbeeFrameMsg.msg = $"{ SingletonInfo.GetInstance().globalresdic["Message13"].ToString()}\r\ndpid: {cmdInfo.DpCmd.DataItem.Id}\r\nname: {cmdInfo.DpCmd.DataItem.Name}\r\ntype: {cmdInfo.DpCmd.DataItem.Property.Type}\r\nvalue: {cmdInfo.PropertyShow}";
                }
                else
                {
                    zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["Message13"].ToString();
                }

                Messenger.Default.Send(zigbeeFrameMsg, MessengerCmd.ZigBeeMCUShowMsg);

                // The return value of SendWaitFrame is not used; success depends only on whether a
                // reply frame came back.
                base.FrameHandler.SendWaitFrame<ZigbeeFrame, ZigbeeFrame>(sendFrame, matchFrame, out ZigbeeFrame rspFrame, 1, receiveRetryTimes, retryInterval);

                if (rspFrame == null)
                {
                    return false;
                }

                // Only a byte[] response type receives data, as a copy of the reply's payload; for
                // any other TRsp the caller gets default even when true is returned.
                if (typeof(TRsp) == typeof(byte[]))
                {
                    rsp = (TRsp)rspFrame.Data.Clone();  //规定响应的帧数据为返回
                }
                return true;
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged, so serialization or send errors reach the
                // caller instead of turning into false.
                throw;
            }
        }
    }
}
