/*
 * Sends ZigBee frames through the inherited BaseSever handlers, either raw or wrapped in a 0x55
 * 0xAA frame that waits for a reply with the same version, serial number and command. Each send is
 * first announced to the UI through the Messenger under the inherited SendMessageId, with text
 * looked up by messageShowId in the global resource dictionary. Unlike the door-lock server, it
 * never adds an OTA flag or leading zeros. It turns exceptions into a log entry, a UI message and
 * a false result.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Text;
using Tuya.Util;

namespace DebugHelper.ZigBee.BLL
{
    public class ZigBeeSever : BaseSever
    {
        #region 发送数据相关操作

        /// <summary>
        /// Raw bytes are shown as bareData and sent unframed, without waiting for a reply.
        /// </summary>
        public bool SendData(byte[] bytes)
        {
            //通知UI界面更新 接收到的数据
            ZigbeeFrameMsg frameMsg = new ZigbeeFrameMsg()
            {
                bareData = bytes,
                msg = SingletonInfo.GetInstance().globalresdic[messageShowId].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(frameMsg, SendMessageId);

            return DataHandler.SendNoWait(bytes, 1);
        }

        /// <summary>
        ///     发送数据并等待应答帧
        ///     结果默认50*200=10s
        /// </summary>
        /// <typeparam name="TReq"></typeparam>
        /// <typeparam name="TRsp"></typeparam>
        /// <param name="cmd"></param>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <param name="version"></param>
        /// <param name="serialNumber"></param>
        /// <param name="receiveRetryTimes"></param>
        /// <param name="retryInterval"></param>
        /// <returns></returns>
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, byte[] serialNumber, DPCmdInfo cmdInfo = null, int receiveRetryTimes = 10, int retryInterval = 5)
        {
            // Assigned before the try so the out parameter is also set on the exception path.
            rsp = default(TRsp);

            try
            {
                byte[] sendByte;
                // Payload choice: a byte as one byte, a byte[] unchanged, a string as UTF-8,
                // anything else as UTF-8 JSON; a null string or object gives no payload.
                if (typeof(TReq) == typeof(byte))
                {
                    sendByte = new byte[] { Convert.ToByte(req) };
                }
                else if (typeof(TReq) == typeof(byte[]))
                {
                    sendByte = req as byte[];
                }
                else if (typeof(TReq) == typeof(string))
                {
                    sendByte = req == null ? null : Encoding.UTF8.GetBytes(req.ToString());
                }
                else
                {
                    sendByte = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
                }

                // A null payload gets a two-byte zero length; otherwise
                // CommunicationHelper.CalculateLength builds a 2-byte field from the payload
                // length.
                ZigbeeFrame sendFrame = new ZigbeeFrame()
                {
                    Header = new byte[] { 0x55, 0xAA },
                    Version = version,
                    SerialNumber = serialNumber,
                    CMD = new byte[] { cmd },
                    DataLength = (sendByte == null) ? new byte[2] : CommunicationHelper.CalculateLength(sendByte.Length, 2),
                    Data = sendByte
                };

                // Reply template without data, handed to SendWaitFrame as the pattern for the
                // expected answer.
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

                if (cmdInfo != null && cmdInfo.DpCmd?.FunctionCmd != null)
                {
                    zigbeeFrameMsg.msg = $"{ SingletonInfo.GetInstance().globalresdic[messageShowId].ToString()}\r\ndpid: {cmdInfo.DpCmd.DataItem.Id}\r\nname: {cmdInfo.DpCmd.DataItem.Name}\r\ntype: {cmdInfo.DpCmd.DataItem.Property.Type}\r\nvalue: {cmdInfo.PropertyShow}";
                }
                else
                {
                    zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic[messageShowId].ToString();
                }

                Messenger.Default.Send(zigbeeFrameMsg, SendMessageId);

                // Waits using receiveRetryTimes and retryInterval; the method's own result is
                // ignored, and only rspFrame decides success.
                FrameHandler.SendWaitFrame<ZigbeeFrame, ZigbeeFrame>(sendFrame, matchFrame, out ZigbeeFrame rspFrame, 1, receiveRetryTimes, retryInterval);

                if (rspFrame == null)
                {
                    return false;
                }

                // Only a TRsp of byte[] is filled, with a clone of the reply payload, so the
                // caller cannot change the frame's array.
                if (typeof(TRsp) == typeof(byte[]))
                {
                    rsp = (TRsp)rspFrame.Data.Clone();  //规定响应的帧数据为返回
                }
                return true;
            }
            catch (Exception ex)
            {
                // The log prefix names the MCU or cloud debugger depending on IsMcuDebug; the
                // message text also goes to the common UI message channel, and the method then
                // falls through to return false.
                CommonPara.Log.Error((IsMcuDebug ? CommonPara.DebugMcuName : CommonPara.DebugCloudName) + "-向串口写入数据异常：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
            return false;
        }

        #endregion
    }
}
