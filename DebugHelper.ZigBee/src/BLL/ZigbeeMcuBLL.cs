/*
 * Plays the module side of a Zigbee MCU serial protocol for a debugging tool. Start registers a
 * frame filter on zigbeeMcuSever, and DataRecieved logs each matching frame and hands it to
 * DataAnalysis. DataAnalysis dispatches on the first command byte to a handler that posts a
 * display message on the "ZigbeeMcuShowMsg" channel and usually replies with the frame's own
 * serial number. The public methods let the page send commands on its own, each with a fresh
 * sequence from Function.GetSeq. OTA runs as a chain: the 0x0C notify stores the target version
 * and size in DataModel and requests the first chunk; each 0x0D response saves data and requests
 * the next chunk until the size is reached, then a 0x0E result is sent. DataModel and
 * zigbeeMcuSever must be assigned before frames arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using DebugHelper.Common.Model;
using DebugHelper.Common;
using DebugHelper.Common.Model.Data;
using Tuya.Module;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.ZigBee.Model;
using DebugHelper.ZigBee.BLL;
using Tuya.Util;
using DebugHelper.Common.Help;
using System.IO;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.ZigBee.BLL
{
    /// <summary>
    /// MCU协议BLL
    /// </summary>
    public class ZigbeeMcuBLL : BaseDataBLL
    {

        /// <summary>
        /// MCU协议数据模型
        /// </summary>
        public ZigbeeMcuModel DataModel;

        /// <summary>
        /// ZigbeeMcu协议服务类
        /// </summary>
        public ZigbeeMcuSever zigbeeMcuSever;

        /// <summary>
        /// 接收数据拦截模板
        /// </summary>
        private readonly ZigbeeFrame frame_pattern;

        /// <summary>
        /// dp数据源
        /// </summary>
        public DpModel dpmodel;

        /// <summary>
        /// 产品PID
        /// </summary>
        public string Pid { get; set; }

        /// <summary>
        /// 当前固件版本
        /// </summary>
        public string ProVer { get; set; }

        /// <summary>
        /// 协议版本
        /// </summary>
        public byte[] Ver = new byte[] { 0x02 };

        /// <summary>
        /// OTA固件存储文件夹
        /// </summary>
        private string rootDir;

        /// <summary>
        /// OTA本地文件路径
        /// </summary>
        private string localOtaFilePath;

        /// <summary>
        /// 构造方法
        /// </summary>
        public ZigbeeMcuBLL()
        {
            // The template matches frames with header 0x55 0xAA and this protocol version. Field
            // initializers run before the constructor body, so Ver already holds 0x02 here.
            this.frame_pattern = new ZigbeeFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = Ver
            };
            // OTA chunks are later written under this folder. Creating it up front means
            // RecvOtaUpgradeNotify can build a file path in it without checking first.
            this.rootDir = System.IO.Path.Combine(CommonPara.CalrebexDebugPath, @"ZigBee\GeneralProtocol");
            if (!Directory.Exists(this.rootDir))
            {
                Directory.CreateDirectory(this.rootDir);
            }
        }

        /// <summary>
        /// 打开调试页面的时候注册帧拦截
        /// </summary>
        public void Start()
        {
            // Registration happens only when a server is assigned and its connection is open.
            // Otherwise Start does nothing, and no frame reaches DataRecieved.
            if (this.zigbeeMcuSever != null && this.zigbeeMcuSever.ConnectEntity.IsOpen)
            {
                // From here on, every frame matching frame_pattern is delivered to DataRecieved.
                this.zigbeeMcuSever.FrameHandler.RegisterFrameReceivedHandler(frame_pattern, DataRecieved);
            }
        }

        /// <summary>
        /// 离开调试页面的时候关闭串口
        /// </summary>
        public  void Stop()
        {
            // 关闭串口
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// 获取Mcu处理过后的帧数据拦截处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="frame"></param>
        public void DataRecieved(object sender, ZigbeeFrame frame)
        {
            // Exceptions from the byte conversion or from any synchronous handler end up in the
            // catch below, for example an IndexOutOfRangeException when frame.Data is too short
            // for the indexes a handler reads. Exceptions thrown inside the Task.Run bodies of the
            // OTA handlers run on another thread and are not caught here.
            try
            {
                // The frame is rebuilt into raw bytes only so the log line can show it as hex.
                byte[] rcBuf = CommunicationHelper.ConvertFrameToBytes(frame, (FrameFieldType)15).ToArray();
                CommonPara.Log.Info(CommonPara.DebugMcuName + "-接收的串口数据为：" + Function.ByteToHexStr(rcBuf));
                this.DataAnalysis(frame);
            }
            catch (Exception exp)
            {
                // The full exception goes to the log, while only its message is shown to the user.
                CommonPara.Log.Error($"{CommonPara.DebugMcuName}-接收串口数据异常：{exp}");
                Messenger.Default.Send(exp.Message, MessengerCmd.SendCommonMessageShow);
            }

        }

        /// <summary>
        /// 数据解析处理
        /// </summary>
        /// <param name="frame"></param>
        public void DataAnalysis(ZigbeeFrame frame)
        {
            // Dispatch uses only the first CMD byte. Commands 0x05 and 0x06 share Report, 0x07 is
            // ignored with no message, and any unlisted command goes to Default, which marks the
            // message as an error.
            switch (frame.CMD[0])
            {
                case 0x01: //选择模组产品信息上报 
                    SelectProInfo(frame);
                    break;
                case 0x02: //模组联网状态
                    ReportModuleNetwork(frame);
                    break;
                case 0x03: //配置模组动作指令下发
                    RecvConfModule(frame);
                    break;
                case 0x04: //指令下发
                    CmdLower(frame);
                    break;
                case 0x05: //状态信息上报（030404）
                    Report(frame);
                    break;
                case 0x06: //命令透传（030406）
                    Report(frame); 
                    break;
                case 0x07:
                    break;
                case 0x08: //产测功能检测
                    FunctionTest(frame);
                    break;
                case 0x09: //按键信息查询
                    RecvQueryKeyInfo(frame);
                    break;
                case 0x0A: //场景唤醒
                    SceneWakeup(frame);
                    break;
                case 0x0B: //OTA版本查询
                    RecvOtaVersionReq(frame);
                    break;
                case 0x0C: //OTA固件升级
                    RecvOtaUpgradeNotify(frame);
                    break;
                case 0x0D: //OTA固件内容请求
                    RecvOtaUpgradeContent(frame);
                    break;
                case 0x0E: //OTA固件升级结果
                    RecvOtaUpgradeResult(frame);
                    break;
                case 0x24: //校时
                    SynchronizationTime(frame);
                    break;
                default:
                    Default(frame);
                    break;
            }
        }

        /// <summary>
        /// 指令下发
        /// </summary>
        /// <param name="frame"></param>
        private void CmdLower(ZigbeeFrame frame)
        {
            // The display message is posted before the reply is sent.
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");
            // The received Data is echoed back under command 0x05 with the incoming serial number.
            // A failed send ends the method, which has nothing after it anyway.
            if (!this.zigbeeMcuSever.SendData((byte)0x05, msg.Data.Data, out BaseRsp rsp, Ver, frame.SerialNumber, null, 10, 5))
                return;

        }

        /// <summary>
        /// 场景唤醒
        /// </summary>
        /// <param name="frame"></param>
        private void SceneWakeup(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Only a first data byte of 0x01 counts as success. Every other value is shown as a
            // failure with the error type.
            if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["SWUS"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["SWUF"].ToString();
                msg.msgType = MsgType.Error;
            }

            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");
        }

        /// <summary>
        /// 固件OTA版本查询
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOtaVersionReq(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["OTAverReq"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");

            // When DataModel.ProVer is null or empty, "1.0.0" is used. The helper turns the string
            // into the single version byte sent in the reply.
            byte ver = Function.GetVersionByStr(string.IsNullOrEmpty(DataModel.ProVer) ? "1.0.0" : DataModel.ProVer);
            if (!this.zigbeeMcuSever.SendData((byte)0x0B, ver, out BaseRsp rsp, Ver, frame.SerialNumber, null, 10, 5))
                return;
        }

        /// <summary>
        /// OTA固件升级通知
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOtaUpgradeNotify(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["OTAUpdateNotification"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // The notify payload is laid out as follows: bytes 0–7 are the PID decoded with
            // Encoding.Default, byte 8 is the offered version, bytes 9–12 are the file size, and
            // bytes 13–16 are the checksum.
            string pid = Encoding.Default.GetString(frame.Data.Take(8).ToArray());
            string upVer = Function.GetVersionByByte(frame.Data[8]);
            int fileSize = Function.BytetoIn32(frame.Data.Skip(9).Take(4).ToArray());
            int checksum = Function.BytetoIn32(frame.Data.Skip(13).Take(4).ToArray());
            msg.msg += $"\r\nPid: {pid},UpgradeVer: {upVer},FileSize: {fileSize},Checksum: {Function.BytetoIn32(frame.Data.Skip(13).Take(4).ToArray())}";

            // Status 0 means accept. The version comparison runs only when ProVer parses, because
            // of the && short-circuit. If upVer is then not a valid Version string, new Version
            // throws, DataRecieved catches it, and no reply is sent.
            byte status = 0;
            // Status 1 rejects the upgrade when the PID differs or when the offered version is not
            // newer than the current one; an empty current version rejects no version. Only status
            // 0 starts a download.
            if (pid != DataModel.Pid)
            {
                status = 1;
                msg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["InconsistentPid"].ToString();
                msg.msgType = MsgType.Error;
            }
            else if (Version.TryParse(DataModel.ProVer, out Version current) && current >= new Version(upVer))
            {
                status = 1;
                msg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["CurrentVerNew"].ToString();
                msg.msgType = MsgType.Error;
            }

            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");
            // The reply goes out for both outcomes before the early return below, and its result
            // is not checked.
            this.zigbeeMcuSever.SendData((byte)0x0C, status, out BaseRsp rsp, Ver, frame.SerialNumber, null, 10, 5);

            if (status != 0) 
                return;

            // RecvOtaUpgradeContent reads FirmwareSize to detect the end of the download.
            // RecvOtaUpgradeResult copies UpgradeVer into ProVer on success.
            DataModel.UpgradeVer = upVer;
            DataModel.FirmwareSize = fileSize.ToString();

            // The first chunk request runs off the receiving thread, so DataAnalysis returns at
            // once.
            Task.Run(() =>
            {
                //延迟5ms,左右控件同时刷新，会造成假死闪退
                System.Threading.Thread.Sleep(5);
                // A negative offset becomes 0, and a package size of 0 or less becomes 1. For
                // example, PackageOffset -5 and PackageSize 0 give a request at offset 0 for 1
                // byte.
                int offset = DataModel.PackageOffset < 0 ? 0 : DataModel.PackageOffset;
                int onePackageSize = DataModel.PackageSize <= 0 ? 1 : DataModel.PackageSize;
                // An offset past the file size aborts with a message. An offset equal to the size
                // still sends a request.
                if(fileSize<offset)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OffsetOut"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }

                //发送第一包OTA包
                CommonPara.Log.Info(CommonPara.DebugMcuName + $"-OTA固件内容请求，包偏移：{offset}，每包大小：{onePackageSize}");
                // The request payload is the PID and version (the first 9 notify bytes), then a
                // 4-byte offset, then a 1-byte length. The byte cast keeps only the low 8 bits, so
                // a PackageSize of 300 is sent as 44.
                List<byte> content = new List<byte>();
                content.AddRange(frame.Data.Take(9).ToArray());
                content.AddRange(Function.Int32toByte(offset));
                content.Add((byte)onePackageSize);
                //初始化固件下载本地文件
                localOtaFilePath = Path.Combine(rootDir, "ota_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".bin");
                // Requests started by this side carry serial number 0x0000 rather than echoing the
                // frame's number.
                if (!this.zigbeeMcuSever.SendData((byte)0x0D, content.ToArray(), out BaseRsp repls, Ver, new byte[] { 0x00, 0x00 }, null, 10, 5))
                    return;
            });
        }

        /// <summary>
        /// OTA固件包回应
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOtaUpgradeContent(ZigbeeFrame frame)
        {
            // Messages for both success and failure carry the frame, so the display can show the
            // raw chunk.
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // A first byte of 0x00 means the chunk came back successfully. Any other value is
            // shown as a failure.
            if (frame.Data[0] != 0x00)
            {
                msg.msgType = MsgType.Error;
                msg.msg = SingletonInfo.GetInstance().globalresdic["OTAFirmwarecontentrequest_fail"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OTAFirmwarecontentrequest_success"].ToString();
            }
            // The response is one byte longer than the request: byte 0 is the status, bytes 1–8
            // are the PID, byte 9 is the version, bytes 10–13 are the offset, and the rest is
            // firmware data. A 30-byte Data field therefore carries 16 data bytes.
            string pid = Encoding.Default.GetString(frame.Data.Skip(1).Take(8).ToArray());
            string upVer = Function.GetVersionByByte(frame.Data[9]);
            int offset = Function.BytetoIn32(frame.Data.Skip(10).Take(4).ToArray());
            int dataLen = frame.Data.Length-14;
            msg.msg += $"\r\nPid: {pid}, UpgradeVer: {upVer}, Offset: {offset}, PackageLen: {dataLen}";
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");

            //成功则发送下一包
            if (frame.Data[0] != 0x00)
                return;

            Task.Run(() =>
            {
                //延迟5ms,左右控件同时刷新，会造成假死闪退
                System.Threading.Thread.Sleep(5);
                // FirmwareSize must have been set by RecvOtaUpgradeNotify, and int.Parse throws if
                // it does not hold a number.
                int fileSize = int.Parse(DataModel.FirmwareSize);
                List<byte> content = new List<byte>();
                if (dataLen > 0)
                {
                    // The last argument is true only when this chunk reaches or passes the file
                    // size. Empty chunks are not saved.
                    base.SaveFile(localOtaFilePath, frame.Data.Skip(14).Take(frame.Data.Length - 14).ToArray(),(offset+dataLen>=fileSize));
                }

                // The download is complete once offset plus chunk length reaches the size. For
                // example, fileSize 100, offset 96 and dataLen 4 give 100 >= 100, so the result is
                // sent instead of another request.
                if (offset + dataLen >= fileSize)
                {
                    //参数：没有异常结束升级
                    content.Add((byte)0x00);
                    // The result payload is status 0x00 followed by the 9 bytes of PID and version
                    // copied from the response, under a fresh sequence number.
                    content.AddRange(frame.Data.Skip(1).Take(9));
                    if (!this.zigbeeMcuSever.SendData((byte)0x0E, content.ToArray(), out BaseRsp repls, Ver, Function.GetSeq(), null, 10, 5))
                        return;
                }
                else
                {
                    //发送下一包
                    content.AddRange(frame.Data.Skip(1).Take(9));
                    // The next offset continues right after the bytes just received.
                    content.AddRange(Function.Int32toByte(offset + dataLen));
                    int onePackageSize = DataModel.PackageSize <= 0 ? 1 : DataModel.PackageSize;
                    // The last request is trimmed to the bytes remaining. For example, fileSize
                    // 100, offset 64, dataLen 32 and PackageSize 32 give 128 > 100, so 100 − 96 =
                    // 4 bytes are requested.
                    if (offset + dataLen + onePackageSize > fileSize)
                    {
                        content.Add((byte)(fileSize - offset - dataLen));
                    }
                    else
                    {
                        // This uses PackageSize with the same clamp to at least 1 that
                        // applies to the first request.
                        content.Add((byte)onePackageSize);
                    }
                    // Like the first request, follow-up requests use serial number 0x0000. A
                    // failed send ends the chain.
                    if (!this.zigbeeMcuSever.SendData((byte)0x0D, content.ToArray(), out BaseRsp rsp, Ver, new byte[] { 0x00, 0x00 }, null, 10, 5))
                        return;
                }
            });
        }

        /// <summary>
        /// OTA固件升级结果
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOtaUpgradeResult(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // A nonzero first byte reports a failed upgrade. On 0x00 the stored target version
            // becomes the current one.
            if (frame.Data[0] != 0x00)
            {
                msg.msgType = MsgType.Error;
                msg.msg = SingletonInfo.GetInstance().globalresdic["OTAUpdate_fail"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OTAUpdate_success"].ToString();
                // Later version queries and notify checks compare against this new ProVer.
                DataModel.ProVer = DataModel.UpgradeVer; //刷新界面显示
            }
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");
        }

        /// <summary>
        /// 产测功能检测
        /// </summary>
        /// <param name="frame"></param>
        private void FunctionTest(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // A first byte of 0x01 means the test passed, and byte 1 is appended as a number. On
            // failure, byte 1 values 0x00 and 0x01 pick specific texts, and any other value falls
            // back to the generic RIFM text.
            if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["SignalStrength"].ToString() + frame.Data[1];
            }
            else
            {
                msg.msgType = MsgType.Error;
                if (frame.Data[1] == 0x00)
                {
                    msg.msg = SingletonInfo.GetInstance().globalresdic["functestfail2"].ToString();
                }
                else if (frame.Data[1] == 0x01)
                {
                    msg.msg = SingletonInfo.GetInstance().globalresdic["functestfail3"].ToString();
                }
                else
                {
                    msg.msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString();
                }
            }
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");
        }

        /// <summary>
        /// 发送按键总数
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQueryKeyInfo(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");

            // The key count must fit in one byte, so it is clamped to 0–255. For example, 300 is
            // sent as 255 and −1 as 0.
            int totalKey = DataModel.TotalKeys < 0 ? 0 : (DataModel.TotalKeys > 255 ? 255 : DataModel.TotalKeys);
            // The reply carries the clamped count under the query's own serial number.
            if (!this.zigbeeMcuSever.SendData((byte)0x09, (byte)totalKey, out BaseRsp rsp, Ver, frame.SerialNumber, null, 10, 5))
                return;
        }

        /// <summary>
        /// 时间同步
        /// </summary>
        /// <param name="frame"></param>
        private void SynchronizationTime(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message1"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Both values are 4-byte second counts from 1970-01-01: the first is shown as standard
            // time and the second as local time. Neither is converted between time zones.
            DateTime UTC = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(Function.BytetoIn32(frame.Data.Skip(0).Take(4).ToArray()));
            DateTime localTime = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(Function.BytetoIn32(frame.Data.Skip(4).Take(4).ToArray()));
            msg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["StandardTime"].ToString() + ": " + UTC.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n";
            msg.msg += SingletonInfo.GetInstance().globalresdic["LocalTime"].ToString() + ": " + localTime.ToString("yyyy-MM-dd HH:mm:ss");
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");
        }

        /// <summary>
        /// 默认处理
        /// </summary>
        /// <param name="frame"></param>
        private void Default(ZigbeeFrame frame)
        {
            // Frames with unlisted commands are only displayed, with the error type, and get no
            // reply.
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error,
            };
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");
        }

        /// <summary>
        /// 上报数据
        /// </summary>
        private void Report(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // A first byte of 0x01 selects Message2, and any other value selects Message3.
            // Commands 0x05 and 0x06 share this logic.
            if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["Message2"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["Message3"].ToString();
            }
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");
        }

        /// <summary>
        /// 选择产品信息
        /// </summary>
        private void SelectProInfo(ZigbeeFrame frame)
        {
            // The display message is posted before the product info reply is sent.
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message4"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");

            // The reply uses this class's Pid and ProVer properties. These are separate from
            // DataModel.Pid and DataModel.ProVer, which the OTA handlers use.
            SelectProInfo selectinfo = new SelectProInfo()
            {
                Pid = Pid,
                Ver = ProVer
            };
            // The info is sent as a JSON string built by the base helper, under the incoming
            // serial number.
            if (!this.zigbeeMcuSever.SendData((byte)0x01, base.GetRemoveNullJosnStr(selectinfo), out BaseRsp rsp, Ver, frame.SerialNumber, null, 10, 5))
                return;
        }

        /// <summary>
        /// 上报联网状态(030402)
        /// </summary>
        /// <param name="frame"></param>
        private void ReportModuleNetwork(ZigbeeFrame frame)
        {
            // The empty-body reply is sent first, before the status is interpreted. Its result is
            // ignored.
            this.zigbeeMcuSever.SendData<BaseReq, BaseRsp>((byte)0x02, null, out BaseRsp rsp, Ver, frame.SerialNumber, null, 10, 5);

            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Status bytes 0x00, 0x01 and 0x02 map to display texts. Any other value leaves
            // msg.msg unset but still posts the message.
            switch (frame.Data[0])
            {
                case 0x00:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["state0"].ToString();
                    break;
                case 0x01:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["state1"].ToString();
                    break;
                case 0x02:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["state10"].ToString();
                    break;
            }
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");
        }

        /// <summary>
        /// 接收配置模组下发
        /// </summary>
        /// <param name="frame"></param>
        private void RecvConfModule(ZigbeeFrame frame)
        {
            // Configuration frames from the other side are only displayed, with no reply.
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(msg, "ZigbeeMcuShowMsg");   
        }

        /// <summary>
        /// 配置模组
        /// </summary>
        public void ConfigModular()
        {
            // Command 0x03 with body 0x01 asks for configuration. ResetModular uses the same
            // command with body 0x00.
            if (!this.zigbeeMcuSever.SendData((byte)0x03, (byte)0x01, out BaseRsp rsp, Ver, Function.GetSeq(), null, 10, 5))
                return;
        }

        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        public void ResetModular()
        {
            // Body 0x00 under command 0x03 requests the factory reset.
            if (!this.zigbeeMcuSever.SendData((byte)0x03, (byte)0x00, out BaseRsp rsp, Ver, Function.GetSeq(), null, 10, 5))
                return;
        }

        /// <summary>
        /// 时间同步
        /// </summary>
        public void TimeSynchronization()
        {
            // Only a time request with no body is sent here. The answer comes back as command 0x24
            // and is decoded by SynchronizationTime.
            if (!this.zigbeeMcuSever.SendData<BaseReq, BaseRsp>((byte)0x24, null, out BaseRsp rsp, Ver, Function.GetSeq(), null, 10, 5))
                return;
        }

        /// <summary>
        /// 产测功能检测
        /// </summary>
        public void FunctionTest()
        {
            // A channel value is required. Without it, a prompt is shown and nothing is sent.
            if (String.IsNullOrEmpty(DataModel.ChannelValue))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_EnterChannelVal"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // int.Parse throws on non-numeric text, and this method does not catch it. The byte
            // cast keeps only the low 8 bits, so 256 is sent as 0.
            if (!this.zigbeeMcuSever.SendData((byte)0x08, (byte)int.Parse(DataModel.ChannelValue), out BaseRsp rsp, Ver, Function.GetSeq(), null, 10, 5))
                return;
        }
        /// <summary>
        /// 场景唤醒
        /// </summary>
        public void SceneWakeup()
        {
            // The key id is clamped to 0–255 so it fits the single body byte. For example, 400 is
            // sent as 255.
            int keyId = DataModel.KeyId < 0 ? 0 : (DataModel.KeyId > 255 ? 255 : DataModel.KeyId);
            // Each wakeup request uses a fresh sequence number. The reply is handled by the
            // private SceneWakeup overload.
            if (!this.zigbeeMcuSever.SendData((byte)0x0A, (byte)keyId, out BaseRsp rsp, Ver, Function.GetSeq(), null, 10, 5))
                return;
        }

        /// <summary>
        /// 上报命令
        /// </summary>
        /// <param name="data">命令数据</param>
        /// <returns></returns>
        public bool ReportCmd(object data, DpDataType dType, int tType, string devId)
        {
            //根据上报模式切换上报指令
            byte cmd = DataModel.Reportmode == ReportMode.Active ? (byte)0x06 : (byte)0x05;
            
            // The command byte is 0x06 in Active report mode and 0x05 otherwise. A DPCmdInfo sends
            // its DpCmdBytes and is also passed to SendData.
            if (data is DPCmdInfo)//批量下发
            {
                DPCmdInfo cmdInfo = data as DPCmdInfo;
                return this.zigbeeMcuSever.SendData(cmd, cmdInfo.DpCmdBytes, out BaseRsp rsp1, Ver, Function.GetSeq(), cmdInfo, 10, 5);
            }
            // Any other object goes through "as byte[]", so anything that is not a byte array is
            // passed as null. The method returns whatever SendData reports.
            return this.zigbeeMcuSever.SendData(cmd, data as byte[], out BaseRsp rsp, Ver, Function.GetSeq(), null, 10, 5);
        }
    }
}
