/*
 * Sends frames to a device or cloud endpoint through the channel configured in BaseSever and
 * publishes each transmission to a display token. The display text key comes from messageShowId
 * and the token from SendMessageId. The raw overload sends without waiting. The generic overload
 * builds a 0x55 0xAA frame from the command, version and encoded request, then waits for a reply
 * with matching header, version and command. Unlike the MCU variant, failures are caught, logged,
 * shown to the user and reported as false.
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

namespace DebugHelper.GateWay.BLL
{
    /// <summary>
    /// The messageShowId, SendMessageId and IsMcuDebug values used here come from BaseSever, so one
    /// class serves either debug side.
    /// </summary>
    public class GateWaySever :BaseSever
    {
        /// <summary>
        /// 通过DataHandler客户端向服务端发送数据
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public bool SendData(byte[] bytes)
        {
            GateWayFrameMsg msg = new GateWayFrameMsg
            {
                bareData = bytes,
                msg = SingletonInfo.GetInstance().globalresdic[messageShowId].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(msg, SendMessageId);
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
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, DPCmdInfo cmdInfo = null, int receiveRetryTimes =10, int retryInterval =5)
        {
            // Assigned before the try so the catch path can still return false with rsp at its
            // default.
            rsp = default(TRsp);
            try
            {
                Type reqType = typeof(TReq);
                byte[] reqBytes;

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
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(req.ToString());
                }
                else
                {
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
                }

                GateWayFrame sendFrame = new GateWayFrame
                {
                    Header = new byte[] { 0x55, 0xAA },
                    Version = version,
                    CMD = new byte[] { cmd },
                    DataLength = reqBytes == null ? new byte[2] : CommunicationHelper.CalculateLength(reqBytes.Length, 2),
                    Data = reqBytes
                };

                GateWayFrame recvFrame = new GateWayFrame
                {
                    Header = new byte[] { 0x55, 0xAA },
                    Version = version,
                    CMD = new byte[] { cmd }
                };

                // Starts from the messageShowId text for every request; data-point details are
                // appended only when the command info has a FunctionCmd.
                GateWayFrameMsg msg = new GateWayFrameMsg
                {
                    Data = sendFrame,
                    state = DataState.Send,
                    timestamp = Function.Gettimestamp(),
                    msg = SingletonInfo.GetInstance().globalresdic[messageShowId].ToString()
                };
                if (cmdInfo != null)
                {
                    if (cmdInfo.DpCmd?.FunctionCmd != null)
                    {
                        // The appended lines carry the data point's id, name, property type and
                        // displayed value, each on its own line after the base text.
                        msg.msg += "\r\ndpid: " + cmdInfo.DpCmd.DataItem.Id + "\r\n" +
                            "name: " + cmdInfo.DpCmd.DataItem.Name + "\r\n" +
                            "type: " + cmdInfo.DpCmd.DataItem.Property.Type + "\r\n" +
                            "value: " + cmdInfo.PropertyShow;
                    }
                }

                Messenger.Default.Send(msg, SendMessageId);

                // RecvFrame is null when no matching reply arrives within receiveRetryTimes
                // attempts spaced by retryInterval, and the method then reports false.
                FrameHandler.SendWaitFrame(sendFrame, recvFrame, out GateWayFrame RecvFrame, 1, receiveRetryTimes, retryInterval);
                if (RecvFrame == null)
                {
                    return false;
                }
                // Only a byte[] response type receives a cloned copy of the reply data; other
                // response types succeed with rsp left at its default.
                if (typeof(TRsp) == typeof(byte[]))
                {
                    rsp = (TRsp)RecvFrame.Data.Clone();
                }
                return true;
            }
            catch (Exception ex)
            {
                // The log prefix names the MCU or cloud debug side from IsMcuDebug, and the full
                // exception text is written to the log.
                CommonPara.Log.Error((IsMcuDebug? CommonPara.DebugMcuName: CommonPara.DebugCloudName) + "-向串口写入数据异常：" + ex);
                // Only the exception message goes to the common message display, not the full
                // exception.
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
            // Reached only after an exception; success and no-reply cases return inside the try.
            return false;
        }
    }  
}
