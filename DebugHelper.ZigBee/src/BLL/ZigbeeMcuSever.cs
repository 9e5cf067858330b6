/*
 * Sends frames to a ZigBee MCU through the inherited communication channel and announces each
 * outgoing frame on the MVVM Light messenger before sending. The plain overload logs raw bytes and
 * sends them without waiting for an answer. The generic overload turns a request value into
 * payload bytes and wraps them in a 0x55 0xAA frame with the caller's version, serial number and
 * command. It then posts a log entry and waits for a reply frame that carries the same command.
 */
using System;
using System.Text;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using GalaSoft.MvvmLight.Messaging;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.ZigBee.BLL
{
    public class ZigbeeMcuSever:CommunicationServer
    {
        /// <summary>
        /// 发送字串不需要回复
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns>返回是否正常发送，true:正常发送</returns>
        public bool SendData(byte[] bytes)
        {
            Common.Model.Msg.ZigbeeFrameMsg zigbeeFrameMsg = new Common.Model.Msg.ZigbeeFrameMsg()
            {
                bareData = bytes,
                msg = Common.Help.SingletonInfo.GetInstance().globalresdic["Message5"].ToString(),
                state = Common.Enum.DataState.Send,
                timestamp = Common.Help.Function.Gettimestamp()
            };
            // The entry is published before sending, so it appears even if the send then fails.
            // Listeners must register with the "ZigbeeMcuShowMsg" token.
            Messenger.Default.Send(zigbeeFrameMsg, "ZigbeeMcuShowMsg");

            // The result of SendNoWait is returned as is, and no reply is awaited.
            return DataHandler.SendNoWait(bytes, 1);

        }

        /// <summary>
        /// Zigbee发送帧结构，CMD，DP
        /// </summary>
        /// <typeparam name="TReq">请求数据类型，自动按字节数组发送</typeparam>
        /// <typeparam name="TRsp">返回数据类型</typeparam>
        /// <param name="cmd">CMD</param>
        /// <param name="req">请求数据类型</param>
        /// <param name="rsp">返回数据类型</param>
        /// <param name="receiveRetryTimes">接收时间</param>
        /// <param name="retryInterval">接收间隔</param>
        /// <returns></returns>
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, byte[] serialNumber,DebugHelper.Common.Model.DPCmdInfo cmdInfo=null, int receiveRetryTimes = 10, int retryInterval = 5)
        {
            ZigbeeFrame sendFrame;
            ZigbeeFrame receiveFrame;

            try
            {
                // This is set first so the out parameter is assigned on every return path,
                // including the early false return.
                rsp = default(TRsp);

                // 数据拼包

                byte[] bytes;

                // The static request type picks the encoding: a byte becomes one byte, a byte
                // array is used as is, and a string is UTF-8 encoded. Anything else is
                // JSON-serialized and then UTF-8 encoded, so an int 5 becomes "5" and then the
                // single byte 0x35.
                if (typeof(TReq) == typeof(byte))
                {
                    bytes = new byte[] { Convert.ToByte(req) };
                }
                else if (typeof(TReq) == typeof(byte[]))
                {
                    bytes = (byte[])(object)req;
                }
                else if (typeof(TReq) == typeof(string))
                {
                    bytes = req == null ? null : Encoding.UTF8.GetBytes(req.ToString());
                }
                else
                {
                    bytes = req == null ? null : Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(req));
                }
                // A null payload gets an all-zero two-byte length field. Otherwise CalculateLength
                // fills two bytes from the payload size.
                sendFrame = new ZigbeeFrame
                {
                    Header = new byte[] { 0x55, 0xaa },
                    Version = version,
                    SerialNumber = serialNumber,
                    CMD = new byte[] { cmd },
                    DataLength = bytes == null ? new byte[2] : CommunicationHelper.CalculateLength(bytes.Length, 2),
                    Data = bytes
                };

                // This is the template for the expected reply, matching header, version, serial
                // number and command.
                receiveFrame = new ZigbeeFrame
                {
                    Header = new byte[] { 0x55, 0xaa },
                    Version = version,
                    SerialNumber = serialNumber,
                    CMD = new byte[] { cmd }
                };

                Common.Model.Msg.ZigbeeFrameMsg zigbeeFrameMsg = new Common.Model.Msg.ZigbeeFrameMsg()
                {
                    Data = sendFrame,
                    state = Common.Enum.DataState.Send,
                    timestamp = Common.Help.Function.Gettimestamp()
                };
                if (cmdInfo!=null)
                {
                    // Only a function command adds the dp id, name, type and shown value to the
                    // log text.
                    if (cmdInfo.DpCmd?.FunctionCmd!=null)//如果为功能cmd
                    zigbeeFrameMsg.msg = Common.Help.SingletonInfo.GetInstance().globalresdic["Message5"].ToString() +
                                         "\r\n"+"dpid: "+cmdInfo.DpCmd.DataItem.Id+"\r\n"+
                                         "name: "+cmdInfo.DpCmd.DataItem.Name+"\r\n"+
                                         "type: "+cmdInfo.DpCmd.DataItem.Property.Type+"\r\n"+
                                         "value: "+cmdInfo.PropertyShow;
                    else
                        zigbeeFrameMsg.msg = Common.Help.SingletonInfo.GetInstance().globalresdic["Message5"].ToString();
                }
                else
                    zigbeeFrameMsg.msg = Common.Help.SingletonInfo.GetInstance().globalresdic["Message5"].ToString();
                Messenger.Default.Send(zigbeeFrameMsg, "ZigbeeMcuShowMsg");
                // 发送并接收结果
                FrameHandler.SendWaitFrame(sendFrame, receiveFrame, out receiveFrame, 1, receiveRetryTimes, retryInterval);

                // If no reply frame comes back, the method returns false and rsp keeps its
                // default.
                if (receiveFrame == null)
                    return false;

                // rsp is filled only when TRsp is byte[], and it gets a cloned copy of the reply
                // data. Any other TRsp returns true with rsp still at its default.
                if (typeof(TRsp) == typeof(byte[]))
                    rsp = (TRsp)receiveFrame.Data.Clone();
                return true;


            }
            catch (Exception)
            {
                throw;
            }



        }
    }
}
