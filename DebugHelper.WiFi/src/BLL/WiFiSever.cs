/*
 * Sends data to a Wi-Fi port through the DataHandler and FrameHandler inherited from BaseSever.
 * Each outgoing message is posted to a list display over the MVVM Light messenger under
 * SendMessageId, with a caption looked up by messageShowId. The raw overload writes bytes and
 * returns at once. The generic overload encodes a request, frames it with a fixed two-byte header,
 * the given version and the command, and describes the DP command in the caption when one is
 * given. It then waits for the reply and copies out its data. Exceptions in that overload are
 * logged and reported instead of thrown.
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

namespace DebugHelper.WiFi.BLL
{
    public class WiFiSever : BaseSever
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
                msg = SingletonInfo.GetInstance().globalresdic[this.messageShowId].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp()
            };

            // The message carries only the raw bytes in bareData, because no frame is built here.
            Messenger.Default.Send(msg,SendMessageId);//发送消息给列表显示控件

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
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, DPCmdInfo cmdInfo = null, int receiveRetryTimes = 10, int retryInterval = 5)
        {
            // The out parameter must be set on every path, the catch included, so it starts at
            // TRsp's default.
            rsp = default(TRsp);
            try
            {
                //将request序列化为byte[]
                byte[] reqBytes;

                // Payload by TReq: a byte becomes one byte, a byte[] is used as is, a string is
                // UTF-8, and anything else is JSON in UTF-8. For example, an int 5 serializes to
                // "5", one byte. A null reference request gives null data.
                if (typeof(TReq) == typeof(byte))
                    reqBytes = new byte[1] { Convert.ToByte(req) };
                else if (typeof(TReq) == typeof(byte[]))
                    reqBytes = req as byte[];
                else if (typeof(TReq) == typeof(string))
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(req.ToString());
                else
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));//其他类型

                // An empty payload is written as a two-byte zero length; otherwise CalculateLength
                // packs the byte count into two bytes.
                WiFiFrame requestFrame = new WiFiFrame()
                {
                    Header = new byte[] { 0x55, 0xaa },
                    Version = version,
                    CMD = new byte[] { cmd },
                    DataLength = (reqBytes == null ? new byte[2] : CommunicationHelper.CalculateLength(reqBytes.Length, 2)),//46完整数据长度·若数据部分没有则该字段为00
                    Data = reqBytes
                };

                // This reply frame sets only the header, version and command and is handed to
                // SendWaitFrame with the request.
                WiFiFrame respFrame = new WiFiFrame()
                {
                    Header = new byte[] { 0x55, 0xaa },
                    Version = version,
                    CMD = new byte[] { cmd },
                };

                WiFiFrameMsg msg = new WiFiFrameMsg()
                {
                    Data = requestFrame,
                    state = DataState.Send,
                    timestamp = Function.Gettimestamp()
                };

                //获取当前指令类型
                if (cmdInfo?.DpCmd?.FunctionCmd != null)
                {
                    // Only FunctionCmd is null-checked, so a null DataItem or Property throws into
                    // the catch before anything is sent or shown. When it passes, the caption
                    // gains lines for dpid, name, type and the displayed value.
                    msg.msg = $"{SingletonInfo.GetInstance().globalresdic[this.messageShowId].ToString()}" +
                        $"\r\ndpid: {cmdInfo.DpCmd.DataItem.Id}" +
                        $"\r\nname: {cmdInfo.DpCmd.DataItem.Name}" +
                        $"\r\ntype: {cmdInfo.DpCmd.DataItem.Property.Type}" +
                        $"\r\nvalue: {cmdInfo.PropertyShow}";
                }
                else
                {
                    msg.msg = $"{SingletonInfo.GetInstance().globalresdic[this.messageShowId].ToString()}";
                }

                Messenger.Default.Send(msg, SendMessageId);//发送消息给列表显示控件

                // receiveRetryTimes and retryInterval bound the wait for the reply frame.
                this.FrameHandler.SendWaitFrame<WiFiFrame, WiFiFrame>(requestFrame, respFrame, out WiFiFrame resFrame, 1, receiveRetryTimes, retryInterval);//向DataHandle实例发送.
                // A null frame means no reply arrived, and rsp stays at its default.
                if (resFrame == null)
                {
                    return false;
                }

                // Only a byte[] TRsp receives a copy of the reply data. Any other type still
                // returns true with rsp at its default. Null reply Data throws and lands in the
                // catch.
                if (typeof(TRsp) == typeof(byte[]))
                    rsp = (TRsp)resFrame.Data.Clone();

                return true;
            }
            catch (Exception ex)
            {
                // After logging, the message is shown in the common message area and the method
                // falls through to return false.
                CommonPara.Log.Error("无线调试助手-向串口写入数据异常：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
            return false;
        }

        #endregion
    }
}
