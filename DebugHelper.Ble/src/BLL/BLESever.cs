/*
 * Builds, shows and sends frames for the Bluetooth link on top of BaseSever. SendData(byte[])
 * writes raw bytes without waiting for a reply. The generic SendData encodes a typed payload and
 * wraps it in a 0x55 0xAA frame with the caller's version and command. It then posts a display
 * message and blocks in FrameHandler.SendWaitFrame for a reply. Both overloads report to the
 * display through Messenger under SendMessageId, using the resource text keyed by messageShowId.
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

namespace DebugHelper.Ble.BLL
{
    public class BLESever : BaseSever
    {
        /// <summary>
        /// 只发送数据
        /// </summary>
        public bool SendData(byte[] bytes)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                bareData = bytes,
                msg = SingletonInfo.GetInstance().globalresdic[messageShowId].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(msg, SendMessageId);

            // Sends the bytes once without waiting for an answer; the result comes straight from
            // DataHandler.SendNoWait.
            return DataHandler.SendNoWait(bytes, 1);
        }

        /// <summary>
        /// 等待数据返回
        /// </summary>
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, DPCmdInfo cmdInfo = null, string text = "", int receiveRetryTimes = 1, int retryInterval = 10)
        {
            // rsp stays at its default unless a reply arrives and TRsp is byte[], so callers that
            // ask for BaseRsp get default(BaseRsp).
            rsp = default(TRsp);
            try
            {
                byte[] reqBytes;
                // Payload encoding depends on TReq: a byte becomes one byte, byte[] is used as is,
                // a string is UTF-8, and any other type is JSON in UTF-8. For example,
                // SendData<byte, BaseRsp>(0x00, 1, ...) gives the payload 01.
                if (typeof(TReq) == typeof(Byte))
                {
                    reqBytes = new[] { Convert.ToByte(req) };
                }
                else if (typeof(TReq) == typeof(Byte[]))
                {
                    reqBytes = req as Byte[];
                }
                else if (typeof(TReq) == typeof(String))
                {
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(req.ToString());
                }
                else
                {
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
                }

                BLEDoorLockFrame reqFrame = new BLEDoorLockFrame()
                {
                    Header = new byte[] { 0x55, 0xAA },
                    Version = version,
                    CMD = new byte[] { cmd },
                    DataLength = reqBytes == null ? new byte[2] : CommunicationHelper.CalculateLength(reqBytes.Length, 2),
                    Data = reqBytes
                };

                // Has the same header, version and command byte as the request and is passed to
                // SendWaitFrame as the pattern for the reply.
                BLEDoorLockFrame rspFrame = new BLEDoorLockFrame()
                {
                    Header = new byte[] { 0x55, 0xAA },
                    Version = version,
                    CMD = new byte[] { cmd },
                };

                BLEFrameMsg msg = new BLEFrameMsg()
                {
                    Data = reqFrame,
                    state = DataState.Send,
                    timestamp = Function.Gettimestamp()
                };
                // Display text shows the DP id, name, type and value when cmdInfo carries a
                // FunctionCmd; otherwise it uses the caller's text, or the resource text when that
                // is empty.
                if (cmdInfo != null)
                {
                    if (cmdInfo.DpCmd?.FunctionCmd != null)
                    {
                        msg.msg = SingletonInfo.GetInstance().globalresdic[messageShowId].ToString()
                                + $"\r\ndpid: {cmdInfo.DpCmd.DataItem.Id}"
                                + $"\r\nname: {cmdInfo.DpCmd.DataItem.Name}"
                                + $"\r\ntype: {cmdInfo.DpCmd.DataItem.Property.Type}"
                                + $"\r\nvalue: {cmdInfo.PropertyShow}";
                    }
                    else
                    {
                        msg.msg = string.IsNullOrEmpty(text) ? SingletonInfo.GetInstance().globalresdic[messageShowId].ToString() : text;
                    }
                }
                else
                {
                    msg.msg = string.IsNullOrEmpty(text) ? SingletonInfo.GetInstance().globalresdic[messageShowId].ToString() : text;
                }
                Messenger.Default.Send(msg, SendMessageId);

                // receiveRetryTimes and retryInterval are passed on unchanged; a null getFrame
                // means no reply was received and the call returns false.
                FrameHandler.SendWaitFrame(reqFrame, rspFrame, out BLEDoorLockFrame getFrame, 1, receiveRetryTimes, retryInterval);
                if (getFrame == null)
                {
                    return false;
                }

                if (typeof(TRsp) == typeof(Byte[]))
                {
                    // The payload is cloned, so the caller gets its own array rather than the
                    // frame's.
                    rsp = (TRsp)getFrame.Data.Clone();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged under the MCU or cloud name according to IsMcuDebug, shown
                // to the user, and end in a false return.
                CommonPara.Log.Error($"{((IsMcuDebug == true) ? CommonPara.DebugMcuName : CommonPara.DebugCloudName)}-发送信息失败：{ex}");
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
            return false;
        }
    }
}
