/*
 * Sends data for the NB module and reports each outgoing frame to listeners through the MvvmLight
 * messenger under SendMessageId before writing it. The byte overload writes raw bytes without
 * waiting for a reply. The generic overload turns the request into a payload and wraps it in a
 * frame with header, version, command and length. It then waits through FrameHandler for a reply,
 * using a template frame with the same header, version and command. Failures in the generic
 * overload are logged, shown to the user and returned as false.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Common.Model.Protocol;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Text;
using Tuya.Util;

namespace DebugHelper.NB.BLL
{
    public class NBSever : BaseSever
    {
        /// <summary>
        /// 发送数据，不等待回应
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public bool SendData(byte[] bytes)
        {
            var nBDataComponent = new NBFrameMsg()
            {
                bareData = bytes,
                msg = SingletonInfo.GetInstance().globalresdic[messageShowId].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp()
            };

            Messenger.Default.Send(nBDataComponent, SendMessageId);

            return DataHandler.SendNoWait(bytes, 1);
        }


        /// <summary>
        /// 串口发送数据，等待响应
        /// </summary>
        /// <param name="rsp"></param>
        /// <param name="retryInterval">重试间隔</param>
        /// <returns></returns>
        public bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, byte[] version, DPCmdInfo cmdInfo = null, int receiveRetryTimes = 10, int retryInterval = 5)
        {
            rsp = default;

            try
            {
                //具体传数据操作
                byte[] reqBytes;
                // Payload conversion: a byte becomes one byte, a byte[] is used as is, a string is
                // UTF-8 encoded, and any other type is JSON serialized and then UTF-8 encoded. A
                // null string or object gives a null payload.
                if (typeof(TReq) == typeof(byte))
                {
                    reqBytes = new byte[] { Convert.ToByte(req) };
                }
                else if (typeof(TReq) == typeof(byte[]))
                {
                    reqBytes = req as byte[];
                }
                else if (typeof(TReq) == typeof(string))
                {
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(req.ToString());
                }
                else
                {
                    //注意，传对象的时候，json字符串的大小写可能有差异，要修改成由大写开头 
                    reqBytes = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
                }
                // A null payload gets a two-byte zero length. Otherwise the payload length is
                // written into two bytes by CalculateLength.
                var reqFrame = new NBFrame()
                {
                    Header = new byte[] { 0x55, 0xAA },//显式定义byte比较好
                    Version = version,
                    CMD = new byte[] { cmd },
                    DataLength = reqBytes == null ? new byte[2] : CommunicationHelper.CalculateLength(reqBytes.Length, 2),
                    Data = reqBytes
                };

                var rspFrame = new NBFrame()
                {
                    Header = new byte[] { 0x55, 0xAA },//显式定义byte比较好
                    Version = version,
                    CMD = new byte[] { cmd }
                };

                NBFrameMsg nBDataComponent = new NBFrameMsg()
                {
                    Data = reqFrame,
                    state = DataState.Send,
                    timestamp = Function.Gettimestamp()
                };

                // When cmdInfo carries a function command, the dp id, name, type and displayed
                // value are added to the shown text, each on its own line.
                if (cmdInfo != null && cmdInfo.DpCmd?.FunctionCmd != null)
                {
                    nBDataComponent.msg = SingletonInfo.GetInstance().globalresdic[messageShowId].ToString() + "\r\ndpid: " + cmdInfo.DpCmd.DataItem.Id + "\r\nname: " + cmdInfo.DpCmd.DataItem.Name + "\r\ntype: " + cmdInfo.DpCmd.DataItem.Property.Type + "\r\nvalue: " + cmdInfo.PropertyShow;
                }
                else
                {
                    nBDataComponent.msg = SingletonInfo.GetInstance().globalresdic[messageShowId].ToString();
                }

                Messenger.Default.Send(nBDataComponent, SendMessageId);
                FrameHandler.SendWaitFrame(reqFrame, rspFrame, out NBFrame rspFrame1, 1, receiveRetryTimes, retryInterval);

                // A null reply frame means no response arrived within the retry count and
                // interval.
                if (rspFrame1 == null)
                {
                    return false;
                }


                // Only a byte[] response is filled, with its own cloned array. For any other TRsp,
                // rsp stays default even though true is returned.
                if (typeof(TRsp) == typeof(byte[]))
                {
                    rsp = (TRsp)rspFrame1.Data.Clone();
                }

                return true;
            }
            catch (Exception err)
            {
                // The log prefix is the MCU or cloud debug name, chosen by IsMcuDebug. The error
                // text is also sent to the common message display.
                CommonPara.Log.Error($"{(IsMcuDebug ? CommonPara.DebugMcuName : CommonPara.DebugCloudName)}-向串口写入数据异常：{err}");
                Messenger.Default.Send(err.Message, MessengerCmd.SendCommonMessageShow);
            }

            return false;
        }
    }
}
