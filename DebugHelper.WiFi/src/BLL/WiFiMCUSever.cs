/*
 * Sends data to the Wi-Fi MCU port through the inherited DataHandler and FrameHandler, and posts
 * each outgoing message to the list display over the MVVM Light messenger. The raw overload writes
 * bytes and returns at once. The generic overload encodes a request, wraps it in a frame with a
 * fixed two-byte header, the given version and the command, and sends it through FrameHandler. It
 * then waits for a reply frame. The display message is posted before the send, so the list shows
 * the request even when no reply comes.
 */
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Text;
using Tuya.Module;
using Tuya.Util;
using Common = DebugHelper.Common;

namespace DebugHelper.WiFi.BLL
{
    public class WiFiMCUSever : CommunicationServer
    {
        #region 公共
        /// <summary>
        /// 向通讯端口发送数据(不读回数据)
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public bool SendData(byte[] bytes)
        {
            //发送数据
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                bareData = bytes,
                msg = Common.Help.SingletonInfo.GetInstance().globalresdic["Message13"].ToString(),
                state = Common.Enum.DataState.Send,
                timestamp = Common.Help.Function.Gettimestamp()
            };

            // Only the raw bytes go into bareData, because no frame object is built on this path.
            Messenger.Default.Send(msg, Common.MessengerCmd.WiFiMCUShowMsg);//发送消息给列表显示控件

            // The bool is DataHandler's result for the write; no reply is read.
            return DataHandler.SendNoWait(bytes, 1);
        }

        /// <summary>
        /// 向通讯端口发送数据，并返回接收数据（同步）（返回数据部分）
        /// </summary>
        /// <typeparam name="TReq"></typeparam>
        /// <typeparam name="TRsp"></typeparam>
        /// <param name="cmd"></param>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <param name="version"></param>
        /// <param name="receiveRetryTimes"></param>
        /// <param name="retryInterval"></param>
        /// <returns></returns>
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, string text = null, Common.Model.DPCmdInfo cmdInfo = null, int receiveRetryTimes = 10, int retryInterval = 5)
        {
            // The out parameter must be set on every path, the catch included, so it starts at
            // TRsp's default (null for byte[]).
            rsp = default(TRsp);
            try
            {
                //将request序列化为byte[]
                byte[] reqBytes;

                // Payload by TReq: a byte becomes one byte, a byte[] is used as is, a string is
                // UTF-8, and any other type is JSON text in UTF-8. For example, the string "on"
                // gives two bytes. A null reference request gives null data.
                if (typeof(TReq) == typeof(byte))
                    reqBytes = new byte[1] { Convert.ToByte(req) };
                else if (typeof(TReq) == typeof(byte[]))
                    reqBytes = req as byte[];
                else if (typeof(TReq) == typeof(string))
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(req.ToString());
                else
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));//其他类型

                // With no payload the length field is two zero bytes; otherwise CalculateLength
                // packs the payload length into two bytes.
                WiFiFrame requestFrame = new WiFiFrame()
                {
                    Header = new byte[] { 0x55, 0xaa },
                    Version = version,
                    CMD = new byte[] { cmd },
                    DataLength = (reqBytes == null ? new byte[2] : CommunicationHelper.CalculateLength(reqBytes.Length, 2)),//46完整数据长度·若数据部分没有则该字段为00
                    Data = reqBytes
                };

                // This reply frame sets only the header, version and command, with no length or
                // data, and is passed to SendWaitFrame alongside the request.
                WiFiFrame respFrame = new WiFiFrame()
                {
                    Header = new byte[] { 0x55, 0xaa },
                    Version = version,
                    CMD = new byte[] { cmd },
                };

                // A non-empty text replaces the default resource string as the caption in the
                // list.
                WiFiFrameMsg msg = new WiFiFrameMsg()
                {
                    Data = requestFrame,
                    msg = string.IsNullOrEmpty(text) ? Common.Help.SingletonInfo.GetInstance().globalresdic["Message13"].ToString() : text,
                    state = Common.Enum.DataState.Send,
                    timestamp = Common.Help.Function.Gettimestamp()
                };

                Messenger.Default.Send(msg, Common.MessengerCmd.WiFiMCUShowMsg);//发送消息给列表显示控件

                // receiveRetryTimes and retryInterval bound how long this call waits for the reply
                // frame.
                this.FrameHandler.SendWaitFrame<WiFiFrame, WiFiFrame>(requestFrame, respFrame, out WiFiFrame resFrame, 1, receiveRetryTimes, retryInterval);//向DataHandle实例发送.
                // A null frame means no reply arrived, and rsp keeps its default.
                if (resFrame == null)
                {
                    return false;
                }

                // Only a byte[] TRsp is filled, with a copy of the reply data. Any other TRsp
                // returns true with rsp still at its default. A reply with null Data throws here
                // and ends in the catch.
                if (typeof(TRsp) == typeof(byte[]))
                    rsp = (TRsp)resFrame.Data.Clone();

                return true;
            }
            catch (Exception ex)
            {
                // Any exception above is logged in full and its message shown in the common
                // message area, and the method returns false.
                Common.CommonPara.Log.Error("无线调试助手-向串口写入数据异常：" + ex);
                Messenger.Default.Send(ex.Message, Common.MessengerCmd.SendCommonMessageShow);
            }
            return false;
        }

        #endregion
    }
}
