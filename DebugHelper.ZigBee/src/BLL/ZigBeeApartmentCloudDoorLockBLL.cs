/*
 * Plays the cloud side of a debugging session with a ZigBee apartment door lock over the serial
 * link held by CloudSever. Start registers DataRecieved for frames that match framePattern, and
 * DataAnalysis dispatches each frame on its first command byte to a Recv method. Each Recv method
 * posts a ZigbeeFrameMsg to the display through Messenger, and many of them answer with SendData,
 * echoing the received frame's serial number. The public command methods build payloads for admin
 * passwords, temporary passwords, cards, OTA and DP reports, and several of them send a wake-up
 * first. Ver, DataPoint, DynamicPassword, OffLinePassword, NoticeState and OtaBinByte are shared
 * state that callers set before the matching frames arrive.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using Tuya.Module;
using Tuya.Util;
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using Tuya.Model;
using DebugHelper.ZigBee.Enum;
using DebugHelper.ZigBee.Model;

namespace DebugHelper.ZigBee.BLL
{
    /// <summary>
    /// ZigBee公寓门锁云端口对象
    /// </summary>
    public class ZigBeeApartmentCloudDoorLockBLL : BaseDataBLL
    {
        /// <summary>
        /// 云端交互server对象
        /// </summary>
        public ZigbeeCloudDoorClockSever CloudSever;
        /// <summary>
        /// 数据的包头
        /// </summary>
        public byte[] Ver = new byte[1] { 0x03 };
        /// <summary>
        /// 帧模式
        /// </summary>
        private ZigbeeFrame framePattern;
        /// <summary>
        /// 通讯检测
        /// </summary>
        private ProtocolCheck protocolCheck = new ProtocolCheck();
        /// <summary>
        /// 数据处理
        /// </summary>
        private DataPointBLL dataPointBLL = new DataPointBLL();
        /// <summary>
        /// 数据模型
        /// </summary>
        public ZigBeeApartmentCloudDoorLockModel DataModel;
        /// <summary>
        /// dp模型
        /// </summary>
        public DpModel DataPoint;
        /// <summary>
        /// 动态密码
        /// </summary>
        public string DynamicPassword;
        /// <summary>
        /// 离线密码
        /// </summary>
        public string OffLinePassword;
        /// <summary>
        /// 绑定状态
        /// </summary>
        public int NoticeState;
        /// <summary>
        /// ota升级文件
        /// </summary>
        public byte[] OtaBinByte;

        /// <summary>
        /// Builds the default pattern with header 55 AA and the initial one-byte version. Start
        /// hands this pattern object to the frame handler to match incoming frames.
        /// </summary>
        public ZigBeeApartmentCloudDoorLockBLL()
        {
            this.framePattern = new ZigbeeFrame()
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = this.Ver
            };
        }

        /// <summary>
        /// 设置数据格式
        /// </summary>
        public void SetFramePattern(byte[] ver)
        {
            // Replaces Ver and rebuilds framePattern. Call it before Start, because Start
            // registers the framePattern object that exists at that moment; a later call leaves
            // the registered pattern unchanged but still changes the Ver passed to every SendData
            // and to the protocol check.
            this.debugHelperType = DebugHelperType.ZigBee;
            this.Ver = ver;
            this.framePattern = new ZigbeeFrame()
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = this.Ver
            };
        }

        /// <summary>
        /// 启用串口、开始检测线程
        /// </summary>
        public void Start()
        {
            // Without a server or an open connection, Start returns silently: no timer is started,
            // no handler is registered and no query is sent.
            if (this.CloudSever == null || !this.CloudSever.ConnectEntity.IsOpen)
            {
                return;
            }

            // 启动运行时间检测
            this.StartCheckProInfoTimer(this.DataModel);
            //ZigBee数据接收处理
            this.CloudSever.FrameHandler.RegisterFrameReceivedHandler<ZigbeeFrame>(this.framePattern, this.DataRecieved);
            // Removing the handler before adding it keeps exactly one subscription when Start is
            // called more than once, so each received error is not shown twice.
            this.CloudSever.ServerLogEvent -= this.RecvServerLog;
            this.CloudSever.ServerLogEvent += this.RecvServerLog;

            //发唤醒、查询pid和Version
            System.Threading.Thread.Sleep(50);
            // After a 50 ms pause, QueryProInfo wakes the MCU and asks for product info.
            // RecvProdInfo handles the answer and then sends the notice state.
            this.QueryProInfo();
        }

        /// <summary>
        /// 停止检测
        /// </summary>
        public void Stop()
        {
            // 停止运行时间检测
            this.StopCheckProdInfoTimer();
            // The port is not closed here; its name is sent through Messenger so that the owner of
            // the port can close it.
            Messenger.Default.Send(this.SerialPortName, MessengerCmd.CloseSerialPort);
        }

        #region 串口数据收发处理

        /// <summary>
        /// 接收错误消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="error"></param>
        private void RecvErrorMsg(object sender, string error)
        {
            // 向提示区发送消息
            ZigbeeFrameMsg errorMsg = new ZigbeeFrameMsg()
            {
                Data = null,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error,
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n" + error
            };
            // The message carries only text and no frame, so the display has no bytes to show for
            // it.
            this.SendToShowControl(errorMsg);
        }

        /// <summary>
        /// 接收串口日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="log"></param>
        private void RecvServerLog(object sender, ComLogInfo log)
        {
            // An empty Data array also counts as all zero under All, so empty receive logs are
            // skipped as well.
            if (log.OpType != OperateType.Receive || log.Data.All(b => b == 0x00))
            {
                return;
            }

            // Only received traffic is checked, and the wake-up's leading 0x00 bytes are no
            // error. Each error found in the raw bytes is shown separately.
            var err = this.protocolCheck.GetErrorData(log.Data, this.Ver[0], true);
            // GetErrorData may return null, and the null-conditional call then shows nothing.
            // Otherwise each error string becomes its own display message.
            err?.ForEach(p =>
            {
                ZigbeeFrameMsg errorMsg = new ZigbeeFrameMsg()
                {
                    Data = null,
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msgType = MsgType.Error,
                    msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString() + "\r\n" + p
                };
                this.SendToShowControl(errorMsg);
            });
        }

        /// <summary>
        /// 串口数据处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="frame"></param>
        private void DataRecieved(object sender, ZigbeeFrame frame)
        {
            try
            {
                // The frame is turned back into bytes only for the hex log line; the parsing below
                // works on the frame object.
                var serial = CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.All).ToArray();
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" + Function.ByteToHexStr(serial));
                this.DataAnalysis(frame);
            }
            catch (Exception exp)
            {
                // Any exception thrown while decoding or answering a frame ends here. It is logged
                // and shown, and no reply is sent for that frame.
                CommonPara.Log.Error($"{CommonPara.DebugCloudName}-接收串口数据异常：{exp}");
                Messenger.Default.Send(exp.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// 数据解析判断
        /// </summary>
        /// <param name="frame"></param>
        private void DataAnalysis(ZigbeeFrame frame)
        {
            // Command bytes 0x00 to 0x0d, 0x23 and 0x24 each have a handler. Any other value goes
            // to Default, which shows the frame as an error and sends no reply.
            switch (frame.CMD[0])
            {
                case 0x00:
                    this.WakeUp(frame);
                    break;

                case 0x01:
                    this.RecvProdInfo(frame);
                    break;

                case 0x02:
                    this.RecvQueryNetState(frame);
                    break;

                case 0x03:
                    this.RecvConfigModule(frame);
                    break;

                case 0x04:
                    this.RecvCmd(frame);
                    break;

                case 0x05:
                    this.RecvAutoReport(frame);
                    break;

                case 0x06:
                    this.RecvTransactionNotice(frame);
                    break;

                case 0x07:
                    this.RecvDynamicPassword(frame);
                    break;

                case 0x08:
                    this.RecvOffLinePassword(frame);
                    break;

                case 0x09:
                    this.RecvFuncTest(frame);
                    break;

                case 0x0a:
                    this.RecvQueryMcuVer(frame);
                    break;

                case 0x0b:
                    this.RecvOtaUpgrade(frame);
                    break;

                case 0x0c:
                    this.RecvMcuOtaContentReq(frame);
                    break;

                case 0x0d:
                    this.RecvMcuOtaResultReport(frame);
                    break;

                case 0x23:
                    this.RecvRecordReport(frame);
                    break;

                case 0x24:
                    this.RecvSyncTime(frame);
                    break;

                default:
                    this.Default(frame);
                    break;
            }
        }

        /// <summary>
        /// 接收唤醒
        /// </summary>
        /// <param name="frame"></param>
        private void WakeUp(ZigbeeFrame frame)
        {
            // The serial number tells the cases apart. 55 AA is the MCU answering a wake-up sent
            // by WakeUpMcu, 00 00 is the MCU waking this side, and any other value is shown as a
            // wake error with no reply.
            ZigbeeFrameMsg wakeInfo = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // 唤醒回复
            if (frame.SerialNumber[0] == 0x55 && frame.SerialNumber[1] == 0xaa)
            {
                wakeInfo.msg = SingletonInfo.GetInstance().globalresdic["Message21"].ToString();
                this.SendToShowControl(wakeInfo);
            }
            else if (frame.SerialNumber[0] == 0x00 && frame.SerialNumber[1] == 0x00)
            {
                wakeInfo.msg = SingletonInfo.GetInstance().globalresdic["Message22"].ToString();

                // 添加一个头
                var serial = new List<byte>();
                // 数据固定
                serial.AddRange(new byte[] { 0, 0, 0, 0, 0, 0, 0 });
                // Data is the received frame object itself, so its Header really becomes seven
                // zero bytes followed by 55 AA, nine bytes in all, in what the display shows.
                serial.AddRange(wakeInfo.Data.Header);
                wakeInfo.Data.Header = serial.ToArray();
                this.SendToShowControl(wakeInfo);

                // 发送唤醒的回复
                BaseRsp rsp;
                // The reply uses command 0 with no payload and echoes the 00 00 serial number.
                this.CloudSever.SendData(0, (object)null, out rsp, Ver, frame.SerialNumber);
            }
            else
            {
                wakeInfo.msgType = MsgType.Error;
                wakeInfo.msg = SingletonInfo.GetInstance().globalresdic["ZigBee_WakeErr"].ToString();
                this.SendToShowControl(wakeInfo);
            }
        }

        /// <summary>
        /// 接收产品信息
        /// </summary>
        /// <param name="frame"></param>
        private void RecvProdInfo(ZigbeeFrame frame)
        {
            // The payload is JSON text with Pid and Ver in every byte except the last. The last
            // byte shows OTA as YES only when it equals 1. For example, JSON bytes followed by
            // 0x01 display OTA:YES.
            this.OpenFunction(this.DataModel);
            ZigbeeFrameMsg pro_Version = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            //获取产品信息任何
            var str = Encoding.Default.GetString(frame.Data.Take(frame.Data.Length - 1).ToArray());
            var obj = JsonConvert.DeserializeObject<SelectProInfo>(str);
            //显示收到的信息
            pro_Version.msg = SingletonInfo.GetInstance().globalresdic["Message19"].ToString() + " PID:" + obj.Pid + ",Version:" + obj.Ver + ",OTA:" + (frame.Data[frame.Data.Length - 1] == 1 ? SingletonInfo.GetInstance().globalresdic["YES"].ToString() : SingletonInfo.GetInstance().globalresdic["NO"].ToString());
            this.SendToShowControl(pro_Version);

            BaseRsp cloudrsp;
            // Each product-info answer is followed by command 0x06 carrying NoticeState as one
            // byte with a new sequence number. The byte cast keeps only the low 8 bits, so 256
            // would be sent as 0.
            this.CloudSever.SendData(0x06, (byte)this.NoticeState, out cloudrsp, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 接收查询网络状态
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQueryNetState(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg netState = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            netState.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            this.SendToShowControl(netState);

            BaseRsp rsp;
            // The answer to the network-state query is always the single byte 0x03, whatever the
            // request holds.
            this.CloudSever.SendData(0x02, (byte)0x03, out rsp, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// 接收配置模块工作模式
        /// </summary>
        /// <param name="frame"></param>
        private void RecvConfigModule(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg configModule = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            configModule.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            this.SendToShowControl(configModule);

            BaseRsp rsp;
            // The answer to module configuration is always the single byte 0x00, with the
            // request's serial number echoed.
            this.CloudSever.SendData(0x03, (byte)0x00, out rsp, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// 接收普通命令回复
        /// </summary>
        /// <param name="frame"></param>
        private void RecvCmd(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg cmd = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Frames with command 0x04 are only shown; they get no reply.
            this.SendToShowControl(cmd);
        }

        /// <summary>
        /// 接收数据点上报
        /// </summary>
        /// <param name="frame"></param>
        private void RecvAutoReport(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg report = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // 显示数据点
            bool isDp = false;
            // GetDpShowText decodes the whole payload against DataPoint. When isDp comes back
            // false, the message is marked as an error, but the acknowledgement below is still
            // sent.
            var dpMsg = this.dataPointBLL.GetDpShowText(frame.Data, this.DataPoint, ref isDp);
            report.msg += "\r\n" + dpMsg + "\r\n";
            if (!isDp)
            {
                report.msgType = MsgType.Error;
            }

            this.SendToShowControl(report);

            // 回复
            BaseRsp rsp;
            // The acknowledgement is the fixed byte 0x10 and does not depend on whether the DP
            // data could be decoded.
            this.CloudSever.SendData(0x05, (byte)0x10, out rsp, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// 接收交易通知
        /// </summary>
        /// <param name="frame"></param>
        private void RecvTransactionNotice(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg notice = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            //显示通知类型
            switch (frame.Data[0])
            {
                // Data[0] values 0x00 to 0x05 map to texts state0 to state5, and the single-bit
                // values 0x10, 0x20, 0x40 and 0x80 map to state6 to state9. For example, 0x20
                // shows state7 and 0x06 shows Unknown. No reply is sent.
                case 0x00:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["state0"].ToString();
                    break;
                case 0x01:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["state1"].ToString();
                    break;
                case 0x02:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["state2"].ToString();
                    break;
                case 0x03:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["state3"].ToString();
                    break;
                case 0x04:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["state4"].ToString();
                    break;
                case 0x05:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["state5"].ToString();
                    break;
                case 0x10:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["state6"].ToString();
                    break;
                case 0x20:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["state7"].ToString();
                    break;
                case 0x40:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["state8"].ToString();
                    break;
                case 0x80:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["state9"].ToString();
                    break;
                default:
                    notice.msg = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                    break;
            }

            // 发送到提示区
            this.SendToShowControl(notice);
        }

        /// <summary>
        /// 接收动态密码开门
        /// </summary>
        /// <param name="frame"></param>
        private void RecvDynamicPassword(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg dynamicInfo = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message18"].ToString()
            };
            this.SendToShowControl(dynamicInfo);
            // The password is read from payload bytes 4 to 11, eight bytes in the system default
            // encoding; the first four bytes are not checked. A shorter payload gives a shorter
            // string, which cannot equal an eight-character password.
            var dpwd = Encoding.Default.GetString(frame.Data.Skip(4).Take(8).ToArray());
            // 这里判断一下动态密码是否正确
            if (dpwd == this.DynamicPassword)
            {
                BaseRsp response;
                // The reply is 0 when the text matches DynamicPassword exactly and 0x01 otherwise.
                // A null DynamicPassword therefore always gets 0x01.
                this.CloudSever.SendData(0x07, (byte)0, out response, Ver, frame.SerialNumber);
            }
            else
            {
                BaseRsp response;
                this.CloudSever.SendData(0x07, (byte)0x01, out response, Ver, frame.SerialNumber);
            }
        }

        /// <summary>
        /// 接收离线密码开门
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOffLinePassword(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg offLineInfo = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["OffLinePasswordOpen"].ToString()
            };
            this.SendToShowControl(offLineInfo);
            // This uses the same byte range and exact comparison as the dynamic password, but
            // against OffLinePassword and with reply command 0x08.
            var opwd = Encoding.Default.GetString(frame.Data.Skip(4).Take(8).ToArray());
            // 这里判断一下离线密码是否正确
            if (opwd == this.OffLinePassword)
            {
                BaseRsp response;
                this.CloudSever.SendData(0x08, (byte)0, out response, Ver, frame.SerialNumber);
            }
            else
            {
                BaseRsp response;
                this.CloudSever.SendData(0x08, (byte)0x01, out response, Ver, frame.SerialNumber);
            }
        }

        /// <summary>
        /// 接收功能测试
        /// </summary>
        /// <param name="frame"></param>
        private void RecvFuncTest(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg cmd = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            this.SendToShowControl(cmd);
            BaseRsp response;
            // Every function test gets the same two-byte answer 00 50, whatever the request
            // contains.
            this.CloudSever.SendData(0x09, new byte[] { 0x00, 0x50 }, out response, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// 接收查询MCU版本
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQueryMcuVer(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg queryInfo = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Only Data[0] is read and formatted by GetVersionByByte. No reply is sent.
            queryInfo.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + " MCU_Ver:" + Function.GetVersionByByte(frame.Data[0]);
            this.SendToShowControl(queryInfo);
        }

        /// <summary>
        /// 接收MCU OTA升级文件请求
        /// </summary>
        /// <param name="frame"></param>
        private void RecvMcuOtaContentReq(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg queryInfo = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            //Pid
            //Upgradeversion
            //offset
            //PackageSize
            var offset = Function.BytetoIn32(frame.Data.Skip(9).Take(4).ToArray());
            var PackageSize = frame.Data[frame.Data.Length - 1];
            queryInfo.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + " PID:" + Encoding.Default.GetString(frame.Data.Take(8).ToArray()) + ",UpgradeVer:" + Function.GetVersionByByte(frame.Data[8]) + ",Offset:" + offset + ",PackageSize:" + PackageSize;
            this.SendToShowControl(queryInfo);

            //发送OTA升级包内容
            List<byte> content = new List<byte>();
            // A chunk that would run past the end of OtaBinByte gets status 1 and no data. For
            // example, with a 1000-byte file, offset 960 and size 128, the sum 1088 exceeds 1000,
            // so status is 1. A chunk ending exactly at byte 1000 is served.
            if (offset + PackageSize > this.OtaBinByte.Length)
            {
                content.Add(0x01);
            }
            else
            {
                content.Add(0x00);
            }
            // The PID, version and offset bytes are echoed unchanged so that the MCU can match
            // this answer to its request.
            content.AddRange(frame.Data.Take(8).ToArray());
            content.Add(frame.Data[8]);
            content.AddRange(frame.Data.Skip(9).Take(4).ToArray());
            if (content[0] == 0)
            {
                // The data is read from the same OtaBinByte array whose length and checksum
                // UpgradeOta announced, so that array must not change during an upgrade.
                content.AddRange(this.OtaBinByte.Skip(offset).Take(PackageSize));
            }

            BaseRsp response;
            this.CloudSever.SendData(0x0c, content.ToArray(), out response, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// 接收MCU OTA升级结果
        /// </summary>
        /// <param name="frame"></param>
        private void RecvMcuOtaResultReport(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg resultInfo = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The result frame holds the status in byte 0, where 0 means success, the PID in bytes
            // 1 to 8 and the upgrade version in byte 9. Note that this differs from the request
            // layout above.
            resultInfo.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + " PID:" + Encoding.Default.GetString(frame.Data.Skip(1).Take(8).ToArray()) + ",UpgradeVer:" + Function.GetVersionByByte(frame.Data[9]) + ",Status:" + (frame.Data[0] == 0 ? SingletonInfo.GetInstance().globalresdic["Success"].ToString() : SingletonInfo.GetInstance().globalresdic["Fail"].ToString());
            this.SendToShowControl(resultInfo);

            BaseRsp response;
            // The result is acknowledged with the fixed byte 0x00, whether the upgrade succeeded
            // or failed.
            this.CloudSever.SendData(0x0d, (byte)0x00, out response, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// 接收ota升级是否开启
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOtaUpgrade(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg otaInfo = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // This is the MCU's answer to UpgradeOta. Data[0] equal to 0 shows Success and any
            // other value shows Fail. No reply is sent.
            otaInfo.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() +
                (frame.Data[0] == 0 ? " " + SingletonInfo.GetInstance().globalresdic["OTAUpdatenotification"].ToString() + ":" + SingletonInfo.GetInstance().globalresdic["Success"].ToString() :
                " " + SingletonInfo.GetInstance().globalresdic["OTAUpdatenotification"].ToString() + ":" + SingletonInfo.GetInstance().globalresdic["Fail"].ToString());
            this.SendToShowControl(otaInfo);
        }

        /// <summary>
        /// 接收数据上报记录
        /// </summary>
        /// <param name="frame"></param>
        private void RecvRecordReport(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg reportInfo = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            reportInfo.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // Byte 0 selects the time label, 0 for the gateway and anything else for the MCU.
            // Bytes 1 to 4 are the time and the DP data starts at byte 5. This is the same order
            // that GetReportByte builds for history reports.
            var time = Function.ByteToDateTime(frame.Data.Skip(1).Take(4).ToArray()).ToString("yyyy-MM-dd HH:mm:ss");
            reportInfo.msg += frame.Data[0] == 0 ? " Gateway_Time:" + time : " MCU_Report_Time:" + time;

            // 显示数据点
            bool isDp = false;
            // Skip(5) followed by Take(Length - 5) passes every byte after the fifth. When the
            // payload is shorter than 5 bytes, Take gets a negative count and yields an empty
            // array.
            var dpMsg = this.dataPointBLL.GetDpShowText(frame.Data.Skip(5).Take(frame.Data.Length - 5).ToArray(), this.DataPoint, ref isDp);
            reportInfo.msg += "\r\n" + dpMsg + "\r\n";
            if (!isDp)
            {
                reportInfo.msgType = MsgType.Error;
            }

            this.SendToShowControl(reportInfo);

            BaseRsp response;
            // The record report is acknowledged with the fixed byte 0x10 regardless of the DP
            // result, matching the live-report acknowledgement.
            this.CloudSever.SendData(0x23, (byte)0x10, out response, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// 回复时间同步
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSyncTime(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg otaInfo = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            otaInfo.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            this.SendToShowControl(otaInfo);
            List<byte> date = new List<byte>();
            // Two timestamps are sent, the first the standard time from DateTime.UtcNow and the
            // second the local time.
            date.AddRange(Function.CalculateUTC(DateTime.UtcNow));
            date.AddRange(Function.CalculateUTC(DateTime.Now.ToLocalTime()));
            BaseRsp response;
            // Both time encodings go back to back in one payload, with the request's serial number
            // echoed.
            this.CloudSever.SendData(0x24, date.ToArray(), out response, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// 接收默认处理
        /// </summary>
        /// <param name="frame"></param>
        private void Default(ZigbeeFrame frame)
        {
            // 向提示区发送消息
            ZigbeeFrameMsg cmdInfo = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFMEx"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            // Unknown commands are only shown as errors, so the MCU gets no answer for them.
            this.SendToShowControl(cmdInfo);
        }

        /// <summary>
        /// 向ZigBee控制器发送消息
        /// </summary>
        /// <param name="msg"></param>
        private void SendToShowControl(ZigbeeFrameMsg msg)
        {
            // 向提示区发送消息
            Messenger.Default.Send(msg, MessengerCmd.ZigBeeCloudShowMsg);
        }
        #endregion

        #region 命令

        /// <summary>
        /// 发送唤醒
        /// </summary>
        public void WakeUpMcu()
        {
            BaseRsp response;
            // The serial number 55 AA is the value that WakeUp recognises as the MCU's answer to
            // this wake-up.
            this.CloudSever.SendData(0, (object)null, out response, Ver, new byte[] { 0x55, 0xaa }, null, 10, 5, true);
        }

        /// <summary>
        /// 查询产品信息
        /// </summary>
        public void QueryProInfo()
        {
            this.WakeUpMcu();
            BaseRsp response;
            // The command byte 0x01 leads to RecvProdInfo, which displays the answer and then
            // sends NoticeState.
            this.CloudSever.SendData(0x01, (object)null, out response, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 允许绑定提示
        /// </summary>
        public void StateNotice(byte key)
        {
            this.WakeUpMcu();
            BaseRsp rsp;
            // This uses the same command 0x06 that RecvProdInfo sends automatically, but here the
            // caller picks the byte.
            this.CloudSever.SendData(0x06, key, out rsp, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 查询Mcu版本
        /// </summary>
        public void QueryMcuVer()
        {
            this.WakeUpMcu();
            BaseRsp response;
            // The MCU's answer to command 0x0a is displayed by RecvQueryMcuVer.
            this.CloudSever.SendData(0x0a, (object)null, out response, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 发送OTA升级包
        /// </summary>
        /// <param name="otaPid"></param>
        /// <param name="upgradeVer"></param>
        public void UpgradeOta(string otaPid, string upgradeVer)
        {
            this.WakeUpMcu();
            List<byte> ota = new List<byte>();
            // The PID field is exactly 8 bytes. A shorter PID is left-padded with zeros, so "abc"
            // becomes five zeros followed by a, b and c. A longer PID keeps only its last 8 bytes,
            // so a 10-byte PID loses its first two.
            var pidBytes = Encoding.Default.GetBytes(otaPid);
            if (pidBytes.Length <= 8)
            {
                for (int index = 0; index < (8 - pidBytes.Length); index++)
                {
                    ota.Add(0x00);
                }
                ota.AddRange(pidBytes);
            }
            else
            {
                ota.AddRange(pidBytes.Skip(pidBytes.Length - 8).Take(8));
            }
            // The version string becomes one byte through GetVersionByStr, and the file length
            // follows as four bytes.
            ota.Add(Function.GetVersionByStr(upgradeVer));
            ota.AddRange(Function.Int32toByte(this.OtaBinByte.Length));
            int check = 0;
            // The checksum is the sum of all file bytes taken as values from 0 to 255, then
            // reduced modulo 34. For example, the bytes 0x10, 0x20 and 0x30 sum to 96, and 96 % 34
            // is 28. OtaBinByte must be loaded before this call.
            this.OtaBinByte.ToList().ForEach(p =>
            {
                check += p;
            });
            ota.AddRange(Function.Int32toByte(check % 34));

            // 发送OTA升级包
            BaseRsp response;
            // The MCU later asks for chunks with command 0x0c, which RecvMcuOtaContentReq serves
            // from the same OtaBinByte.
            this.CloudSever.SendData(0x0b, ota.ToArray(), out response, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 管理员密码发送
        /// </summary>
        /// <param name="memberKey">成员key</param>
        /// <param name="optKey">操作类型：0删除、1添加、2修改</param>
        /// <param name="pwdNo">密码编号</param>
        /// <param name="pwd">密码</param>
        public void SendAdminPwd(int memberKey, int optKey, string pwdNo, string pwd)
        {
            this.WakeUpMcu();
            List<byte> content = new List<byte>();
            // The payload starts with the bytes 01 00, followed by the operation, the member and a
            // two-byte password number. The length field is inserted after the first two bytes
            // further down.
            content.Add(0x01);
            content.Add(0x00);
            content.Add((byte)optKey);
            content.Add((byte)memberKey);
            // The password number keeps the last two of the four bytes that Int32toByte returns.
            // int.Parse throws on text that is not an integer, and nothing here catches it.
            content.AddRange(Function.Int32toByte(int.Parse(pwdNo)).Skip(2).Take(2));
            // Only optKey 1 appends the password, prefixed with its byte length. Operations 0 and
            // 2 send no password bytes.
            if (optKey == 0x01)
            {
                var pwdArr = Encoding.Default.GetBytes(pwd);
                content.Add((byte)pwdArr.Length);
                content.AddRange(pwdArr);
            }

            // The length counts every byte after the first two, not itself. On a little-endian
            // machine, Reverse gives big-endian order and the last two bytes are the low 16 bits.
            // For example, adding a 6-character password gives 13 bytes, length 11, and 00 0B is
            // inserted at index 2.
            var length = BitConverter.GetBytes(content.Count - 2);
            Array.Reverse(length);
            content.InsertRange(2, length.Skip(2).Take(2));

            BaseRsp response;
            // Admin commands go out as command 0x04 with serial number 00 00 rather than a new
            // sequence number.
            this.CloudSever.SendData(0x04, content.ToArray(), out response, Ver, new byte[] { 0x00, 0x00 });
        }

        /// <summary>
        /// 发送临时密码
        /// </summary>
        /// <param name="type"></param>
        /// <param name="model"></param>
        public void SendTempPwd(TmpPasswordStatus type, ZigBeeApartmentCloudDoorLockModel model)
        {
            // The payload begins with 0x00 and the three identifiers, and the operation code is
            // inserted in front of them later. Unlike SendAdminPwd, this method sends no wake-up
            // first.
            List<byte> content = new List<byte>();
            content.Add(0x00);
            content.AddRange(Function.Int2ByteArray(Convert.ToInt32(model.CalrebexNo)));
            content.AddRange(Function.Int2ByteArray(Convert.ToInt32(model.ServerNO)));
            content.AddRange(Function.Int2ByteArray(Convert.ToInt32(model.ClockfactoryNO)));
            switch (type)
            {
                // 添加
                case TmpPasswordStatus.Add:
                    // 操作码
                    content.Insert(0, 0x02);
                    // Add and Modify append the start and end times, a one-byte key from
                    // SelectedDisposable and the raw password bytes, with no length prefix. Del,
                    // Freeze, UnFreeze and Clear carry only the identifiers.
                    content.AddRange(Function.CalculateUTC(model.StartTime));
                    content.AddRange(Function.CalculateUTC(model.EndTime));
                    content.Add((byte)model.SelectedDisposable.Key);
                    // 临时密码
                    content.AddRange(Encoding.Default.GetBytes(model.TempPassword));
                    break;

                // 删除
                case TmpPasswordStatus.Del:
                    // 操作码
                    content.Insert(0, 0x03);
                    break;

                // 修改
                case TmpPasswordStatus.Modify:
                    // 操作码
                    content.Insert(0, 0x04);
                    content.AddRange(Function.CalculateUTC(model.StartTime));
                    content.AddRange(Function.CalculateUTC(model.EndTime));
                    content.Add((byte)model.SelectedDisposable.Key);
                    // 临时密码
                    content.AddRange(Encoding.Default.GetBytes(model.TempPassword));
                    break;

                // 冻结
                case TmpPasswordStatus.Freeze:
                    // 操作码
                    content.Insert(0, 0x05);
                    break;

                // 解冻
                case TmpPasswordStatus.UnFreeze:
                    // 操作码
                    content.Insert(0, 0x06);
                    break;

                // 清空
                case TmpPasswordStatus.Clear:
                    // 操作码
                    content.Insert(0, 0x07);
                    break;

                default:
                    // An unlisted operation is only logged, and nothing is sent.
                    CommonPara.Log.Info("ZigBee公寓门锁云调试助手-临时密码管理操作类型错误：" + type);
                    return;
            }

            // This is the same length step as in SendAdminPwd: it counts the bytes after the
            // operation code and the 0x00, and inserts them as two bytes at index 2.
            var length = BitConverter.GetBytes(content.Count - 2);
            Array.Reverse(length);
            content.InsertRange(2, length.Skip(2).Take(2));

            BaseRsp response;
            this.CloudSever.SendData(0x04, content.ToArray(), out response, Ver, new byte[] { 0x00, 0x00 });
        }

        /// <summary>
        /// 发送房卡
        /// </summary>
        /// <param name="type"></param>
        /// <param name="model"></param>
        public void SendCard(TmpPasswordStatus type, ZigBeeApartmentCloudDoorLockModel model)
        {
            List<byte> content = new List<byte>();
            content.Add(0x00);
            // The payload holds the card number after 0x00. Add and Modify append the card type
            // and the start and end times. Only Add also appends the card data, prefixed with its
            // byte length.
            content.AddRange(Function.Int2ByteArray(Convert.ToInt32(model.CardNo)));
            switch (type)
            {
                // 添加
                case TmpPasswordStatus.Add:
                    // 操作码
                    content.Insert(0, 0x24);
                    content.Add((byte)model.SelectedCardType.Key);
                    content.AddRange(Function.CalculateUTC(model.CardStartTime));
                    content.AddRange(Function.CalculateUTC(model.CardEndTime));
                    // 卡数据
                    var dataArr = Encoding.Default.GetBytes(model.CardData);
                    content.Add((byte)dataArr.Length);
                    content.AddRange(dataArr);
                    break;

                // 删除
                case TmpPasswordStatus.Del:
                    // 操作码
                    content.Insert(0, 0x25);
                    break;

                // 修改
                case TmpPasswordStatus.Modify:
                    // 操作码
                    content.Insert(0, 0x26);
                    content.Add((byte)model.SelectedCardType.Key);
                    content.AddRange(Function.CalculateUTC(model.CardStartTime));
                    content.AddRange(Function.CalculateUTC(model.CardEndTime));
                    break;

                // 冻结
                case TmpPasswordStatus.Freeze:
                    // 操作码
                    content.Insert(0, 0x27);
                    break;

                // 解冻
                case TmpPasswordStatus.UnFreeze:
                    // 操作码
                    content.Insert(0, 0x28);
                    break;

                // Clear has no case here, so a Clear request for cards is logged and not sent.
                default:
                    CommonPara.Log.Info("ZigBee公寓门锁云调试助手-房卡管理操作类型错误：" + type);
                    return;
            }

            // The length is computed the same way as for passwords: the count of bytes after the
            // first two, inserted as two bytes at index 2.
            var length = BitConverter.GetBytes(content.Count - 2);
            Array.Reverse(length);
            content.InsertRange(2, length.Skip(2).Take(2));

            BaseRsp response;
            this.CloudSever.SendData(0x04, content.ToArray(), out response, Ver, new byte[] { 0x00, 0x00 });
        }
        #endregion

        #region DP数据上报

        /// <summary>
        /// 发送DP数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dType"></param>
        /// <param name="tType"></param>
        /// <param name="devId"></param>
        /// <returns></returns>
        public bool ReportCmd(object data, DpDataType dType, int tType, string devId)
        {
            // 唤醒mcu
            BaseRsp wakeRsp;
            // This wake-up is the same as the one WakeUpMcu sends, written out inline.
            this.CloudSever.SendData(0, (byte[])null, out wakeRsp, Ver, new byte[] { 0x55, 0xaa }, null, 10, 5, true);

            // 命令字
            var cmd = dType == DpDataType.Normal ? (byte)0x04 : (byte)0x23;
            // A DPCmdInfo supplies its bytes and is also passed through to SendData. Any other
            // data goes through the as cast below, which yields null for anything that is not a
            // byte array.
            if (data is DPCmdInfo)
            {
                // 发送
                var info = data as DPCmdInfo;
                BaseRsp response;
                // The result is SendData's own return value. Command 0x04 carries live DP data and
                // command 0x23 carries history records.
                return this.CloudSever.SendData(cmd, this.GetReportByte(info.DpCmdBytes, dType, (DpTimeType)tType), out response, this.Ver, Function.GetSeq(), info);
            }

            //  发送
            BaseRsp response1;
            return this.CloudSever.SendData(cmd, this.GetReportByte(data as byte[], dType, (DpTimeType)tType), out response1, this.Ver, Function.GetSeq());
        }

        /// <summary>
        /// 获取透传上报的数据
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="dType"></param>
        /// <param name="tType"></param>
        /// <returns></returns>
        private byte[] GetReportByte(byte[] bytes, DpDataType dType, DpTimeType tType)
        {
            // Live reports are sent unchanged. History reports get a source byte, 0x00 for GetWay
            // and 0x01 otherwise, followed by the current local time from CalculateUTC and then
            // the DP bytes. RecvRecordReport reads incoming history frames in this same order.
            if (dType == DpDataType.Normal)
            {
                return bytes;
            }

            // 历史数据
            var resList = new List<byte>() { tType == DpTimeType.GetWay ? (byte)0x00 : (byte)0x01 };
            resList.AddRange(Function.CalculateUTC(DateTime.Now));
            resList.AddRange(bytes);
            return resList.ToArray();
        }
        #endregion
    }
}
