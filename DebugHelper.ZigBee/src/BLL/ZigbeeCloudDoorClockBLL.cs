/*
 * Plays the ZigBee door-lock module toward a real MCU. Received frames enter through DataRecieved
 * and are dispatched in DataAnalysis on their first command byte. There they are shown in the
 * message list and, in many cases, answered with the same command and serial number. Each public
 * method that sends to the MCU first calls WakeUpMcu and then sends with a sequence number from
 * Function.GetSeq. Temporary passwords go out as DP frames, and tmpPasswords remembers created or
 * changed ones so the MCU's later report can be completed. netState is shared by ZigbeeStatus,
 * which sets it, and the 0x02 query, which answers with it.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.ZigBee.Enum;
using DebugHelper.ZigBee.Model;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tuya.Model;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.ZigBee.BLL
{
    /// <summary>
    /// ZigBee门锁模组端（云端）业务逻辑：调试助手扮演模组，应答MCU的请求，
    /// 并向MCU下发临时密码、远程开锁、动态密码结果、网络状态、OTA升级和DP数据
    /// </summary>
    public class ZigbeeCloudDoorClockBLL : BaseDataBLL
    {
        /// <summary>
        /// 模组端串口服务
        /// </summary>
        public ZigbeeCloudDoorClockSever zigbeeCloudSever;

        /// <summary>
        /// Zigbee协议版本
        /// </summary>
        public byte[] Ver = new byte[] { 0x03 };

        /// <summary>
        /// OTA升级文件
        /// </summary>
        public byte[] OtaBinByte;

        /// <summary>
        /// 网络状态下拉框序号0-9对应的状态字节（state0-state9）
        /// </summary>
        private static readonly byte[] netStates = { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x10, 0x20, 0x40, 0x80 };

        /// <summary>
        /// The frame pattern Start registers DataRecieved under: header 55 AA plus version 0x03.
        /// </summary>
        private readonly ZigbeeFrame framePattern;
        private readonly ProtocolCheck protocolCheck = new ProtocolCheck();
        /// <summary>
        /// Turns DP bytes into display text and reports whether they matched the loaded
        /// DataPointInfo.
        /// </summary>
        private readonly DataPointBLL dataPointBLL = new DataPointBLL();

        /// <summary>
        /// MCU查询网络状态（0x02）时回复的状态，最近一次下发的网络状态，默认已连接云端
        /// </summary>
        private byte netState = 0x01;

        /// <summary>
        /// 已下发的临时密码，按密语序号；MCU上报时用来补全密码信息
        /// </summary>
        private readonly Dictionary<string, TmpPassword> tmpPasswords = new Dictionary<string, TmpPassword>();

        public ZigbeeCloudDoorClockBLL()
        {
            debugHelperType = DebugHelperType.ZigBee;
            framePattern = new ZigbeeFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = Ver
            };
        }

        /// <summary>
        /// 串口已打开时注册数据接收与日志检查
        /// </summary>
        public void Start()
        {
            // Does nothing if the server is missing or its port is closed, so Start must follow
            // opening the port.
            if (zigbeeCloudSever == null || !zigbeeCloudSever.ConnectEntity.IsOpen)
            {
                return;
            }
            zigbeeCloudSever.FrameHandler.RegisterFrameReceivedHandler<ZigbeeFrame>(framePattern, DataRecieved);
            // Removing the handler before adding it keeps a single log subscription when Start is
            // called more than once.
            zigbeeCloudSever.ServerLogEvent -= RecvServerLog;
            zigbeeCloudSever.ServerLogEvent += RecvServerLog;
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // Stops nothing itself; it asks the CloseSerialPort handler, through Messenger, to
            // close this port.
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// 开始交互：唤醒MCU并查询产品信息
        /// </summary>
        public void BeginDataInteraction()
        {
            WakeUpMcu();
            // Product information query with no data; its answer comes back through case 0x01.
            zigbeeCloudSever.SendData(0x01, (byte[])null, out BaseRsp _, Ver, Function.GetSeq());
        }

        #region 数据接收

        /// <summary>
        /// 检查收到的数据，唤醒前导的0x00不算错误
        /// </summary>
        private void RecvServerLog(object sender, ComLogInfo log)
        {
            // Only received data is checked. Data made only of zero bytes is the wake-up preamble,
            // and an empty array also passes All, so both are skipped.
            if (log.OpType != OperateType.Receive || log.Data.All(b => b == 0x00))
            {
                return;
            }
            // Each error string found becomes its own error message, and a null result shows
            // nothing.
            protocolCheck.GetErrorData(log.Data, Ver[0], true)?.ForEach(p =>
            {
                SendToShowControl(new ZigbeeFrameMsg()
                {
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msgType = MsgType.Error,
                    msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString() + "\r\n" + p
                });
            });
        }

        private void DataRecieved(object sender, ZigbeeFrame frame)
        {
            try
            {
                // The full bytes are rebuilt only for the hex log line. Any exception from the
                // analysis is caught here, logged and shown, rather than passed to the frame
                // handler.
                var bytes = CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.All).ToArray();
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" + Function.ByteToHexStr(bytes));
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-接收串口数据异常：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        private void DataAnalysis(ZigbeeFrame frame)
        {
            switch (frame.CMD[0])
            {
                case 0x00:
                    WakeUp(frame);
                    break;
                case 0x01:
                    RecvProdInfo(frame);
                    break;
                case 0x02:
                    Show(frame, "Message17");
                    // Answered with the last state set by ZigbeeStatus, which is 0x01 until that
                    // is called.
                    Reply(frame, netState);
                    break;
                case 0x03:
                    Show(frame, "Message17");
                    Reply(frame, 0x00);
                    break;
                case 0x04:
                // 0x04 and 0x0A are only shown, not answered.
                case 0x0A:
                    Show(frame, "Message17");
                    break;
                case 0x05:
                    RecvDpReport(frame, frame.Data);
                    break;
                case 0x06:
                    // The first data byte is mapped back to a state key; for example 0x20 is at
                    // index 7 and shows as state7.
                    Show(frame, StateKey(frame.Data[0]));
                    break;
                case 0x07:
                    RecvDynamicPassword(frame);
                    break;
                case 0x08:
                    RecvTransactionReport(frame);
                    break;
                case 0x09:
                    Show(frame, "Message17");
                    // Answered with a fixed two-byte payload whatever the request data.
                    Reply(frame, new byte[] { 0x00, 0x50 });
                    break;
                case 0x0B:
                    Show(frame, "OTAUpdatenotification", frame.Data[0] == 0 ? "Success" : "Fail");
                    break;
                case 0x0C:
                    RecvOtaContentReq(frame);
                    break;
                case 0x0D:
                    // Layout: status, then the PID in bytes 1-8 and the upgrade version in byte 9.
                    // The reply is 0x00 whatever the status.
                    Show(frame, "Message17", frame.Data[0] == 0 ? "Success" : "Fail", " PID:" + Encoding.Default.GetString(frame.Data.Skip(1).Take(8).ToArray()) + ",UpgradeVer:" + Function.GetVersionByByte(frame.Data[9]) + ",Status");
                    Reply(frame, 0x00);
                    break;
                case 0x23:
                    RecvRecordReport(frame);
                    break;
                case 0x24:
                    Show(frame, "Message1");
                    // UTC time comes first, then local time, both converted by CalculateUTC.
                    var time = new List<byte>(Function.CalculateUTC(DateTime.UtcNow));
                    time.AddRange(Function.CalculateUTC(DateTime.Now));
                    Reply(frame, time.ToArray());
                    break;
                default:
                    DefaultSend(frame, DebugHelperType.ZigBee);
                    break;
            }
        }

        /// <summary>
        /// 唤醒：序列号55 AA为MCU对唤醒的回复，其他为MCU唤醒模组，原序列号回复
        /// </summary>
        private void WakeUp(ZigbeeFrame frame)
        {
            // This is the serial WakeUpMcu sends with, so the frame is the MCU's answer and is not
            // replied to; any other serial is echoed back.
            if (frame.SerialNumber[0] == 0x55 && frame.SerialNumber[1] == 0xAA)
            {
                Show(frame, "Message21");
                return;
            }
            Show(frame, "Message22");
            zigbeeCloudSever.SendData(0x00, (byte[])null, out BaseRsp _, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// 产品信息：JSON加一字节OTA支持标识
        /// </summary>
        private void RecvProdInfo(ZigbeeFrame frame)
        {
            // All bytes except the last are UTF-8 JSON, and the last byte is 1 when OTA is
            // supported. JSON that reads null leaves info null, so PID and version show empty.
            var info = JsonConvert.DeserializeObject<SelectProInfo>(Encoding.UTF8.GetString(frame.Data.Take(frame.Data.Length - 1).ToArray()));
            var ota = frame.Data[frame.Data.Length - 1] == 1 ? "YES" : "NO";
            Show(frame, "Message19", ota, " PID:" + info?.Pid + ",Version:" + info?.Ver + ",OTA");
            Messenger.Default.Send(info, "ZigbeeCloudDoorClockProInfo");
        }

        /// <summary>
        /// DP上报：显示并回复0x10
        /// </summary>
        private bool RecvDpReport(ZigbeeFrame frame, byte[] dp, string head = "")
        {
            bool isDp = false;
            // A mismatch with the DP definitions marks the message as an error, but the frame is
            // still acknowledged.
            var text = dataPointBLL.GetDpShowText(dp, DataPointInfo, ref isDp);
            SendToShowControl(new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = isDp ? MsgType.Default : MsgType.Error,
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + head + "\r\n" + text + "\r\n"
            });
            // Every report passing through here, including those from 0x08 and 0x23, is
            // acknowledged with 0x10.
            Reply(frame, 0x10);
            return isDp;
        }

        /// <summary>
        /// 动态密码开锁：时间(4)、动态密码(8)、管理员密码个数、[长度、管理员密码]...，按云端生成的动态密码回复结果
        /// </summary>
        private void RecvDynamicPassword(ZigbeeFrame frame)
        {
            var pwd = Encoding.Default.GetString(frame.Data.Skip(4).Take(8).ToArray());
            var admins = new List<string>();
            // Each admin password is a length byte followed by that many bytes. For example,
            // Data[12]=2 and Data[13]=3 read bytes 14-16, and the next length byte is at 17. The
            // loop stops at the announced count or at the end of the data.
            for (int i = 13, n = 0; n < frame.Data[12] && i < frame.Data.Length; n++, i += 1 + frame.Data[i])
            {
                admins.Add(Encoding.Default.GetString(frame.Data.Skip(i + 1).Take(frame.Data[i]).ToArray()));
            }
            Show(frame, "Message18", null, "\r\n" + pwd + (admins.Count > 0 ? " (" + string.Join(",", admins) + ")" : ""));
            // The result depends only on the eight-byte dynamic password; admin passwords are
            // displayed but not checked.
            Reply(frame, CheckDynamicPassword(pwd));
        }

        /// <summary>
        /// 动态密码结果：0x00开锁成功，0x01开锁失败（未生成动态密码），0x02密码错误
        /// </summary>
        private byte CheckDynamicPassword(string pwd)
        {
            var cloudPwd = SingletonInfo.GetInstance().CloudDynamicPassword;
            // With no cloud-generated password stored, any code gets 0x01.
            if (string.IsNullOrEmpty(cloudPwd))
            {
                return 0x01;
            }
            return pwd == cloudPwd ? (byte)0x00 : (byte)0x02;
        }

        /// <summary>
        /// MCU对下发事务的上报（DP格式）：临时密码0x18-0x1C的结果通知界面，回复0x10
        /// </summary>
        private void RecvTransactionReport(ZigbeeFrame frame)
        {
            var dp = frame.Data;
            RecvDpReport(frame, dp);
            // Only DP ids 0x18-0x1C with at least 10 bytes are read. Bytes 0-3 hold the dpid, type
            // and length, and bytes 4-5, 6-7 and 8-9 hold the three numbers.
            if (dp.Length < 10 || dp[0] < 0x18 || dp[0] > 0x1C)
            {
                return;
            }
            var no = Function.Byte2int(dp.Skip(4).Take(2).ToArray()).ToString();
            TmpPassword report = new TmpPassword();
            // When the number is found, the password sent earlier supplies id, code, times and the
            // one-time flag; otherwise these fields keep their defaults.
            if (tmpPasswords.TryGetValue(no, out TmpPassword sent))
            {
                report.ID = sent.ID;
                report.Passcode = sent.Passcode;
                report.Startingtime = sent.Startingtime;
                report.Terminaltime = sent.Terminaltime;
                report.Isdisposable = sent.Isdisposable;
            }
            report.calrebexNO = no;
            report.ServerNO = Function.Byte2int(dp.Skip(6).Take(2).ToArray()).ToString();
            report.ClockfactoryNO = Function.Byte2int(dp.Skip(8).Take(2).ToArray()).ToString();
            // 0x18添加、0x19删除、0x1A修改、0x1B冻结、0x1C解冻
            report.Passcodestatus = new[] { TmpPasswordStatus.Add, TmpPasswordStatus.Del, TmpPasswordStatus.Modify, TmpPasswordStatus.Freeze, TmpPasswordStatus.UnFreeze }[dp[0] - 0x18];
            // The status index is dp[0] - 0x18, so 0x1B gives 3, which is Freeze. Only a reported
            // delete drops the stored entry; DelTmpPassword leaves tmpPasswords unchanged.
            if (report.Passcodestatus == TmpPasswordStatus.Del)
            {
                tmpPasswords.Remove(no);
            }
            Messenger.Default.Send(report, "ZigbeeCloudDoorClockTmpPasswordReportCmd");
        }

        /// <summary>
        /// OTA固件内容请求：PID(8)、版本、偏移(4)、包大小；超出文件时状态0x01且不带数据
        /// </summary>
        private void RecvOtaContentReq(ZigbeeFrame frame)
        {
            // The offset is read from bytes 9-12 and the package size from byte 13, so one package
            // is at most 255 bytes.
            var offset = Function.BytetoIn32(frame.Data.Skip(9).Take(4).ToArray());
            var size = frame.Data[13];
            Show(frame, "Message17", null, " PID:" + Encoding.Default.GetString(frame.Data.Take(8).ToArray()) + ",UpgradeVer:" + Function.GetVersionByByte(frame.Data[8]) + ",Offset:" + offset + ",PackageSize:" + size);
            // Data is served only if the whole package lies inside the file. For example, a
            // 300-byte file with offset 256 and size 64 gives 320 > 300, so the status is 0x01
            // with no data; the status is also 0x01 when no file is loaded.
            bool inFile = OtaBinByte != null && offset >= 0 && offset + size <= OtaBinByte.Length;
            var content = new List<byte>() { inFile ? (byte)0x00 : (byte)0x01 };
            // Echoes request bytes 0-12 (PID, version and offset) after the status byte.
            content.AddRange(frame.Data.Take(13));
            if (inFile)
            {
                content.AddRange(OtaBinByte.Skip(offset).Take(size));
            }
            Reply(frame, content.ToArray());
        }

        /// <summary>
        /// 开关门记录：时间类型、时间(4)、DP
        /// </summary>
        private void RecvRecordReport(ZigbeeFrame frame)
        {
            // Byte 0 decides whether the time is labelled as gateway time or MCU time, bytes 1-4
            // hold the time, and the DP starts at byte 5.
            var time = Function.ByteToDateTimeStr(frame.Data.Skip(1).Take(4).ToArray());
            var dp = frame.Data.Skip(5).ToArray();
            // Always acknowledged; the record is forwarded to the view only when the DP matched
            // the loaded definitions.
            if (RecvDpReport(frame, dp, (frame.Data[0] == 0 ? " Gateway_Time:" : " MCU_Report_Time:") + time))
            {
                bool isDp = false;
                Messenger.Default.Send(new OpenDoorRecord() { DP = dataPointBLL.GetDpShowText(dp, DataPointInfo, ref isDp), Time = time }, "ZigbeeCloudDoorClockOpenDoorUpdate");
            }
        }

        private static string StateKey(byte state)
        {
            // Reverse lookup in netStates; a byte not in the table shows as Unknown.
            int index = Array.IndexOf(netStates, state);
            return index < 0 ? "Unknown" : "state" + index;
        }

        /// <summary>
        /// 向显示区发送收到的帧：文字键、可选的结果键和附加文字
        /// </summary>
        private void Show(ZigbeeFrame frame, string key, string resultKey = null, string text = "")
        {
            // Only a Fail result marks the message as an error.
            var dic = SingletonInfo.GetInstance().globalresdic;
            SendToShowControl(new ZigbeeFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = resultKey == "Fail" ? MsgType.Error : MsgType.Default,
                msg = dic[key].ToString() + text + (resultKey == null ? "" : ":" + dic[resultKey])
            });
        }

        private void Reply(ZigbeeFrame frame, params byte[] data)
        {
            // Replies reuse the request's command byte and serial number.
            zigbeeCloudSever.SendData(frame.CMD[0], data, out BaseRsp _, Ver, frame.SerialNumber);
        }

        #endregion

        #region 命令

        /// <summary>
        /// 唤醒MCU：序列号55 AA，帧头前加唤醒前导
        /// </summary>
        public void WakeUpMcu()
        {
            zigbeeCloudSever.SendData(0x00, (byte[])null, out BaseRsp _, Ver, new byte[] { 0x55, 0xAA }, null, 10, 5, true);
        }

        /// <summary>
        /// 下发DP数据（0x04）
        /// </summary>
        public bool SendDpInfo(object obj, string devId)
        {
            WakeUpMcu();
            // A DPCmdInfo sends its DpCmdBytes and is also passed to the server. Any other object
            // is cast to a byte array, so something that is not an array becomes null data.
            if (obj is DPCmdInfo info)
            {
                return zigbeeCloudSever.SendData(0x04, info.DpCmdBytes, out BaseRsp _, Ver, Function.GetSeq(), info);
            }
            return zigbeeCloudSever.SendData(0x04, obj as byte[], out BaseRsp _, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 发送网络状态指示（0x06），key为state0-state9的序号
        /// </summary>
        public void ZigbeeStatus(int key)
        {
            // The key indexes netStates from 0 to 9, and the chosen byte also answers later 0x02
            // queries.
            netState = netStates[key];
            WakeUpMcu();
            zigbeeCloudSever.SendData(0x06, netState, out BaseRsp _, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 云端判定动态密码开锁，把结果（0x07）发给MCU
        /// </summary>
        public void DynamicPasswordUnlock(string dynamicpass, List<string> adminpass)
        {
            WakeUpMcu();
            // Uses the same check as an MCU-initiated 0x07 request.
            zigbeeCloudSever.SendData(0x07, CheckDynamicPassword(dynamicpass), out BaseRsp _, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 创建临时密码（DP 0x18）
        /// </summary>
        public void CreateTmpPassword(TmpPassword pwd)
        {
            // Stored before sending, keyed by calrebexNO or by an empty string when that is null,
            // and replacing any earlier entry with the same number.
            tmpPasswords[pwd.calrebexNO ?? ""] = pwd;
            SendTmpPassword(0x18, pwd, true);
        }

        /// <summary>
        /// 修改临时密码（DP 0x1A）
        /// </summary>
        public void ChangeTmpPassword(TmpPassword pwd)
        {
            tmpPasswords[pwd.calrebexNO ?? ""] = pwd;
            SendTmpPassword(0x1A, pwd, true);
        }

        /// <summary>
        /// 删除临时密码（DP 0x19）
        /// </summary>
        public void DelTmpPassword(TmpPassword pwd)
        {
            // Sends only the three numbers.
            SendTmpPassword(0x19, pwd, false);
        }

        /// <summary>
        /// 冻结临时密码（DP 0x1B）
        /// </summary>
        public void FreezeTmpPassword(TmpPassword pwd)
        {
            SendTmpPassword(0x1B, pwd, false);
        }

        /// <summary>
        /// 解冻临时密码（DP 0x1C）
        /// </summary>
        public void UnFreezeTmpPassword(TmpPassword pwd)
        {
            SendTmpPassword(0x1C, pwd, false);
        }

        /// <summary>
        /// 远程密码开锁（DP 0x15，明文密码）
        /// </summary>
        public void RemotePasswordUnlock(string password)
        {
            // The text is encoded with Encoding.Default, so the bytes depend on the system code
            // page.
            SendDp(0x15, 0x00, Encoding.Default.GetBytes(password));
        }

        /// <summary>
        /// 远程免密开锁（DP 0x28），MCU回复开锁结果与开锁记录
        /// </summary>
        public void RemoteNoPasswordUnlock()
        {
            SendDp(0x28, 0x01, new byte[] { 0x01 });
        }

        /// <summary>
        /// OTA升级通知（0x0B）：PID(8)、版本、文件大小(4)、文件字节和%34(4)
        /// </summary>
        public void OTAUpdatenotification(string pid, string ver)
        {
            WakeUpMcu();
            // OtaBinByte must be loaded first. The checksum is the byte sum modulo 34; for
            // example, bytes summing to 1000 give 14.
            var ota = new List<byte>(Encoding.Default.GetBytes(pid));
            ota.Add(Function.GetVersionByStr(ver));
            ota.AddRange(Function.Int32toByte(OtaBinByte.Length));
            ota.AddRange(Function.Int32toByte(OtaBinByte.Sum(b => b) % 34));
            zigbeeCloudSever.SendData(0x0B, ota.ToArray(), out BaseRsp _, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 临时密码：密语序号、服务器序号、锁厂序号各2字节，详情再加起止时间、是否一次性、密码
        /// </summary>
        private void SendTmpPassword(byte dpId, TmpPassword pwd, bool detail)
        {
            var value = new List<byte>();
            foreach (var no in new[] { pwd.calrebexNO, pwd.ServerNO, pwd.ClockfactoryNO })
            {
                // A number that is missing or not an integer is sent as 0.
                value.AddRange(Function.Int2ByteArray(int.TryParse(no, out int n) ? n : 0));
            }
            // Create and change send the full detail; delete, freeze and unfreeze send only the
            // numbers.
            if (detail)
            {
                value.AddRange(Function.CalculateUTC(pwd.Startingtime));
                value.AddRange(Function.CalculateUTC(pwd.Terminaltime));
                value.Add(pwd.Isdisposable ? (byte)0x01 : (byte)0x00);
                value.AddRange(Encoding.Default.GetBytes(pwd.Passcode ?? ""));
            }
            SendDp(dpId, 0x00, value.ToArray());
        }

        /// <summary>
        /// 下发一个DP（0x04）：dpid、类型、2字节长度、值
        /// </summary>
        private bool SendDp(byte dpId, byte type, byte[] value)
        {
            var dp = new List<byte>() { dpId, type };
            // For example, a 6-byte value becomes dpId, type, a two-byte length of 6 and then the
            // 6 bytes, 10 bytes in all. These go out as command 0x04 after a wake-up.
            dp.AddRange(CommunicationHelper.CalculateLength(value.Length, 2));
            dp.AddRange(value);
            return SendDpInfo(dp.ToArray(), "");
        }

        #endregion
    }
}
