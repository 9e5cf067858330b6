/*
 * Builds BLE door-lock frames with the 0x55 0xAA header and posts each outgoing frame to the
 * display log via Messenger under the "BLEDoorLockCloudShowMsg" token. It then passes the bytes to
 * the inherited handlers. The raw overload forwards an already-framed byte array without waiting.
 * The generic overload encodes a request according to its type, sends it and waits for a reply
 * frame. Both overloads take the log text "BLE_ModelReply" from the shared resource dictionary.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.Ble.BLL
{
    /// <summary>
    /// BLE门锁协议功能：
    /// </summary>
    public class BLEDoorLockCloudSever : CommunicationServer
    {
        #region Command/Response

        /// <summary>
        /// 发送余数据
        /// </summary>
        public bool SendData(byte[] bytes)
        {

            // This frame is built only for the log, and the raw bytes are sent unchanged. Bytes
            // 2-5 hold the version, command and length, and the data runs from byte 6 up to the
            // final byte. A 9-byte input yields bytes 6-7 as data, so the input needs at least 7
            // bytes.
            var send = new BLEDoorLockFrame
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { bytes[2] },
                CMD = new byte[] { bytes[3] },
                DataLength = new byte[] { bytes[4], bytes[5] },
                Data = bytes.Skip(6).Take(bytes.Length - 7).ToArray(),
            };
            BLEFrameMsg showMsg = new BLEFrameMsg()
            {
                Data = send,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_ModelReply"].ToString(),
                state = Common.Enum.DataState.Send,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send<BLEFrameMsg>(showMsg, "BLEDoorLockCloudShowMsg");
            // Sends on channel 1 without waiting for any reply.
            return DataHandler.SendNoWait(bytes, 1);
        }
        /// <summary>
        ///  发送数据，具体设备自行定义请求与应答的结构
        /// </summary>
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, Common.Model.DPCmdInfo cmdInfo = null, int receiveRetryTimes = 10, int retryInterval = 5)
        {
            try
            {
                // rsp must be assigned before any return because it is an out parameter.
                rsp = default(TRsp);
                byte[] bytes;
                // A byte becomes one byte, a byte[] is used as is, a string is UTF-8 encoded, and
                // any other type is JSON-serialized and then UTF-8 encoded.
                if (typeof (TReq) == typeof(byte))
                {
                    bytes = new byte[1] { Convert.ToByte(req) };
                }
                else if (typeof (TReq) == typeof (byte[]))
                {
                    bytes = req as byte[];
                }
                else if (typeof (TReq) == typeof (String))
                {
                    bytes = req == null ? null : Encoding.UTF8.GetBytes(req.ToString());
                }
                else
                {
                    bytes = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
                }

                // A null payload gets a two-byte zero length.
                var send = new BLEDoorLockFrame
                {
                    Header = new byte[] { 0x55, 0xAA },
                    Version = version,
                    CMD = new byte[] { cmd },
                    DataLength = bytes == null ? new byte[2] : CommunicationHelper.CalculateLength(bytes.Length, 2),
                    Data = bytes,
                };

                // This frame has the same header, version and command, and is given to
                // SendWaitFrame as the expected reply.
                var receive = new BLEDoorLockFrame
                {
                    Header = new byte[] { 0x55, 0xAA },
                    Version = version,
                    CMD = new byte[] { cmd },
                };

                BLEFrameMsg showMsg = new BLEFrameMsg()
                {
                    Data = send,
                    state = Common.Enum.DataState.Send,
                    timestamp = Function.Gettimestamp()
                };
                // Adds the data point's id, name, type and shown value to the log only when the
                // command info has a function command.
                if (cmdInfo != null && cmdInfo.DpCmd?.FunctionCmd != null)
                {
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["BLE_ModelReply"].ToString() +
                    $"\r\ndpid: {cmdInfo.DpCmd.DataItem.Id}" +
                    $"\r\nname: {cmdInfo.DpCmd.DataItem.Name}" +
                    $"\r\ntype: {cmdInfo.DpCmd.DataItem.Property.Type}" +
                    $"\r\nvalue: {cmdInfo.PropertyShow}";
                }
                else
                {
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["BLE_ModelReply"].ToString();
                }
                Messenger.Default.Send<BLEFrameMsg>(showMsg, "BLEDoorLockCloudShowMsg");
                BLEDoorLockFrame readFrame;
                // Retries the read up to receiveRetryTimes times, retryInterval apart, and sets
                // readFrame to null if no reply arrives.
                FrameHandler.SendWaitFrame<BLEDoorLockFrame, BLEDoorLockFrame>(send, receive, out readFrame, 1, receiveRetryTimes, retryInterval);

                if (readFrame == null)
                {
                    return false;
                }
                // Only a byte[] response type is filled, with a copy of the reply data; any other
                // type stays default even when this returns true.
                if (typeof(TRsp) == typeof(byte[]))
                {
                    rsp = (TRsp)readFrame.Data.Clone();
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
