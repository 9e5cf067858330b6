/*
 * Sends frames to the door lock MCU through the handlers of the base CommunicationServer and posts
 * each outgoing message to the "BLEDoorLockMCUShowMsg" messenger channel for display. One overload
 * writes raw bytes without waiting. The generic overload turns the request into bytes, wraps them
 * in a 55 AA frame with version, command and length, and waits for a reply frame with the same
 * header, version and command. Errors are logged and shown, and the method returns false.
 */
using DebugHelper.Common;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using Tuya.Module;

namespace DebugHelper.Ble.BLL
{
    public class BLEDoorLockMCUSever : CommunicationServer
    {
        /// <summary>
        /// 发送数据，一发不等待
        /// </summary>
        /// <param name="bytes">数据</param>
        public bool SendData(byte[] bytes)
        {
            BLEFrameMsg msgInfo = new BLEFrameMsg
            {
                bareData = bytes,
                msg = SingletonInfo.GetInstance().globalresdic["Message13"].ToString(),
                state = DebugHelper.Common.Enum.DataState.Send,
                timestamp = Function.Gettimestamp()
            };

            Messenger.Default.Send(msgInfo, "BLEDoorLockMCUShowMsg");

            // Returns the handler's own result; only the send is attempted, and no reply is read.
            return this.DataHandler.SendNoWait(bytes, 1);
        }

        /// <summary>
        /// 发送数据并接收数据
        /// </summary>
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp,byte[] version, DPCmdInfo cmdInfo = null, int receiveRetryTimes = 10, int retryInterval = 5)
        {
            // rsp is reset first, so every path that returns false leaves it at its default.
            rsp = default(TRsp);

            try
            {
                byte[] dat = null;
                // Request conversion: a byte becomes a one-byte array, a byte array is used as is,
                // a string is UTF-8 encoded, and any other object is serialized to JSON and then
                // UTF-8 encoded. A null request gives no data.
                if (typeof(TReq) == typeof(byte))
                    dat = new byte[] { Convert.ToByte(req) };
                else if (typeof(TReq) == typeof(byte[]))
                    dat = req as byte[];
                else if (typeof(TReq) == typeof(string))
                    dat = req == null ? null : System.Text.Encoding.UTF8.GetBytes(req.ToString());
                else
                    dat = req == null ? null : System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));

                BLEDoorLockFrame reqFrame = new BLEDoorLockFrame
                {
                    Header = new byte[2] { 0x55, 0xAA },
                    Version = version,
                    CMD = new byte[1] { cmd },
                    DataLength = dat == null ? new byte[2] : Tuya.Util.CommunicationHelper.CalculateLength(dat.Length, 2),
                    Data = dat
                };

                // Template for matching the reply: no length or data is set, so a reply is
                // recognized by header, version and command alone.
                BLEDoorLockFrame expectFrame = new BLEDoorLockFrame
                {
                    Header = new byte[2] { 0x55, 0xAA },
                    Version = version,
                    CMD = new byte[1] { cmd }
                };

                // When dp command details are present, the shown text adds dpid, name, type and
                // value; otherwise only the generic send text is shown.
                if (cmdInfo != null && cmdInfo.DpCmd?.FunctionCmd != null)
                {
                    BLEFrameMsg msgInfo1 = new BLEFrameMsg
                    {
                        Data = reqFrame,
                        msg = SingletonInfo.GetInstance().globalresdic["Message13"].ToString() + "\r\ndpid: " + cmdInfo.DpCmd.DataItem.Id +
                        "\r\nname: " + cmdInfo.DpCmd.DataItem.Name + "\r\ntype: " + cmdInfo.DpCmd.DataItem.Property.Type + "\r\nvalue: " + cmdInfo.PropertyShow,
                        state = DebugHelper.Common.Enum.DataState.Send,
                        timestamp = Function.Gettimestamp()
                    };

                    Messenger.Default.Send(msgInfo1, "BLEDoorLockMCUShowMsg");
                }
                else
                {
                    BLEFrameMsg msgInfo2 = new BLEFrameMsg
                    {
                        Data = reqFrame,
                        msg = SingletonInfo.GetInstance().globalresdic["Message13"].ToString(),
                        state = DebugHelper.Common.Enum.DataState.Send,
                        timestamp = Function.Gettimestamp()
                    };

                    Messenger.Default.Send(msgInfo2, "BLEDoorLockMCUShowMsg");
                }

                BLEDoorLockFrame fRsp;
                // The retry count and interval are passed straight through to the frame handler.
                this.FrameHandler.SendWaitFrame(reqFrame, expectFrame, out fRsp, 1, receiveRetryTimes, retryInterval);

                // No matching reply within the retries gives false.
                if (fRsp == null)
                    return false;

                // Only a byte[] response type is filled, with a copy of the reply data; any other
                // TRsp stays default even though true is returned.
                if (typeof(TRsp) == typeof(byte[]))
                    rsp = (TRsp)fRsp.Data.Clone();

                return true;
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error("蓝牙门锁MCU调试助手-发送信息失败：" + ex.ToString());
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }

            return false;
        }
    }
}
