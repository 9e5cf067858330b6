/*
 * Acts as the Zigbee module side of a serial link to a door-lock MCU, for debugging. Frames that
 * match the 0x55 0xAA header pattern arrive in DataRecieved. DataAnalysis routes each one by its
 * command byte to a handler, which posts a readable message to the UI through the MVVM Light
 * messenger and, for several commands, writes a reply back through zigbeeMcuSever. The public
 * methods in the send region push commands and lock records to the MCU, usually after a wake
 * frame. State carries across calls: the OTA offset, packet size, PID and version drive the
 * firmware transfer that a 0x0B frame starts. A counter in SingletonInfo tracks the remaining 0x0C
 * packet replies until a 0x0D result is sent, and the sequence bytes from a 0x15 report are kept
 * for RemotePasswordUnlock.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using System;
using System.Collections.Generic;
using Tuya.Module;
using Tuya.Util;
using System.Linq;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using Newtonsoft.Json;
using GalaSoft.MvvmLight.Messaging;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using DebugHelper.ZigBee.Model;

namespace DebugHelper.ZigBee.BLL
{
    /// <summary>
    /// SerialPortName and GetRemoveNullJosnStr are not declared here and come from BaseDataBLL,
    /// which this class extends.
    /// </summary>
    public class ZigbeeMcuDoorClockBLL : BaseDataBLL
    {
        /// <summary>
        /// The constructor does not set this field. Every reply path and every send method
        /// dereferences it, so it must be assigned before Start or any command method is called;
        /// otherwise those calls throw NullReferenceException.
        /// </summary>
        public ZigbeeMcuDoorClockSever zigbeeMcuSever;
        /// <summary>
        /// Built once in the constructor and handed to the frame handler in Start as the pattern
        /// for the frames DataRecieved receives. It is readonly, so the header and version cannot
        /// be swapped after construction.
        /// </summary>
        readonly ZigbeeFrame frame_pattern;
        public string Pid { get; set; } // PID 
        /// <summary>
        /// Read by OTAVersionRequest as three dot-separated integers, and sent with Pid in the 0x01
        /// product-info reply. A value with fewer than three parts makes OTAVersionRequest throw,
        /// and DataRecieved reports the error.
        /// </summary>
        public string ProVer { get; set; } // 当前产品版本
        /// <summary>
        /// Passed as the version argument of every SendData call in this class. The constructor
        /// also copies it into frame_pattern, which works because field initializers run before the
        /// constructor body.
        /// </summary>
        public byte[] Ver = new byte[] { 0x03 };//Zigbee协议版本

        public DpModel dpmodel;
        /// <summary>
        /// Parsed with int.Parse when the object is built, so a non-numeric default throws during
        /// construction. It is the byte offset of the first firmware packet requested, and it is
        /// reset to the default at transfer start if negative.
        /// </summary>
        public int OtaOffset = int.Parse(CommonPara.DefaultOtaFileOffset);//偏移量
        /// <summary>
        /// Both this field and OtaUpgradeVer are written by the OTA task when a transfer begins and
        /// shown to the UI after the last packet reply. OtaUpgradeVer also becomes the version that
        /// a later 0x0B notification must exceed to start a new transfer.
        /// </summary>
        public string OtaFirmwarePid;
        public string OtaUpgradeVer;
        /// <summary>
        /// Number of firmware bytes requested per 0x0C packet. It must stay within 1..255 because
        /// the length travels in a single byte; values outside that range are replaced by the
        /// default when a transfer starts.
        /// </summary>
        public int OtaPackageSize = int.Parse(CommonPara.DefaultOtaPackageSize);//数据包大小
        public ZigbeeMcuDoorClockBLL()
        {
            frame_pattern = new ZigbeeFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = Ver
            };
        }

        /// <summary>
        /// 开始串口监听
        /// </summary>
        public void Start()
        {
            // If the server is missing or its port is closed, nothing is registered and no error
            // is raised, so no frames will reach DataRecieved.
            if (zigbeeMcuSever != null && zigbeeMcuSever.ConnectEntity.IsOpen)
            {
                zigbeeMcuSever.FrameHandler.RegisterFrameReceivedHandler<ZigbeeFrame>(frame_pattern, DataRecieved);
            }
        }
        /// <summary>
        /// 停止串口监听
        /// </summary>
        public void Stop()
        {
            // The frame handler registered in Start is not removed here. Stop only posts
            // SerialPortName under the CloseSerialPort token and leaves closing the port to
            // whoever listens for that token.
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }
        /// <summary>
        ///  接收数据
        /// </summary>
        public void DataRecieved(object sender, ZigbeeFrame frame)
        {
            try
            {
                // The parsed frame is flattened back into its full byte form only for the hex log
                // line; DataAnalysis still works on the parsed frame.
                var recieveData = CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.All).ToArray();//转换校验和前端口接收数据
                CommonPara.Log.Info(CommonPara.DebugMcuName + "-接收的串口数据为：" + Function.ByteToHexStr(recieveData));
                // Any exception from the handlers ends up in the catch below. That includes the
                // rethrow in CmdLower and index errors when a frame's Data is shorter than a
                // handler expects.
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                // Errors are logged and shown as a UI message rather than rethrown, so they do not
                // propagate back into the frame handler that called DataRecieved.
                CommonPara.Log.Error(CommonPara.DebugMcuName + "-接收串口数据异常：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }
        #region 数据解析命令
        public void DataAnalysis(ZigbeeFrame frame)
        {
            // Only the first CMD byte selects the handler. Commands 0x03, 0x05 and 0x09, and any
            // command not listed, get the generic display in Default.
            switch (frame.CMD[0])
            {
                case 0x00:
                    {
                        ArouseMCU(frame);
                        break;
                    }
                case 0x01:
                    {
                        SelectProInfo(frame);
                        break;
                    }

                case 0x02:
                    {
                        ReportModuleNetwork(frame);
                        break;
                    }
                case 0x03:
                    {
                        Default(frame);
                        break;
                    }
                case 0x04:
                    {
                        CmdLower(frame);
                        break;
                    }
                case 0x05:
                    {
                        Default(frame);
                        break;
                    }
                case 0x06:
                    {
                        ZigbeeTransactionNotice(frame);
                        break;
                    }
                case 0x07:
                    {
                        DynamicPasswordUnlockResponse(frame);
                        break;
                    }
                case 0x08:
                    {
                        // A 0x08 frame is dropped: it is neither displayed nor answered.
                        break;
                    }
                case 0x09:
                    {
                        Default(frame);
                        break;
                    }
                case 0x0A:
                    {
                        OTAVersionRequest(frame);
                        break;
                    }
                case 0x0B:
                    {
                        OTAUpdateNotification(frame);
                        break;
                    }
                case 0x0C:
                    {
                        OTAFirmwareContentRequest(frame);
                        break;
                    }
                case 0x0D:
                    {
                        UpgradeResultresponse(frame);
                        break;
                    }
                case 0x23://请求模块复位
                    {
                        // Despite the case label's text, ZigbeeState only maps the first data byte
                        // to a state message; it sends no reply.
                        ZigbeeState(frame);
                        break;

                    }
                case 0x24:
                    {
                        SynchronizationTime(frame);
                        break;
                    }
                default:
                    // Unknown commands are still shown, so unexpected traffic stays visible in the
                    // UI.
                    Default(frame);
                    break;
            }
        }

        /// <summary>
        /// 透传数据
        /// </summary>
        /// <param name="frame"></param>
        void CmdLower(ZigbeeFrame frame)
        {
            try
            {
                // The received frame is posted to the UI before the acknowledgement is written, so
                // the display order follows the wire order.
                var frameMsg = new ZigbeeFrameMsg()
                {
                    Data = frame,
                    msg = SingletonInfo.GetInstance().globalresdic["Message20"].ToString(),
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp()
                };
                SendToShowControl(frameMsg);
                BaseRsp rsp;

                // Acknowledges with command 0x04 and data 0x00, echoing the request's serial
                // number so the MCU can pair the reply with its frame. The trailing 10, 5, false
                // are passed to SendData unchanged.
                zigbeeMcuSever.SendData<byte, BaseRsp>(0x04, 0x00, out rsp, Ver, frame.SerialNumber, null, 10, 5, false);
                byte[] transactionserial = new byte[2];
                // Array.Copy throws ArgumentException when SerialNumber holds fewer than two
                // bytes. These two bytes are the seq that TransactionReport stores for a 0x15
                // report and echoes back for a 0x28 report.
                Array.Copy(frame.SerialNumber, transactionserial, 2);
                TransactionReport(frame, transactionserial);
            }
            catch (Exception)
            {

                // A bare throw keeps the original stack trace, and DataRecieved logs and displays
                // the exception.
                throw;
            }
          
        }
        /// <summary>
        /// 无线开关开启
        /// </summary>
        /// <param name="frame"></param>
        void SceneWakeup(ZigbeeFrame frame)
        {
            // Data[0] equal to 0x01 selects the SWUS text, and any other value selects SWUF. Data
            // must hold at least one byte.
            var frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = (frame.Data[0] == 0x01) ? SingletonInfo.GetInstance().globalresdic["SWUS"].ToString() : SingletonInfo.GetInstance().globalresdic["SWUF"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(frameMsg);
        }
        /// <summary>
        ///时间同步
        /// </summary>
        /// <param name="frame"></param>
        void SynchronizationTime(ZigbeeFrame frame)
        {
            // Only displays the incoming 0x24 frame; no time reply is sent from here. The outgoing
            // 0x24 is sent by TimeSynchronization.
            var frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message1"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(frameMsg);
        }

        /// <summary>
        /// 默认解析
        /// </summary>
        /// <param name="frame"></param>
        void Default(ZigbeeFrame frame)
        {
            // Used for commands that need no decoding or reply, so the frame appears in the UI
            // with the generic RIFM text.
            var frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame, 
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(frameMsg);
        }
        /// <summary>
        /// Zigbee事件通知
        /// </summary>
        /// <param name="frame"></param>
        void ZigbeeTransactionNotice(ZigbeeFrame frame)
        {
            var frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The resource keys run state0..state9 in order, while the codes jump from 0x05 to
            // single bits: 0x10 maps to state6 and 0x80 to state9. Any other value leaves msg
            // unset, and the frame is still shown.
            switch (frame.Data[0])
            {
                case 0x00:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state0"].ToString();
                    break;
                case 0x01:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state1"].ToString();
                    break;
                case 0x02:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state2"].ToString();
                    break;
                case 0x03:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state3"].ToString();
                    break;
                case 0x04:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state4"].ToString();
                    break;
                case 0x05:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state5"].ToString();
                    break;
                case 0x10:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state6"].ToString();
                    break;
                case 0x20:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state7"].ToString();
                    break;
                case 0x40:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state8"].ToString();
                    break;
                case 0x80:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state9"].ToString();
                    break;
            }
            SendToShowControl(frameMsg);
            BaseRsp rsp;
            // The acknowledgement (command 0x06, data 0x10, echoing the serial number) is sent
            // whatever the state byte was, including unmapped values.
            zigbeeMcuSever.SendData<byte, BaseRsp>(0x06, 0x10, out rsp, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// OTA版本请求
        /// </summary>
        /// <param name="frame"></param>
        void OTAVersionRequest(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["OTAverReq"].ToString()
            };
            SendToShowControl(frameMsg);
            // Packs the product version into one byte: 2 bits of major, 2 of minor and 4 of patch.
            // For example, "1.0.3" gives "01" + "00" + "0011" = 0b01000011 = 67 (0x43). Only
            // majors and minors of 0..3 and patches of 0..15 fit their bit fields.
            string[] ver = ProVer.Split('.');
            string bit1 = Convert.ToString(Convert.ToInt32(ver[0]), 2).PadLeft(2, '0');
            string bit2 = Convert.ToString(Convert.ToInt32(ver[1]), 2).PadLeft(2, '0');
            string bit3 = Convert.ToString(Convert.ToInt32(ver[2]), 2).PadLeft(4, '0');
            int otaver = Convert.ToInt32(bit1 + bit2 + bit3, 2);

            BaseRsp rsp;
            // The reply reuses the request's serial number and carries the packed version as its
            // single data byte.
            zigbeeMcuSever.SendData<byte, BaseRsp>(0x0A, (byte)otaver, out rsp, Ver, frame.SerialNumber);
        }
        /// <summary>
        /// OTA升级通知
        /// </summary>
        /// <param name="frame"></param>
        void OTAUpdateNotification(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["OTAUpdateNotification"].ToString()
            };
            // Layout read below: bytes 0-7 hold the firmware PID as text, byte 8 the version and
            // bytes 9-12 the end position of the firmware file.
            byte[] Data = frame.Data;
            // Before any transfer OtaUpgradeVer is empty and the floor is 0, so any notification
            // with a nonzero version byte starts a transfer.
            int version = (string.IsNullOrEmpty(OtaUpgradeVer)) ? 0 : Function.GetVersionByStr(OtaUpgradeVer);
            BaseRsp rsp;
            frameMsg.msg += "\r\nPid: " + Encoding.Default.GetString(Data.Take(8).ToArray())
                        + ", Ver: " + Function.GetVersionByByte(Data[8]);
            // Equivalent to Data[8]. A version at or below the last accepted one is acknowledged
            // but gets no firmware requests, and the UI is told no upgrade will happen.
            if (Data.Skip(8).Take(1).ToArray()[0] <= version)  //当前升级信息版本小于等于模块先前版本时，采用不升级
            {
                frameMsg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["NotUpgrade"].ToString();
                SendToShowControl(frameMsg);
                zigbeeMcuSever.SendData<byte, BaseRsp>(0x0B, 0x00, out rsp, Ver, frame.SerialNumber);
            }
            else
            {
                SendToShowControl(frameMsg);
                // Both branches send the same 0x0B acknowledgement with data 0x00; only this
                // branch goes on to request firmware.
                zigbeeMcuSever.SendData<byte, BaseRsp>(0x0B, 0x00, out rsp, Ver, frame.SerialNumber);
                // The packet requests run on a thread-pool task, so DataRecieved returns while the
                // 20 ms-spaced requests go out. The task is not awaited, and an exception inside
                // it never reaches DataRecieved's catch.
                Task task = new Task(() =>
                {
                    var OtaFileEndSite = Function.BytetoIn32(Data.Skip(9).Take(4).ToArray());
                    // An end position before the start offset leaves nothing to request, so the
                    // task only posts the OffsetOut message. An end equal to the offset passes
                    // this check, gives a count of zero and sends no 0x0C packets.
                    if (OtaFileEndSite < OtaOffset)
                    {
                        Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OffsetOut"].ToString(), MessengerCmd.SendCommonMessageShow);
                        return;
                    }
                    zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
                    OtaFirmwarePid = Encoding.Default.GetString(Data.Take(8).ToArray());
                    // PID and version are stored before the first request, so a repeated
                    // notification for the same version is refused while this transfer runs.
                    OtaUpgradeVer = Function.GetVersionByByte(Data[8]);
                    //检查获取到的分包数据大小以及偏移值合法性
                    if (OtaPackageSize <= 0 || OtaPackageSize > 255)
                    {
                        OtaPackageSize = int.Parse(CommonPara.DefaultOtaPackageSize);
                        CommonPara.Log.Info("ZigBee门锁MCU调试助手-OTA固件内容请求时，数据包大小非法，采用默认处理，非法数据：" + OtaPackageSize);
                    }
                    if (OtaOffset < 0)
                    {
                        OtaOffset = int.Parse(CommonPara.DefaultOtaFileOffset);
                        CommonPara.Log.Info("ZigBee门锁MCU调试助手-OTA固件内容请求时，偏移量非法，采用默认处理，非法数据：" + OtaOffset);
                    }
                    // The count is a ceiling division. With end 1050, offset 0 and size 200:
                    // quotient 5, remainder flag 1, so 6 packets at offsets 0, 200, ..., 1000.
                    // With end 1000 it is exactly 5.
                    int quotient = (OtaFileEndSite - OtaOffset) / OtaPackageSize;//商
                    int remainder = ((OtaFileEndSite - OtaOffset) % OtaPackageSize) > 0 ? 1 : 0;//余数
                    // The counter is set before the first request goes out, so
                    // OTAFirmwareContentRequest counts its replies down from the full total.
                    SingletonInfo.GetInstance().ZigbeeMcuDoorClockOTAFlag = quotient + remainder;
                    List<byte> otaContent = new List<byte>();
                    for (var i = 0; i < quotient + remainder; i++)
                    {
                        // Each 14-byte request starts by repeating the notification's 9 PID and
                        // version bytes, followed by a 4-byte offset and a 1-byte length.
                        otaContent.AddRange(Data.Take(9).ToArray());
                        // Checks whether a full packet still ends before the file end. With end
                        // 1050 and size 200 this holds up to i = 4, whose packet ends at 1000.
                        if ((i + 1) * OtaPackageSize + OtaOffset < OtaFileEndSite)
                        {
                            otaContent.AddRange(Function.Int32toByte(i * OtaPackageSize + OtaOffset));
                            otaContent.Add((byte)OtaPackageSize);
                        }
                        else
                        {
                            otaContent.AddRange(Function.Int32toByte(i * OtaPackageSize + OtaOffset));
                            // The last packet takes only what is left: 1050 - 1000 - 0 = 50 bytes
                            // for i = 5. When the size divides the range exactly, this is a full
                            // packet.
                            otaContent.Add((byte)(OtaFileEndSite - (i * OtaPackageSize) - OtaOffset));
                        }
                        // These requests use the fixed serial bytes {0, 0} instead of
                        // Function.GetSeq.
                        zigbeeMcuSever.SendData(0x0C, otaContent.ToArray(), out rsp, Ver, new byte[] { 0, 0 });
                        // The list is cleared and reused for the next packet, so each request
                        // holds only its own 14 bytes.
                        otaContent.Clear();
                        Thread.Sleep(20);
                    }
                });
                task.Start();
            }
        }

        /// <summary>
        /// OTA固件内容请求响应
        /// </summary>
        /// <param name="frame"></param>
        void OTAFirmwareContentRequest(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // A status of 0x00 shows success and 0x01 shows failure; any other value leaves msg
            // unset. Failed replies count down too.
            switch (frame.Data[0])
            {
                case 0x00:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["OTAFirmwarecontentrequest_success"].ToString();
                    break;
                case 0x01:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["OTAFirmwarecontentrequest_fail"].ToString();
                    break;
            }
            SendToShowControl(frameMsg);
            // Every reply above the last decrements the counter and returns. Once the counter is 1
            // or lower, this and every later 0x0C frame take the final branch and send a 0x0D
            // result; the counter is not reset there.
            if (SingletonInfo.GetInstance().ZigbeeMcuDoorClockOTAFlag > 1)
            {
                SingletonInfo.GetInstance().ZigbeeMcuDoorClockOTAFlag--;
                return;
            }
            else
            {

                // A wake frame (command 0x00, sent with the wake-up lead-in) goes before most
                // commands this class sends, with a 20 ms pause in most places. This seems to give
                // the module time to wake before the real command arrives.
                zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out BaseRsp rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
                Thread.Sleep(20);
                // The stored target version and PID go to the UI under these string tokens once
                // all packets are answered.
                Messenger.Default.Send(OtaUpgradeVer, "ZigbeeMcuDoorClockShowMsg_Ver");
                Messenger.Default.Send(OtaFirmwarePid, "ZigbeeMcuDoorClockShowMsg_pid");
                List<byte> byts = new List<byte>();
                byts.Add(0x00);
                // The 0x0D result is 10 bytes: a leading 0x00, then the nine bytes that follow the
                // status byte in this last reply.
                byte[] bts = (frame.Data.Skip(1).Take(9).ToArray());
                byts.AddRange(bts);
                zigbeeMcuSever.SendData(0x0D, byts.ToArray(), out rsp, Ver, Function.GetSeq());
            }
        }
        /// <summary>
        /// 升级结果响应
        /// </summary>
        /// <param name="frame"></param>
        void UpgradeResultresponse(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Display only, with no reply. Status values other than 0x00 and 0x01 leave msg unset.
            switch (frame.Data[0])
            {
                case 0x00:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["OTAUpdate_success"].ToString();
                    break;
                case 0x01:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["OTAUpdate_fail"].ToString();
                    break;
            }
            SendToShowControl(frameMsg);
        }
        /// <summary>
        /// 动态密码解锁响应
        /// </summary>
        /// <param name="frame"></param>
        void DynamicPasswordUnlockResponse(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Codes 0x00..0x03 map to Message6..Message9. Any other value leaves msg unset.
            switch (frame.Data[0])
            {
                case 0x00:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["Message6"].ToString();
                    break;
                case 0x01:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["Message7"].ToString();
                    break;
                case 0x02:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["Message8"].ToString();
                    break;
                case 0x03:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["Message9"].ToString();
                    break;

            }
            SendToShowControl(frameMsg);
            //动态密码解锁成功后，电子锁端需要上报开锁记录
            if (frame.Data[0] == 0x00)
            {
                // Only the success code triggers the unlock record, sent as command 0x23 after a
                // wake frame and a pause.
                zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
                Thread.Sleep(20);
                List<byte> lockrecord = new List<byte>();
                lockrecord.Add(0x01);
                lockrecord.AddRange(Function.CalculateUTC(DateTime.UtcNow));
                // The byte after the timestamp differs between the records this class sends: 0x02
                // in OrdinaryPasswordUnlock, 0x03 in TmpPasswordUnlock, 0x04 here and 0x29 for
                // remote unlocks.
                lockrecord.Add(0x04);
                lockrecord.Add(0x02);
                lockrecord.AddRange(Function.Int2ByteArray(4));
                var user = BitConverter.GetBytes(1);
                // On a little-endian host GetBytes(1) yields 01 00 00 00, and reversing puts it in
                // big-endian order, 00 00 00 01.
                Array.Reverse(user);
                lockrecord.AddRange(user);
                zigbeeMcuSever.SendData(0x23, lockrecord.ToArray(), out BaseRsp rst, Ver, Function.GetSeq());
            }
        }

        /// <summary>
        /// 唤醒MCU
        /// </summary>
        /// <param name="frame"></param>
        void ArouseMCU(ZigbeeFrame frame)
        {
            ZigbeeFrameMsg frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Only a frame whose serial field holds the header bytes 0x55 0xAA is answered. Any
            // other 0x00 frame is shown with Message11 and gets no reply.
            if (frame.SerialNumber[0] == 0x55 && frame.SerialNumber[1] == 0xaa)
            {
                frameMsg.msg = SingletonInfo.GetInstance().globalresdic["Message10"].ToString();
                var flag = new List<byte>();
                flag.AddRange(new byte[7]);
                flag.AddRange(frameMsg.Data.Header);
                // Seven zero bytes are prepended to the header of the received frame object
                // itself, so the displayed frame carries that lead-in. Anything still holding this
                // frame sees the longer header.
                frameMsg.Data.Header = flag.ToArray();
                SendToShowControl(frameMsg);
                // The wake reply echoes 0x55 0xAA as its serial number and has no body.
                zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out BaseRsp rsp, Ver, new byte[] { 0x55, 0xAA });
            }
            else
            {
                frameMsg.msg = SingletonInfo.GetInstance().globalresdic["Message11"].ToString();
                SendToShowControl(frameMsg);
            }

        }
        /// <summary>
        /// 选择模块PID返回
        /// </summary>
        /// <param name="frame"></param>
        void SelectProInfo(ZigbeeFrame frame)
        {
            var frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message12"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(frameMsg);
            var info = new SelectProInfo
            {
                Pid = Pid,
                Ver = ProVer
            };
            // The reply body is the JSON built from Pid and ProVer by the base class helper, sent
            // under command 0x01 with the request's serial number.
            zigbeeMcuSever.SendData(0x01, GetRemoveNullJosnStr(info), out BaseRsp rsp, Ver, frame.SerialNumber);
        }
        /// <summary>
        /// 模块联网状态上报
        /// </summary>
        /// <param name="frame"></param>
        void ReportModuleNetwork(ZigbeeFrame frame)
        {
            var frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Same state table as ZigbeeTransactionNotice, but the network report is only
            // displayed and never acknowledged.
            switch (frame.Data[0])
            {
                case 0x00:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state0"].ToString();
                    break;
                case 0x01:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state1"].ToString();
                    break;
                case 0x02:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state2"].ToString();
                    break;
                case 0x03:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state3"].ToString();
                    break;
                case 0x04:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state4"].ToString();
                    break;
                case 0x05:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state5"].ToString();
                    break;
                case 0x10:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state6"].ToString();
                    break;
                case 0x20:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state7"].ToString();
                    break;
                case 0x40:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state8"].ToString();
                    break;
                case 0x80:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state9"].ToString();
                    break;
            }
            SendToShowControl(frameMsg);
        }
        /// <summary>
        /// 请求模块复位
        /// </summary>
        /// <param name="frame"></param>
        void ZigbeeState(ZigbeeFrame frame)
        {
            var frameMsg = new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            switch (frame.Data[0])
            {
                case 0x00:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state0"].ToString();
                    break;
                case 0x01:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state1"].ToString();
                    break;
                case 0x02:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state2"].ToString();
                    break;
                case 0x03:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state3"].ToString();
                    break;
                case 0x04:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state4"].ToString();
                    break;
                case 0x05:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state5"].ToString();
                    break;
                case 0x10:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state6"].ToString();
                    break;
                case 0x20:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state7"].ToString();
                    break;
                case 0x40:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state8"].ToString();
                    break;
                case 0x80:
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["state9"].ToString();
                    break;
            }
            SendToShowControl(frameMsg);
        }
        #endregion

        #region 数据发送命令
        /// <summary>
        /// 配置模块
        /// </summary>
        public void ConfigModular()
        {
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp1, Ver, Function.GetSeq(), ActiveWakeUp: true);
            // The data byte of command 0x03 selects the action: 0x01 here, 0x00 in ResetModular.
            // Unlike most send methods, this one has no pause between the wake frame and the
            // command.
            zigbeeMcuSever.SendData(0x03, (byte)0x01, out BaseRsp rsp, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 透传上报
        /// </summary>
        public void TransactionReport(ZigbeeFrame frame, byte[] seq)
        {
            // byts is the incoming frame's Data array itself. Its first byte selects the branch,
            // and several branches read fixed offsets from it, so a short payload throws an index
            // error.
            byte[] byts = frame.Data;

            // The wake frame and pause come before every branch, including the one for 0x15, which
            // sends nothing back.
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp1, Ver, Function.GetSeq(), ActiveWakeUp: true);

            Thread.Sleep(20);

            var payloadtype = byts[0];
            switch (payloadtype)
            {
                case 0x0C:
                case 0x0F:
                case 0x10:
                case 0x11:
                case 0x12:
                case 0x13:
                case 0x14:
                // These payload types are forwarded unchanged under command 0x08 with a new
                // sequence number, the same as the default branch.
                case 0x17: zigbeeMcuSever.SendData(0x08, byts, out BaseRsp rsp2, Ver, Function.GetSeq()); break;
                case 0x15:
                    var plaintextpassword = "";
                    // Bytes 4-9 are decoded as the six password characters with Encoding.Default
                    // and posted to the UI.
                    plaintextpassword = System.Text.Encoding.Default.GetString(byts.Skip(4).Take(6).ToArray());
                    // The next line stores the two sequence bytes of this report;
                    // RemotePasswordUnlock later sends its 0x16 notice with them.
                    Messenger.Default.Send(plaintextpassword, "ZigbeeMcuDoorClockRemotePasswordReportCmd");
                    //保存seq，发送远程密码开锁时应验证
                    SingletonInfo.GetInstance().seqremoteopen = seq;
                    break;
                case 0x18:
                    //通知临时密码添加
                    var tmppasswordadd = new TmpPassword();
                    // Only an add increments the shared counter. Delete, modify, freeze and
                    // unfreeze reuse its current value as the ID, so they always carry the most
                    // recently added ID.
                    SingletonInfo.GetInstance().tmppasswordcount++;
                    tmppasswordadd.ID = SingletonInfo.GetInstance().tmppasswordcount.ToString();
                    // Three 2-byte numbers at offsets 4, 6 and 8, then a 4-byte start time
                    // (10-13), a 4-byte end time (14-17), a one-time flag (18) and a 6-character
                    // passcode (19-24). A payload shorter than 25 bytes throws.
                    tmppasswordadd.calrebexNO = Function.Byte2int(byts.Skip(4).Take(2).ToArray()).ToString();
                    tmppasswordadd.ServerNO = Function.Byte2int(byts.Skip(6).Take(2).ToArray()).ToString();
                    tmppasswordadd.ClockfactoryNO = Function.Byte2int(byts.Skip(8).Take(2).ToArray()).ToString();
                    tmppasswordadd.Startingtime = Function.ByteToDateTime(byts.Skip(10).Take(4).ToArray());
                    tmppasswordadd.Terminaltime = Function.ByteToDateTime(byts.Skip(14).Take(4).ToArray());
                    // Only 0x01 marks the password as single-use; any other byte means reusable.
                    tmppasswordadd.Isdisposable = (byts.Skip(18).Take(1).ToArray()[0] == 0x01) ? true : false;
                    tmppasswordadd.Passcode = System.Text.Encoding.Default.GetString(byts.Skip(19).Take(6).ToArray());
                    tmppasswordadd.Passcodestatus = Enum.TmpPasswordStatus.Add;
                    Messenger.Default.Send(tmppasswordadd, "ZigbeeMcuDoorClockTmpPasswordReportCmd");
                    //回复临时密码通知
                    var bytes_tmppasswordadd = new List<byte>();
                    // The reply is the first 10 bytes of the report plus a trailing 0x01, with
                    // byte 3 overwritten to 0x07. That makes 11 bytes, sent as command 0x08 with a
                    // new sequence number.
                    bytes_tmppasswordadd.AddRange((byts.Take(10).ToArray()));
                    bytes_tmppasswordadd.Add(0x01);
                    bytes_tmppasswordadd[3] = 0x07;
                    zigbeeMcuSever.SendData(0x08, bytes_tmppasswordadd.ToArray(), out BaseRsp rsp4, Ver, Function.GetSeq());
                    break;
                case 0x19:
                    //通知临时密码删除
                    var tmppassworddelnotice = new TmpPassword();
                    tmppassworddelnotice.ID = SingletonInfo.GetInstance().tmppasswordcount.ToString();
                    // Delete, freeze and unfreeze notices read only the three 2-byte numbers at
                    // offsets 4-9. Their reply follows the same 11-byte rule as the add case.
                    tmppassworddelnotice.calrebexNO = Function.Byte2int(byts.Skip(4).Take(2).ToArray()).ToString();
                    tmppassworddelnotice.ServerNO = Function.Byte2int(byts.Skip(6).Take(2).ToArray()).ToString();
                    tmppassworddelnotice.ClockfactoryNO = Function.Byte2int(byts.Skip(8).Take(2).ToArray()).ToString();
                    tmppassworddelnotice.Passcodestatus = Enum.TmpPasswordStatus.Del;
                    Messenger.Default.Send(tmppassworddelnotice, "ZigbeeMcuDoorClockTmpPasswordReportCmd");
                    //回复临时密码通知
                    var bytes_tmppassworddelnotice = new List<byte>();
                    bytes_tmppassworddelnotice.AddRange((byts.Take(10).ToArray()));
                    bytes_tmppassworddelnotice.Add(0x01);
                    bytes_tmppassworddelnotice[3] = 0x07;
                    zigbeeMcuSever.SendData(0x08, bytes_tmppassworddelnotice.ToArray(), out BaseRsp rsp5, Ver, Function.GetSeq());
                    break;
                case 0x1A:
                    //通知临时密码更改
                    var tmppasswordmodifynotice = new TmpPassword();
                    tmppasswordmodifynotice.ID = SingletonInfo.GetInstance().tmppasswordcount.ToString();
                    tmppasswordmodifynotice.calrebexNO = Function.Byte2int(byts.Skip(4).Take(2).ToArray()).ToString();
                    tmppasswordmodifynotice.ServerNO = Function.Byte2int(byts.Skip(6).Take(2).ToArray()).ToString();
                    tmppasswordmodifynotice.ClockfactoryNO = Function.Byte2int(byts.Skip(8).Take(2).ToArray()).ToString();
                    // A modify notice carries the full layout, like an add, but keeps the current
                    // ID instead of taking a new one.
                    tmppasswordmodifynotice.Startingtime = Function.ByteToDateTime(byts.Skip(10).Take(4).ToArray());
                    tmppasswordmodifynotice.Terminaltime = Function.ByteToDateTime(byts.Skip(14).Take(4).ToArray());
                    tmppasswordmodifynotice.Isdisposable = (byts.Skip(18).Take(1).ToArray()[0] == 0x01) ? true : false;
                    tmppasswordmodifynotice.Passcode = System.Text.Encoding.Default.GetString(byts.Skip(19).Take(6).ToArray());
                    tmppasswordmodifynotice.Passcodestatus = Enum.TmpPasswordStatus.Modify;
                    Messenger.Default.Send(tmppasswordmodifynotice, "ZigbeeMcuDoorClockTmpPasswordReportCmd");
                    //回复临时密码通知
                    var bytes_tmppasswordmodify = new List<byte>();
                    bytes_tmppasswordmodify.AddRange((byts.Take(10).ToArray()));
                    bytes_tmppasswordmodify.Add(0x01);
                    bytes_tmppasswordmodify[3] = 0x07;
                    zigbeeMcuSever.SendData(0x08, bytes_tmppasswordmodify.ToArray(), out BaseRsp rsp6, Ver, Function.GetSeq());
                    break;
                case 0x1B:
                    //临时密码冻结
                    var tmppasswordfreeze = new TmpPassword();
                    tmppasswordfreeze.ID = SingletonInfo.GetInstance().tmppasswordcount.ToString();
                    tmppasswordfreeze.calrebexNO = Function.Byte2int(byts.Skip(4).Take(2).ToArray()).ToString();
                    tmppasswordfreeze.ServerNO = Function.Byte2int(byts.Skip(6).Take(2).ToArray()).ToString();
                    tmppasswordfreeze.ClockfactoryNO = Function.Byte2int(byts.Skip(8).Take(2).ToArray()).ToString();
                    tmppasswordfreeze.Passcodestatus = Enum.TmpPasswordStatus.Freeze;
                    Messenger.Default.Send(tmppasswordfreeze, "ZigbeeMcuDoorClockTmpPasswordReportCmd");
                    //回复临时密码通知
                    var bytes_tmppasswordfreeze = new List<byte>();
                    bytes_tmppasswordfreeze.AddRange((byts.Take(10).ToArray()));
                    bytes_tmppasswordfreeze.Add(0x01);
                    bytes_tmppasswordfreeze[3] = 0x07;
                    zigbeeMcuSever.SendData(0x08, bytes_tmppasswordfreeze.ToArray(), out BaseRsp rsp7, Ver, Function.GetSeq());
                    break;
                case 0x1C:
                    //临时密码解冻
                    var tmppasswordunfreeze = new TmpPassword();
                    tmppasswordunfreeze.ID = SingletonInfo.GetInstance().tmppasswordcount.ToString();
                    tmppasswordunfreeze.calrebexNO = Function.Byte2int(byts.Skip(4).Take(2).ToArray()).ToString();
                    tmppasswordunfreeze.ServerNO = Function.Byte2int(byts.Skip(6).Take(2).ToArray()).ToString();
                    tmppasswordunfreeze.ClockfactoryNO = Function.Byte2int(byts.Skip(8).Take(2).ToArray()).ToString();
                    tmppasswordunfreeze.Passcodestatus = Enum.TmpPasswordStatus.UnFreeze;
                    Messenger.Default.Send(tmppasswordunfreeze, "ZigbeeMcuDoorClockTmpPasswordReportCmd");
                    //回复临时密码通知
                    var bytes_tmppasswordunfreeze = new List<byte>();
                    bytes_tmppasswordunfreeze.AddRange((byts.Take(10).ToArray()));
                    bytes_tmppasswordunfreeze.Add(0x01);
                    bytes_tmppasswordunfreeze[3] = 0x07;
                    zigbeeMcuSever.SendData(0x08, bytes_tmppasswordunfreeze.ToArray(), out BaseRsp rsp8, Ver, Function.GetSeq());
                    break;
                case 0x27:
                    //远程开锁密码添加通知
                    var bytes_remotepasswordadd = new List<byte>();
                    bytes_remotepasswordadd.AddRange((byts.Take(10).ToArray()));
                    bytes_remotepasswordadd.Add(0x01);
                    bytes_remotepasswordadd[3] = 0x07;
                    // The add report is forwarded unchanged as command 0x08 before the lock record
                    // is produced.
                    zigbeeMcuSever.SendData(0x08, byts, out BaseRsp rsp9, Ver, Function.GetSeq());
                    zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp10, Ver, Function.GetSeq(), ActiveWakeUp: true);
                    Thread.Sleep(20);
                    List<byte> lockrecord = new List<byte>();
                    lockrecord.Add(0x01);
                    lockrecord.AddRange(Function.CalculateUTC(DateTime.UtcNow));
                    // The 0x23 record here is 0x01, the timestamp, the report's first 10 bytes and
                    // a trailing 0x01. Index 8 is then overwritten, counted from the start of the
                    // whole record.
                    lockrecord.AddRange(byts.Take(10).ToArray());
                    lockrecord.Add(0x01);
                    lockrecord[8] = 0x07;
                    zigbeeMcuSever.SendData(0x23, lockrecord.ToArray(), out BaseRsp rst, Ver, Function.GetSeq());
                    break;
                case 0x28://远程免密开锁通知
                    List<byte> remotepassworddelete = new List<byte>();
                    remotepassworddelete.Add(0x16);
                    remotepassworddelete.Add(0x01);
                    remotepassworddelete.Add(0x00);
                    remotepassworddelete.Add(0x01);
                    remotepassworddelete.Add(0x01);
                    // Command 0x08 with the 0x16 payload echoes the seq taken from this frame's
                    // serial number. The 0x26 notice and the 0x29 lock record that follow use new
                    // sequence numbers, each after its own wake frame.
                    zigbeeMcuSever.SendData(0x08, remotepassworddelete.ToArray(), out BaseRsp rsp11, Ver, seq);
                    zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp12, Ver, Function.GetSeq(), ActiveWakeUp: true);
                    Thread.Sleep(20);
                    List<byte> dynamiclockrecord = new List<byte>();
                    dynamiclockrecord.Add(0x26);
                    dynamiclockrecord.Add(0x01);
                    dynamiclockrecord.Add(0x00);
                    dynamiclockrecord.Add(0x01);
                    dynamiclockrecord.Add(0x01);
                    zigbeeMcuSever.SendData(0x08, dynamiclockrecord.ToArray(), out BaseRsp rsp13, Ver, Function.GetSeq());
                    zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp14, Ver, Function.GetSeq(), ActiveWakeUp: true);
                    Thread.Sleep(20);
                    List<byte> lockrecord_dynamiclockrecord = new List<byte>();
                    lockrecord_dynamiclockrecord.Add(0x01);
                    lockrecord_dynamiclockrecord.AddRange(Function.CalculateUTC(DateTime.UtcNow));
                    lockrecord_dynamiclockrecord.Add(0x29);
                    lockrecord_dynamiclockrecord.Add(0x02);
                    lockrecord_dynamiclockrecord.AddRange(Function.Int2ByteArray(4));
                    var user_remotepassworddelete = BitConverter.GetBytes(1);
                    Array.Reverse(user_remotepassworddelete);
                    lockrecord_dynamiclockrecord.AddRange(user_remotepassworddelete);
                    zigbeeMcuSever.SendData(0x23, lockrecord_dynamiclockrecord.ToArray(), out BaseRsp rst1, Ver, Function.GetSeq());
                    break;
                // Take(Length).ToArray() yields a copy of the whole payload, so unknown types are
                // forwarded as-is under command 0x08.
                default: zigbeeMcuSever.SendData(0x08, frame.Data.Take(frame.Data.Length).ToArray(), out BaseRsp rsp15, Ver, Function.GetSeq()); break;
            }
        }
        /// <summary>
        /// 模块复位
        /// </summary>
        public void ResetModular()
        {
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
            // Same command as ConfigModular with data 0x00, again with no pause after the wake
            // frame.
            zigbeeMcuSever.SendData(0x03, (byte)0x00, out BaseRsp rsp1, Ver, Function.GetSeq());
        }
        /// <summary>
        /// 时间同步
        /// </summary>
        public void TimeSynchronization()
        {
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
            Thread.Sleep(20);
            // A null BaseReq body sends the 0x24 time request with no payload.
            zigbeeMcuSever.SendData<BaseReq, BaseRsp>(0x24, null, out BaseRsp rsp1, Ver, Function.GetSeq());
        }
        /// <summary>
        /// 功能测试
        /// </summary>
        public void FunctionTest()
        {
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
            Thread.Sleep(20);
            // Command 0x09 carries the single byte 0x0F. An incoming 0x09 is only shown by
            // Default.
            zigbeeMcuSever.SendData(0x09, (byte)0x0F, out BaseRsp rsp1, Ver, Function.GetSeq());
        }
        /// <summary>
        /// 唤醒模块
        /// </summary>
        public void WakeUpModule()
        {
            // Sends the wake frame alone, with ActiveWakeUp set, so the module can be woken
            // without any follow-up command.
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
        }
        /// <summary>
        /// 模块联网状态
        /// </summary>
        public void ModuleNetwork()
        {
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
            Thread.Sleep(20);
            // The network-state query has no body. The module's answer arrives as a 0x02 frame
            // handled by ReportModuleNetwork.
            zigbeeMcuSever.SendData<object, BaseRsp>(0x02, null, out BaseRsp rsp1, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 无线开关开启
        /// </summary>
        public void SceneWakeup()
        {
            // Unlike the other send methods there is no wake frame first. Command 0x0A is also the
            // code OTAVersionRequest replies with.
            zigbeeMcuSever.SendData(0x0A, (byte)0x01, out BaseRsp rsp1, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 普通密码解锁
        /// </summary>
        /// <param name="ID"></param>
        public void OrdinaryPasswordUnlock(string ID)
        {
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
            Thread.Sleep(20);
            List<byte> lockrecord = new List<byte>();
            lockrecord.Add(0x01);
            lockrecord.AddRange(Function.CalculateUTC(DateTime.UtcNow));
            lockrecord.Add(0x02);
            lockrecord.Add(0x02);
            lockrecord.AddRange(Function.Int2ByteArray(4));
            // Convert.ToInt32 throws FormatException for a non-numeric ID, and a null string
            // becomes user 0. The value is written big-endian on a little-endian host.
            var user = BitConverter.GetBytes(Convert.ToInt32(ID));
            Array.Reverse(user);
            lockrecord.AddRange(user);
            zigbeeMcuSever.SendData(0x23, lockrecord.ToArray(), out BaseRsp rst, Ver, Function.GetSeq());
            List<byte> bytes = new List<byte>();
            bytes.Add(0x26);
            bytes.Add(0x01);
            bytes.Add(0x00);
            bytes.Add(0x01);
            bytes.Add(0x01);
            // The 0x26 notice follows the 0x23 record directly under command 0x05, without another
            // wake frame or pause.
            zigbeeMcuSever.SendData(0x05, bytes.ToArray(), out BaseRsp rst1, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 动态密码解锁
        /// </summary>
        /// <param name="dynamicpass"></param>
        /// <param name="AdminpassList"></param>
        public void DynamicPasswordUnlock(string dynamicpass,List<string> AdminpassList)
        {
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
            Thread.Sleep(20);
            List<byte> bytes = new List<byte>();
            // Payload: timestamp, the password bytes in Encoding.Default, a count byte and then
            // one length byte plus the bytes of each admin password. For example, ["1234"] appends
            // 0x01, 0x04, '1', '2', '3', '4'.
            bytes.AddRange(Function.CalculateUTC(DateTime.UtcNow));
            bytes.AddRange(Encoding.Default.GetBytes(dynamicpass));
            // The (byte) cast keeps only the low 8 bits, so 256 entries would be counted as 0.
            // Each admin password length is truncated the same way.
            bytes.Add((byte)AdminpassList.Count);
            if (AdminpassList.Count > 0)
            {
                foreach (var item in AdminpassList)
                {
                    var AdminpassByte = Encoding.Default.GetBytes(item);
                    bytes.Add((byte)AdminpassByte.Length);
                    bytes.AddRange(AdminpassByte);
                }
            }
            else
            {
                //动态密码上报，无管理员密码登录时，管理员密码长度字段赋值0
                bytes.Add(0x00);
            }
            zigbeeMcuSever.SendData(0x07, bytes.ToArray(), out BaseRsp rst, Ver, Function.GetSeq());

        }
        /// <summary>
        /// 远程密码解锁探测帧
        /// </summary>
        /// <param name="ID"></param>
        public void RemotePasswordUnlock(string ID)
        {
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
            Thread.Sleep(20);
            //自主下发远程密码开锁通知，普通密码开锁通知
            List<byte> bytes = new List<byte>();
            bytes.Add(0x16);
            bytes.Add(0x01);
            bytes.Add(0x00);
            bytes.Add(0x01);
            bytes.Add(0x01);
            // The 0x16 notice reuses the seq stored from the last 0x15 report, so it should follow
            // such a report. ActiveWakeUp is cleared because the wake frame was already sent on
            // the line above.
            zigbeeMcuSever.SendData(0x05, bytes.ToArray(), out BaseRsp rst, Ver, SingletonInfo.GetInstance().seqremoteopen, ActiveWakeUp: false);
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp1, Ver, Function.GetSeq(), ActiveWakeUp: true);
            Thread.Sleep(20);
            List<byte> commonbytes = new List<byte>();
            commonbytes.Add(0x26);
            commonbytes.Add(0x01);
            commonbytes.Add(0x00);
            commonbytes.Add(0x01);
            commonbytes.Add(0x01);
            // Three commands follow, each after its own wake frame and pause: the 0x16 notice,
            // this 0x26 notice and the 0x29 lock record.
            zigbeeMcuSever.SendData(0x05, commonbytes.ToArray(), out BaseRsp commonrst, Ver, Function.GetSeq());
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp2, Ver, Function.GetSeq(), ActiveWakeUp: true);
            Thread.Sleep(20);
            List<byte> lockrecord = new List<byte>();
            lockrecord.Add(0x01);
            lockrecord.AddRange(Function.CalculateUTC(DateTime.UtcNow));
            lockrecord.Add(0x29);
            lockrecord.Add(0x02);
            lockrecord.AddRange(Function.Int2ByteArray(4));
            var user = BitConverter.GetBytes(Convert.ToInt32(ID));
            Array.Reverse(user);
            lockrecord.AddRange(user);
            zigbeeMcuSever.SendData(0x23, lockrecord.ToArray(), out BaseRsp rst1, Ver, Function.GetSeq());
        }
        /// <summary>
        /// 临时密码解锁
        /// </summary>
        /// <param name="ID"></param>
        public void TmpPasswordUnlock(string ID)
        {
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp, Ver, Function.GetSeq(), ActiveWakeUp: true);
            Thread.Sleep(20);
            //临时密码开锁记录通知
            List<byte> lockrecord = new List<byte>();
            lockrecord.Add(0x01);
            lockrecord.AddRange(Function.CalculateUTC(DateTime.UtcNow));
            // Record type 0x03 marks a temporary-password unlock. The ID is converted exactly as
            // in OrdinaryPasswordUnlock.
            lockrecord.Add(0x03);
            lockrecord.Add(0x02);
            lockrecord.AddRange(Function.Int2ByteArray(4));
            var user = BitConverter.GetBytes(Convert.ToInt32(ID));
            Array.Reverse(user);
            lockrecord.AddRange(user);
            zigbeeMcuSever.SendData(0x23, lockrecord.ToArray(), out BaseRsp rst, Ver, Function.GetSeq());

            //临时密码开锁通知
            zigbeeMcuSever.SendData<object, BaseRsp>(0x00, null, out var rsp1, Ver, Function.GetSeq(), ActiveWakeUp: true);
            Thread.Sleep(20);
            List<byte> bytes = new List<byte>();
            bytes.Add(0x26);
            bytes.Add(0x01);
            bytes.Add(0x00);
            bytes.Add(0x01);
            bytes.Add(0x01);
            // The 0x26 notice goes out under command 0x05 after a second wake frame, reversing the
            // order used in OrdinaryPasswordUnlock, where the notice follows the record.
            zigbeeMcuSever.SendData(0x05, bytes.ToArray(), out BaseRsp rst1, Ver, Function.GetSeq());
        }
        #endregion
        void SendZigbeeFrame()
        {

        }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="bytes"></param>
        public void SendData(byte[] bytes)
        {
            // The bytes go to the server as given, with no wake frame, header or version added
            // here.
            zigbeeMcuSever.SendData(bytes);
        }

        /// <summary>
        /// 发送Zigbee数据到显示控件
        /// </summary>
        /// <param name="msg">消息体</param>
        void SendToShowControl(ZigbeeFrameMsg msg)
        {
            // Every handler reports through this single token, so one UI listener receives all
            // decoded and raw frames.
            Messenger.Default.Send(msg, MessengerCmd.ZigBeeMCUShowMsg);
        }
    }
}
