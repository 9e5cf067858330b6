/*
 * Sends data to the gateway MCU and reports each transmission to the display listeners first. The
 * raw overload posts the bytes under the "GateWayMCUShowMsg" token and sends them without waiting
 * for a reply. The generic overload turns the request into a payload and wraps it in a 0x55 0xAA
 * frame with the given version and command. It then publishes a description of the frame and waits
 * through FrameHandler for a reply with the same header, version and command. Exceptions are
 * rethrown to the caller, so callers must handle serial or lookup failures themselves.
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
using System.Text;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.GateWay.BLL
{
    /// <summary>
    /// Inherits DataHandler and FrameHandler from CommunicationServer; both SendData overloads
    /// write through them on channel argument 1.
    /// </summary>
    public class GateWayMcuSever : CommunicationServer
    {
        /// <summary>
        /// 通过DataHandler客户端向服务端发送数据
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public bool SendData(byte[] bytes)
        {
            // Raw bytes go into bareData rather than Data because there is no frame to show. The
            // entry is marked Send; no reply is awaited here.
            GateWayFrameMsg msg = new GateWayFrameMsg
            {
                bareData = bytes,
                msg = SingletonInfo.GetInstance().globalresdic["Message13"].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(msg, "GateWayMCUShowMsg");
            return DataHandler.SendNoWait(bytes, 1);
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <typeparam name="TReq">请求类型</typeparam>
        /// <typeparam name="TRsp">应答类型</typeparam>
        /// <param name="cmd"></param>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <returns></returns>
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, DPCmdInfo cmdInfo = null, int receiveRetryTimes = 10, int retryInterval = 5)
        {
            try
            {
                // The out parameter is set to its default before any work, so a false return (no
                // reply) leaves the caller with default(TRsp).
                rsp = default(TRsp);
                Type reqType = typeof(TReq);
                byte[] reqBytes;

                // The payload encoding depends on TReq. For example, byte 0x05 becomes {0x05}, a
                // byte[] is used as is, a string "ab" becomes the UTF-8 bytes {0x61, 0x62}, and
                // any other type is JSON-serialized and then UTF-8 encoded.
                if (reqType == typeof(byte))
                {
                    reqBytes = new byte[] { Convert.ToByte(req) };
                }
                else if (reqType == typeof(byte[]))
                {
                    reqBytes = req as byte[];
                }
                else if (reqType == typeof(string))
                {
                    // A null string or object gives a null payload rather than an empty array; the
                    // frame below then carries a two-byte zero length and no data.
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(req.ToString());
                }
                else
                {
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
                }

                // The length field is two bytes from CalculateLength over the payload size, e.g. 2
                // for "ab". A null payload gets new byte[2], i.e. {0x00, 0x00}.
                GateWayFrame sendFrame = new GateWayFrame
                {
                    Header = new byte[] { 0x55, 0xAA },
                    Version = version,
                    CMD = new byte[] { cmd },
                    DataLength = reqBytes == null? new byte[2]: CommunicationHelper.CalculateLength(reqBytes.Length, 2),
                    Data = reqBytes
                };

                // The expected reply is described by the same header, version and command as the
                // request, with no length or data, and is handed to SendWaitFrame together with
                // the outgoing frame.
                GateWayFrame recvFrame = new GateWayFrame
                {
                    Header = new byte[] { 0x55, 0xAA },
                    Version = version,
                    CMD = new byte[] { cmd }
                };

                GateWayFrameMsg msg;
                // The display text depends on cmdInfo. A data-point command with a FunctionCmd
                // shows its dpid, name, type and displayed value under the "Message13" text. A
                // null cmdInfo, or one without a FunctionCmd, falls back to the "GateWay_MCUReply"
                // text.
                if (cmdInfo != null)
                {
                    if (cmdInfo.DpCmd?.FunctionCmd != null)
                    {
                        msg = new GateWayFrameMsg
                        {
                            Data = sendFrame,
                            msg = SingletonInfo.GetInstance().globalresdic["Message13"].ToString() + "\r\n" +
                            "dpid: " + cmdInfo.DpCmd.DataItem.Id + "\r\n" +
                            "name: " + cmdInfo.DpCmd.DataItem.Name + "\r\n" +
                            "type: " + cmdInfo.DpCmd.DataItem.Property.Type + "\r\n" +
                            "value: " + cmdInfo.PropertyShow,
                            state = DataState.Send,
                            timestamp = Function.Gettimestamp()
                        };
                    }
                    else
                    {
                        msg = new GateWayFrameMsg
                        {
                            Data = sendFrame,
                            msg = SingletonInfo.GetInstance().globalresdic["GateWay_MCUReply"].ToString(),
                            state = DataState.Send,
                            timestamp = Function.Gettimestamp()
                        };
                    }
                }
                else
                {
                    msg = new GateWayFrameMsg
                    {
                        Data = sendFrame,
                        msg = SingletonInfo.GetInstance().globalresdic["GateWay_MCUReply"].ToString(),
                        state = DataState.Send,
                        timestamp = Function.Gettimestamp()
                    };
                }
                // The frame is published for display before it is sent, so it is shown even if no
                // reply arrives.
                Messenger.Default.Send(msg, "GateWayMCUShowMsg");

                // Waits up to receiveRetryTimes attempts spaced by retryInterval (10 and 5 by
                // default) and returns the matched reply through RecvFrame, or null.
                FrameHandler.SendWaitFrame(sendFrame, recvFrame, out GateWayFrame RecvFrame, 1, receiveRetryTimes, retryInterval);
                if (RecvFrame == null)
                {
                    return false;
                }
                // Only a byte[] response type is filled in; for any other TRsp the method returns
                // true but rsp stays at its default.
                if (typeof(TRsp) == typeof(byte[]))
                {
                    // Clone hands the caller its own copy of the reply bytes, so changing rsp does
                    // not alter the received frame.
                    rsp = (TRsp)RecvFrame.Data.Clone();
                }
                return true;
            }
            catch(Exception)
            {
                // Rethrows unchanged, leaving logging and user feedback to the caller.
                throw;
            }
        }
    }
}
