/*
 * Acts as the MCU side of a ZigBee apartment door lock that talks to a ZigBee module through
 * McuSever. Start registers DataRecieved for frames that match the 55 AA header and version held
 * in framePattern. DataAnalysis routes each received frame by its command byte to a handler. The
 * handler shows a message through Messenger and often replies under the same command, reusing the
 * frame's serial bytes. Most public senders first send a wake-up frame and pause 20 ms before the
 * real command. OTA progress lives in the private ota fields: the 0x0B notice fills them, and each
 * 0x0C reply moves the offset forward until the file size is reached, when a 0x0D result is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model.Data;
using GalaSoft.MvvmLight.Messaging;
using Tuya.Util;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Msg;
using DebugHelper.ZigBee.Model;

namespace DebugHelper.ZigBee.BLL
{
    /// <summary>
    /// MCU调试ZigBee公寓门锁业务逻辑类
    /// </summary>
    public class ZigBeeApartmentDoorLockBLL : BaseDataBLL
    {
        /// <summary>
        /// 协议版本号
        /// </summary>
        public byte[] Ver = { 0x03 };

        /// <summary>
        /// 引用数据模型
        /// </summary>
        public ZigbeeMcuDoorClockSever McuSever;
        /// <summary>
        /// Passed to McuSever.SetSupportFlag each time the module asks for product info (command
        /// 0x01), just before the product-info reply is sent.
        /// </summary>
        public int SupportOtaFlag = 1;
        /// <summary>
        /// Must be assigned before frames arrive. Product-info and version replies read Pid and
        /// ProVer from it, the OTA notice reads PackageOffset and PackageSize and writes the
        /// firmware details back, and a finished OTA overwrites ProVer with the new version.
        /// </summary>
        public ZigBeeApartmentDoorLockModel DataModel;
        /// <summary>
        /// Messenger token under which InitPwdManageData sends each parsed PasswordDetailModel;
        /// only recipients registered with the same token get it.
        /// </summary>
        public string PwdManageUCInitId;
        /// <summary>
        /// Messenger token for the TempPwdManagementModel objects built from temporary-password
        /// records (record types 0x02 to 0x07).
        /// </summary>
        public string TempPwdManageUCInitId;
        /// <summary>
        /// Messenger token for the RoomCardManagementModel objects built from card records (record
        /// types 0x24 to 0x28).
        /// </summary>
        public string CardManagementUCInitId;
        /// <summary>
        /// 分包指令头
        /// </summary>
        private ZigbeeFrame framePattern;
        /// <summary>
        /// Every message that passes through SendToShowControl is appended here; nothing in this
        /// class reads or removes entries.
        /// </summary>
        private List<ZigbeeFrameMsg> frameMsgList;
        /// <summary>
        /// ota代码区
        /// </summary>
        private string otaPid;
        /// <summary>
        /// Version text decoded from byte 8 of the OTA notice. ReqOtaFirmwareContent,
        /// ReportOtaResult and OTAContentReq turn it back into one byte with
        /// Function.GetVersionByStr.
        /// </summary>
        private string otaUpgradeVer;
        /// <summary>
        /// Next firmware byte offset to request. It starts from DataModel.PackageOffset (a negative
        /// value becomes 0) and is set to the reply's offset plus its data length after each chunk.
        /// </summary>
        private int otaCurrentOffset = 0;
        /// <summary>
        /// Bytes requested per chunk. It is sent as a single byte, so the notice handler keeps it
        /// within 1..255 (default 10), and RecvOTAContentReq lowers it for the final chunk.
        /// </summary>
        private int otaCurrentEverySize = 0;
        /// <summary>
        /// Firmware size taken from bytes 9..12 of the OTA notice; once otaCurrentOffset reaches
        /// it, the transfer is reported as finished.
        /// </summary>
        private int otaFileSize = 0;

        /// <summary>
        /// Builds the default receive pattern: header 55 AA and protocol version 0x03 from Ver.
        /// Start registers this pattern, so frames with another header or version never reach
        /// DataRecieved.
        /// </summary>
        public ZigBeeApartmentDoorLockBLL()
        {
            framePattern = new ZigbeeFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = Ver,
            };
            frameMsgList = new List<ZigbeeFrameMsg>();
        }

        /// <summary>
        /// The new Ver applies at once to every later outgoing frame, because all SendData calls
        /// pass Ver. The new pattern only affects receiving if Start is called afterwards, since
        /// Start registers whichever pattern object exists at that moment.
        /// </summary>
        public void SetFramePattern(byte[] ver)
        {
            Ver = ver;
            framePattern = new ZigbeeFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = Ver
            };
        }

        /// <summary>
        /// 开始运行
        /// </summary>
        public void Start()
        {
            // Registration happens only when McuSever is set and its connection is open. Otherwise
            // the call does nothing and no frame is ever parsed, so Start must come after the port
            // is opened.
            if (McuSever != null && McuSever.ConnectEntity.IsOpen)
            {
                //修改分包接收类型
                McuSever.FrameHandler.RegisterFrameReceivedHandler(framePattern, DataRecieved);

            }
        }

        /// <summary>
        /// 停止运行
        /// </summary>
        public void Stop()
        {
            //关闭串口
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);

        }

        #region 数据发送

        /// <summary>
        /// 查询模块网络状态
        /// </summary>
        public void QueryNetworkStatus()
        {
             // Wakes the module first (command 0x00, serial 00 00), then pauses 20 ms, so the
             // wake-up frame and the real command go out in that order with a gap between them.
             WakeUpModule();
            Thread.Sleep(20);

            // Command 0x02 with no payload and a fresh sequence number. The module's answer comes
            // back through DataAnalysis and is shown by GetModuleNetwork.
            McuSever.SendData(0x02, (object)null, out BaseRsp rsp, Ver, Function.GetSeq());
        }


        /// <summary>
        /// 唤醒模块
        /// </summary>
        public void WakeUpModule()
        {
            // The wake-up always uses serial bytes 00 00 rather than Function.GetSeq(), and the
            // trailing arguments are passed to SendData unchanged. ReportCmd sends its own wake-up
            // with serial 55 AA instead.
            McuSever.SendData(0x00, (object)null
                , out BaseRsp rsp, Ver, new byte[] {0x00, 0x00}, null, 10, 5, true);
        }


        /// <summary>
        /// 功能测试
        /// </summary>
        public void FunctionTest(int val)
        {
            WakeUpModule();
            Thread.Sleep(20);
            // The cast keeps only the low 8 bits, so 300 is sent as 44 (0x2C); callers should stay
            // within 0..255.
            var byteVal = (byte) val;
            McuSever.SendData(0x09, byteVal
                , out BaseRsp rsp, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 时间同步
        /// </summary>
        public void SyncTime()
        {
            WakeUpModule();
            Thread.Sleep(20);
            // Command 0x24 with a null request body. A 0x24 frame from the module goes to the
            // private SyncTime overload, which only displays it.
            McuSever.SendData(0x24
                , (BaseReq)null, out BaseRsp rsp, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 动态密码验证测试
        /// </summary>
        public void DynamicPasswordUnlock(string pwd, List<string> adminPwd)
        {
            WakeUpModule();
            Thread.Sleep(20);
            // Payload: the CalculateUTC timestamp, the password bytes, an admin-count byte, then
            // each admin password as a length byte followed by its bytes. Example: pwd "1234" with
            // admins ["99"] gives timestamp, 31 32 33 34, 01, 02, 39 39.
            var data = new List<byte>();
            data.AddRange(Function.CalculateUTC(DateTime.UtcNow));
            data.AddRange(Encoding.Default.GetBytes(pwd));
            // The count and each length are cast to byte, so values above 255 wrap (256 admin
            // passwords would be counted as 0).
            data.Add((byte)adminPwd.Count);
            adminPwd.ForEach(p =>
            {
                var passwordBytes = Encoding.Default.GetBytes(p);
                data.Add((byte) passwordBytes.Length);
                data.AddRange(passwordBytes);
            });

            // With an empty admin list, the count byte 0 is followed by a second 0 byte, so the
            // payload ends with two zero bytes after the password.
            if (adminPwd.Count <= 0)
            {
                data.Add((byte) 0);
            }

            McuSever.SendData(0x07, data.ToArray()
                , out BaseRsp rsp, Ver, Function.GetSeq());
        }

        /// <summary>
        /// 离线密码开锁测试
        /// </summary>
        public void OpenDoorByOutLinePwd(string pwd)
        {
            WakeUpModule();
            Thread.Sleep(20);
            var data = new List<byte>();
            data.AddRange(Function.CalculateUTC(DateTime.UtcNow));
            // The password is appended without a length byte, so it runs from the end of the
            // timestamp to the end of the payload.
            data.AddRange(Encoding.Default.GetBytes(pwd));

            McuSever.SendData(0x08, data.ToArray()
                , out BaseRsp rsp, Ver, Function.GetSeq());
        }

        /// <summary>
        /// OTA内容请求
        /// </summary>
        public void OTAContentReq(string offset, string size)
        {
            // Needs an OTA notice first, because otaPid and otaUpgradeVer are set by
            // RecvOTAUpgradeNotice. While otaPid is still null, Encoding.GetBytes throws
            // ArgumentNullException.
            var data = new List<byte>();
            data.AddRange(Encoding.Default.GetBytes(otaPid));
            data.Add(Function.GetVersionByStr(otaUpgradeVer));
            // The offset is parsed as Int32 and BitConverter's bytes are reversed, which gives
            // big-endian order on little-endian hosts: "256" becomes 00 00 01 00. The size goes
            // out as one byte, so "300" would wrap to 44.
            var offsetBytes = BitConverter.GetBytes(Int32.Parse(offset));
            Array.Reverse(offsetBytes);
            data.AddRange(offsetBytes);
            data.Add((byte)int.Parse(size));

            // Sent with serial 00 00, the same as the automatic chunk requests built in
            // ReqOtaFirmwareContent.
            McuSever.SendData(0x0C, data.ToArray()
                 , out BaseRsp rsp, Ver, new byte[] { 0x00, 0x00 });
        }


        /// <summary>
        /// OTA结果上报
        /// </summary>
        public void OTAResultReport()
        {
            // The result byte is fixed at 0x00 and followed by the PID bytes and one version byte.
            // This is the layout ReportOtaResult uses with a variable result.
            var data = new List<byte>();
            data.Add(0x00);
            data.AddRange(Encoding.Default.GetBytes(otaPid));
            data.Add(Function.GetVersionByStr(otaUpgradeVer));

            McuSever.SendData(0x0D, data.ToArray()
                , out BaseRsp rsp, Ver, Function.GetSeq());
        }

        /// <summary>
        /// ConfigModule, ResetModule and RestoreModule all use command 0x03 and differ only in the
        /// sub byte (01, 00, 02). They wake the module without the 20 ms pause, and the module's
        /// answer is shown by RecvConfigModuleInfo.
        /// </summary>
        public void ConfigModule()
        {
            WakeUpModule();
            McuSever.SendData(0x03, (byte)0x01
                , out BaseRsp rsp, Ver, Function.GetSeq());
        }

        public void ResetModule()
        {
            WakeUpModule();
            McuSever.SendData(0x03, (byte)0x00
                , out BaseRsp rsp, Ver, Function.GetSeq());
        }

        public void RestoreModule()
        {
            WakeUpModule();
            McuSever.SendData(0x03, (byte)0x02
                , out BaseRsp rsp, Ver, Function.GetSeq());
        }
        /// <summary>
        /// 上报管理数据
        /// </summary>
        /// <param name="list"></param>
        public void SendPwdManageInfo(List<PasswordDetailModel> list)
        {
            // One wake-up and pause cover the whole list; each entry then goes out as its own 0x05
            // frame with serial 00 00.
            WakeUpModule();

            Thread.Sleep(20);
            try
            {
                // If building or sending any entry throws, the remaining entries are not sent; the
                // catch below logs the error and shows it.
                list.ForEach(p =>
                {
                    var cmdData = new List<byte>();
                    // Layout before the length is inserted: 01 00, operation, state, member type,
                    // password-number bytes, and for operations 0x01 and 0x04 a length-prefixed
                    // password.
                    cmdData.Add(0x01);
                    cmdData.Add(0x00);
                    cmdData.Add(p.OperationId);
                    cmdData.Add((byte)p.State.Key);
                    cmdData.Add(p.MemberTypeId);
                    cmdData.AddRange(p.PasswordNo);
                    if (p.OperationId == 0x01 || p.OperationId == 0x04)
                    {
                        var byar = Encoding.Default.GetBytes(p.Password);
                        cmdData.Add((byte)byar.Length);
                        cmdData.AddRange(byar);
                    }
                    // The length counts the bytes after the first two, before the two length bytes
                    // go in. Reversing and taking bytes 2..3 keeps the low 16 bits, big-endian.
                    // Example: with a two-byte number and operation 0x02 the list has 7 bytes, the
                    // length is 5, and the frame becomes 01 00 00 05 02 state type n1 n2.
                    var zhaungtai = BitConverter.GetBytes(cmdData.Count - 2);
                    Array.Reverse(zhaungtai);
                    cmdData.InsertRange(2, zhaungtai.Skip(2).Take(2));
                    McuSever.SendData(0x05, cmdData.ToArray()
                        , out BaseRsp rsp, Ver, new byte[] { 0x00, 0x00 });
                });
            }
            catch (Exception e)
            {
                CommonPara.Log.Error("上报超级管理员修改内容失败，原因：" + e);
                Messenger.Default.Send(e.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// 下发本地密码变更
        /// </summary>
        /// <param name="pwd"></param>
        public void ChangeLocalPwd(LocalPwdChgModel pwd)
        {
            WakeUpModule();

            Thread.Sleep(20);
            // Layout: 18 00, then the 2-byte length inserted below, operation type, member type
            // and the user number in two bytes.
            var cmdData = new List<byte>();
            cmdData.Add(0x18);
            cmdData.Add(0x00);
            cmdData.Add((byte)pwd.OperationType.Key);
            cmdData.Add((byte)pwd.MemberType.Key);
            // Int32.Parse throws on non-numeric text, and there is no catch here, so the exception
            // reaches the caller. Indexes 2 and 3 of the reversed bytes are the low 16 bits,
            // big-endian: "5" gives 00 05 and "70000" gives 11 70.
            var byteUserPasswordNo = BitConverter.GetBytes(Int32.Parse(pwd.UserPasswordNo));
            Array.Reverse(byteUserPasswordNo);
            cmdData.Add(byteUserPasswordNo[2]);
            cmdData.Add(byteUserPasswordNo[3]);
            // Only add (0x01) and modify (0x07) carry more data; the other listed operations send
            // just the header fields. An unlisted type is logged, but the frame is still sent.
            switch (pwd.OperationType.Key)
            {
                //新增密码
                case 0x01:
                    // For a new password, the start and end timestamps come before the
                    // length-prefixed password.
                    cmdData.AddRange(Function.CalculateUTC(pwd.StartTime));
                    cmdData.AddRange(Function.CalculateUTC(pwd.EndTime));
                    var userPasswordBytes = Encoding.Default.GetBytes(pwd.UserPassword);
                    cmdData.Add((byte)userPasswordBytes.Length);
                    cmdData.AddRange(userPasswordBytes);
                    break;
                //修改密码
                case 0x07:
                    var userPasswordBytesModify = Encoding.Default.GetBytes(pwd.UserPassword);
                    cmdData.Add((byte)userPasswordBytesModify.Length);
                    cmdData.AddRange(userPasswordBytesModify);
                    break;
                //删除指定编号密码
                case 0x02:
                    break;
                //清空用户密码
                case 0x03:
                    break;
                //冻结用户
                case 0x04:
                    break;
                //解冻用户
                case 0x05:
                    break;
                //清空超级管理员
                case 0x06:
                    break;
                default:
                    CommonPara.Log.Info("本地密码变更时，操作类型不正确：" + pwd.OperationType.Key);
                    break;
            }
            // Same length rule as SendPwdManageInfo: the count is taken before insertion, and the
            // low 16 bits go in big-endian at index 2.
            var bytedetailLen = BitConverter.GetBytes(cmdData.Count - 2);
            Array.Reverse(bytedetailLen);
            cmdData.InsertRange(2, bytedetailLen.Skip(2).Take(2));

            McuSever.SendData(0x05, cmdData.ToArray()
                , out BaseRsp rsp, Ver, new byte[] {0x00, 0x00});
        }

        /// <summary>
        /// 上报临时密码管理内容
        /// </summary>
        /// <param name="pwd"></param>
        public void SendTempPwdManagementInfo(List<TempPwdManagementModel> pwd)
        {
            WakeUpModule();

            Thread.Sleep(20);
            try
            {
                pwd.ForEach(p =>
                {
                    // Temporary-password entry: operation, 00, the inserted length, three numbers
                    // from Function.Int2ByteArray, then the state byte. Convert.ToInt32 throws
                    // FormatException on non-numeric text; the catch turns it into a logged and
                    // displayed error and skips the later entries.
                    var cmddetail = new List<byte>();
                    cmddetail.Add(p.OperationId);
                    cmddetail.Add(0x00);
                    cmddetail.AddRange(Function.Int2ByteArray(Convert.ToInt32(p.TuyaNO)));
                    cmddetail.AddRange(Function.Int2ByteArray(Convert.ToInt32(p.ServerNO)));
                    cmddetail.AddRange(Function.Int2ByteArray(Convert.ToInt32(p.ClockfactoryNO)));
                    cmddetail.Add((byte)p.State.Key);
                    // The length is the byte count after the first two, inserted at index 2 as the
                    // low 16 bits, big-endian.
                    var zhaungtai = BitConverter.GetBytes(cmddetail.Count - 2);
                    Array.Reverse(zhaungtai);
                    cmddetail.InsertRange(2, zhaungtai.Skip(2).Take(2));
                    McuSever.SendData(0x05, cmddetail.ToArray()
                        , out BaseRsp rsp, Ver, new byte[] { 0x00, 0x00 });
                });
            }
            catch (Exception e)
            {
                CommonPara.Log.Error("上报临时密码数据失败，原因：" + e);
                Messenger.Default.Send(e.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// 上报房卡管理
        /// </summary>
        /// <param name="card"></param>
        public void SendCardManagementInfo(List<RoomCardManagementModel> card)
        {
            WakeUpModule();

            Thread.Sleep(20);
            try
            {
                card.ForEach(p =>
                {
                    // Card entry: operation, 00, the inserted length, the card number from
                    // Int2ByteArray, then the state byte; the length is built the same way as in
                    // the other senders.
                    var cmdDetail = new List<byte>();
                    cmdDetail.Add(p.OperationId);
                    cmdDetail.Add(0x00);
                    cmdDetail.AddRange(Function.Int2ByteArray(Convert.ToInt32(p.CardNo)));
                    cmdDetail.Add((byte)p.State.Key);
                    var zhaungtai = BitConverter.GetBytes(cmdDetail.Count - 2);
                    Array.Reverse(zhaungtai);
                    cmdDetail.InsertRange(2, zhaungtai.Skip(2).Take(2));

                    McuSever.SendData(0x05, cmdDetail.ToArray()
                        , out BaseRsp rsp, Ver, new byte[] { 0x00, 0x00 });
                });

            }
            catch (Exception e)
            {
                CommonPara.Log.Error("上报房卡管理数据失败，原因：" + e);
                Messenger.Default.Send(e.Message, MessengerCmd.SendCommonMessageShow);
            }
        }


        #endregion

        #region 数据中心

        /// <summary>
        /// 数据接收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="frame"></param>
        private void DataRecieved(object sender, ZigbeeFrame frame)
        {
            try
            {
                // The whole frame is hex-logged before parsing, so a frame that makes a handler
                // throw still appears in the log.
                var bbb = frame.ConvertFrameToBytes().ToArray();
                CommonPara.Log.Info(CommonPara.DebugMcuName + "-接收的串口数据为：" + Function.ByteToHexStr(bbb));
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                // Any exception from the handlers lands here and is logged and shown. Examples are
                // Data too short for an index, a missing resource key, or a failed number or
                // version parse.
                CommonPara.Log.Error($"{CommonPara.DebugMcuName}-接收串口数据异常：{ex}");
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// 数据解析
        /// </summary>
        /// <param name="frame"></param>
        private void DataAnalysis(ZigbeeFrame frame)
        {
            // Routes by the first command byte, and any unlisted byte goes to Default. 0x24 goes
            // to the private SyncTime(frame) overload, not to the public sender of the same name.
            switch (frame.CMD[0])
            {
                case 0x00:
                    WakeUp(frame);
                    break;
                case 0x01:
                    GetProductInfo(frame);
                    break;
                case 0x02:
                    GetModuleNetwork(frame);
                    break;
                case 0x03:
                    RecvConfigModuleInfo(frame);
                    break;
                case 0x04:
                    RecvCmd(frame);
                    break;
                case 0x05:
                    RecvAutoReport(frame);
                    break;
                case 0x06:
                    ZigbeeTransactionNotice(frame);
                    break;
                case 0x07:
                    RecvDynamicPasswordUnlock(frame);
                    break;
                case 0x08:
                    RecvOpenByOutLinePwd(frame);
                    break;
                case 0x09:
                    RecvFuncTest(frame);
                    break;
                case 0x0A:
                    QueryMcuVersion(frame);
                    break;
                case 0x0B:
                    RecvOTAUpgradeNotice(frame);
                    break;
                case 0x0C:
                    RecvOTAContentReq(frame);
                    break;
                case 0x0D:
                    RecvOTAResultReport(frame);
                    break;
                case 0x23:
                    RecvZigBeeState(frame);
                    break;
                case 0x24:
                    SyncTime(frame);
                    break;
                default:
                    Default(frame);
                    break;
            }
        }

        #region message解析

        /// <summary>
        /// 唤醒
        /// </summary>
        /// <param name="frame"></param>
        private void WakeUp(ZigbeeFrame frame)
        {
            //模块唤醒
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            //唤醒成功
            if (frame.SerialNumber[0] == 0x55 && frame.SerialNumber[1] == 0xAA)
            {
                // Serial 55 AA counts as a successful wake-up.
                showMsg.msg = SingletonInfo.GetInstance().globalresdic["Message10"].ToString();
               // Seven zero bytes are put in front of the header of the received frame object
               // itself, because showMsg.Data refers to frame and is not a copy.
               List<byte> byt= new List<byte>();
                byt.AddRange(new byte[7]);
                byt.AddRange(showMsg.Data.Header);
                showMsg.Data.Header = byt.ToArray();
                SendToShowControl(showMsg);
                // Answers with command 0x00 and serial 55 AA, so the module receives its wake-up
                // back.
                McuSever.SendData(0x00, (object)null, out BaseRsp rsp, Ver, new byte[] { 0x55, 0xAA });
            }
            else if (frame.SerialNumber[0] == 0x00 && frame.SerialNumber[1] == 0x00)
            {
                // Serial 00 00 is only displayed; no reply is sent.
                showMsg.msg = SingletonInfo.GetInstance().globalresdic["Message11"].ToString();
                SendToShowControl(showMsg);
            }
            else
            {
                // Any other serial pair is shown as a wake error with MsgType.Default.
                showMsg.msgType = MsgType.Default; 
                showMsg.msg = SingletonInfo.GetInstance().globalresdic["ZigBee_WakeErr"].ToString();
                SendToShowControl(showMsg);
            }
        }

        /// <summary>
        /// 获取产品信息
        /// </summary>
        /// <param name="frame"></param>
        private void GetProductInfo(ZigbeeFrame frame)
        {
            //获取产品信息
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message12"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(showMsg);


            // The product-info reply carries Pid and ProVer from DataModel, turned into a string
            // by GetRemoveNullJosnStr. It reuses the request's serial bytes so the reply matches
            // the request.
            var selProInfo = new SelectProInfo()
            {
                Pid = DataModel.Pid,
                Ver = DataModel.ProVer
            };
            McuSever.SetSupportFlag(SupportOtaFlag);
            McuSever.SendData(0x01, GetRemoveNullJosnStr(selProInfo), out BaseRsp reportRsp, Ver, frame.SerialNumber);
        }

        /// <summary>
        /// 模块网络状态
        /// </summary>
        /// <param name="frame"></param>
        private void GetModuleNetwork(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // strStatus starts as "Unknown", so an unlisted code still broadcasts a status.
            // ZigbeeTransactionNotice starts with an empty string instead.
            var strStatus = "Unknown";
            // Data[0] is the status code. Codes 0x00..0x05 map to state0..state5, and 0x10, 0x20,
            // 0x40 and 0x80 map to state6..state9.
            switch (frame.Data[0])
            {
                //与云端断开连接
                case 0x00:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state0"].ToString();
                    strStatus = "state0";
                    break;
                //与云端已连接
                case 0x01:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state1"].ToString();
                    strStatus = "state1";
                    break;
                //模块未入网
                case 0x02:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state2"].ToString();
                    strStatus = "state2";
                    break;
                //物理配置模式
                case 0x03:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state3"].ToString();
                    strStatus = "state3";
                    break;
                //入网中
                case 0x04:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state4"].ToString();
                    strStatus = "state4";
                    break;
                //公共模式
                case 0x05:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state5"].ToString();
                    strStatus = "state5";
                    break;
                //配置失败
                case 0x10:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state6"].ToString();
                    strStatus = "state6";
                    break;
                //鉴权失败
                case 0x20:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state7"].ToString();
                    strStatus = "state7";
                    break;
                //OTA中
                case 0x40:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state8"].ToString();
                    strStatus = "state8";
                    break;
                //OTA文件错误
                case 0x80:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state9"].ToString();
                    strStatus = "state9";
                    break;
                //未知的错误
                default:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                    break;
            }
            SendToShowControl(showMsg);
            // The resource key, not the translated text, is broadcast under ReportMdouleNetStatus.
            Messenger.Default.Send(strStatus, MessengerCmd.ReportMdouleNetStatus);
        }

        /// <summary>
        /// 接收模块配置结果
        /// </summary>
        /// <param name="frame"></param>
        private void RecvConfigModuleInfo(ZigbeeFrame frame)
        {
            // Only Data[0] equal to 0x00 counts as success; any other value is shown as failure.
            // No reply is sent.
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            //配置成功
            if (frame.Data[0] == 0x00)
            {
                showMsg.msg = SingletonInfo.GetInstance().globalresdic["ConfigModuleOk"].ToString();
             
            }
            //配置失败
            else{
                showMsg.msg = SingletonInfo.GetInstance().globalresdic["ConfigModuleFail"].ToString();
            }
            SendToShowControl(showMsg);
        }

        /// <summary>
        /// 命令下发
        /// </summary>
        /// <param name="frame"></param>
        private void RecvCmd(ZigbeeFrame frame)
        {
            //服务器下发命令
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message20"].ToString() ,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Acknowledges under 0x04 with byte 00 and the request's serial before
            // TransactionReport runs, so the acknowledgement goes out before any report that
            // parsing triggers.
            SendToShowControl(showMsg);
            McuSever.SendData(0x04, (byte)0x00
                , out BaseRsp rsp, Ver, frame.SerialNumber);

            //记录一个流水
            TransactionReport(frame);
        }
        
        /// <summary>
        /// 接收主动上报结果
        /// </summary>
        /// <param name="frame"></param>
        private void RecvAutoReport(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Data[0] is the result of an earlier report. This is display only; no reply is sent.
            switch (frame.Data[0])
            {
                //成功
                case 0x00:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Success"].ToString();
                    break;
                //超时
                case 0x01:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["ReportResult1"].ToString();
                    break;
                //通讯服务器连接失败
                case 0x02:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["ReportResult2"].ToString();
                    break;
                //通讯服务器产品ID错误
                case 0x03:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["ReportResult3"].ToString();
                    break;
                //通讯服务器设备验证错误
                case 0x04:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["ReportResult4"].ToString();
                    break;
                //维护中
                case 0x05:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["ReportResult5"].ToString();
                    break;
                //OTA
                case 0x10:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["ReportResult6"].ToString();
                    break;
                //不支持
                case 0x20:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["ReportResult7"].ToString();
                    break;
                //Zigbee链路错误
                case 0x40:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["ReportResult8"].ToString();
                    break;
                //主MCU串口通讯异常
                case 0x80:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["ReportResult9"].ToString() ;
                    break;
                //未知
                default:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                    break;
            }
            SendToShowControl(showMsg);
        }

        /// <summary>
        /// 接收zigbee模块工作状态
        /// </summary>
        /// <param name="frame"></param>
        private void ZigbeeTransactionNotice(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // An unlisted code broadcasts an empty status string here, unlike the "Unknown" used
            // in GetModuleNetwork.
            var strStatus = "";
            switch (frame.Data[0])
            {
                //与云端断开连接
                case 0x00:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state0"].ToString();
                    strStatus = "state0";
                    break;
                //与云端已连接
                case 0x01:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state1"].ToString();
                    strStatus = "state1";
                    break;
                //模块未入网
                case 0x02:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state2"].ToString();
                    strStatus = "state2";
                    break;
                //物理配置模式
                case 0x03:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state3"].ToString();
                    strStatus = "state3";
                    break;
                //入网中
                case 0x04:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state4"].ToString();
                    strStatus = "state4";
                    break;
                //公共模式
                case 0x05:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state5"].ToString();
                    strStatus = "state5";
                    break;
                //配置失败
                case 0x10:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state6"].ToString();
                    strStatus = "state6";
                    break;
                //鉴权失败
                case 0x20:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state7"].ToString();
                    strStatus = "state7";
                    break;
                //OTA中
                case 0x40:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state8"].ToString();
                    strStatus = "state8";
                    break;
                //OTA文件错误
                case 0x80:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["state9"].ToString();
                    strStatus = "state9";
                    break;
                //未知的错误
                default:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                    break;
            }
            SendToShowControl(showMsg);
            Messenger.Default.Send(strStatus, MessengerCmd.ReportMdouleNetStatus);
            // The received status byte is echoed under 0x06 with the same serial, for every code
            // including unlisted ones.
            McuSever.SendData(0x06, frame.Data[0]
                , out BaseRsp rsp, Ver, frame.SerialNumber);

            //接着上报MCU版本
            if (frame.Data[0] == 0x03)
            {
                // For status 0x03 only, the MCU version byte from DataModel.ProVer is also sent
                // under 0x0a, right after the echo.
                McuSever.SendData(0x0a,Function.GetVersionByStr(DataModel.ProVer),out BaseRsp rspMcuVer,Ver,frame.SerialNumber);
            }
        }

        /// <summary>
        /// 接收动态密码验证开锁
        /// </summary>
        /// <param name="frame"></param>
        private void RecvDynamicPasswordUnlock(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            switch (frame.Data[0])
            {
                //开锁成功
                case 0x00:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Message6"].ToString() ;
                    break;
                //开锁失败
                case 0x01:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Message7"].ToString() ;
                    break;
                //向你输入密码错误
                case 0x02:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Message8"].ToString();
                    break;
                //超时
                case 0x03:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Message9"].ToString();
                    break;
                default:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                    break;
            }
            SendToShowControl(showMsg);
            // Only result 0 (unlock succeeded) leads to a follow-up: an inline wake-up with serial
            // 00 00, a 20 ms pause and a 0x23 report.
            if (frame.Data[0] == 0)
            {
                //动态密码解锁后报告门锁已解锁

                McuSever.SendData(0x00, (object)null, out BaseRsp rspData, Ver, new byte[] { 0x00, 0x00 }, null, 10, 5, true);
                Thread.Sleep(20);

                // Report layout: 01 (the same time-type byte GetReportByte uses when not GetWay),
                // a UtcNow timestamp, 04 02, the length 4 from Int2ByteArray, then the value 1 as
                // four bytes (00 00 00 01 on little-endian hosts). ReportDoorLockState uses
                // DateTime.Now instead.
                var dataPoints = new List<byte>();
                dataPoints.Add(0x01);
                dataPoints.AddRange(Function.CalculateUTC(DateTime.UtcNow));
                dataPoints.Add(0x04);
                dataPoints.Add(0x02);
                dataPoints.AddRange(Function.Int2ByteArray(4));
                var lockOpenMethod = BitConverter.GetBytes(1);
                Array.Reverse(lockOpenMethod);
                dataPoints.AddRange(lockOpenMethod);


                McuSever.SendData(0x23, dataPoints.ToArray()
                    , out BaseRsp rsp, Ver, Function.GetSeq());
            }
        }

        /// <summary>
        /// 接收离线密码开锁
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOpenByOutLinePwd(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Codes 1..3 reuse the keys Message7..Message9, the same keys the dynamic-unlock
            // handler uses for its codes 1..3. This is display only.
            switch (frame.Data[0])
            {
                //校验密码成功
                case 0x00:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["OutLinePwdOK"].ToString();
                    break;
                //校验密码失败
                case 0x01:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Message7"].ToString();
                    break;
                //锁处于冻结状态
                case 0x02:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Message8"].ToString() ;
                    break;
                //超时时间
                case 0x03:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Message9"].ToString();
                    break;
                //清除离线密码成功
                case 0x04:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["OutLineClearCodeOk"].ToString();
                    break;
                //清除离线密码失败
                case 0x05:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["OutLineClearCodeFail"].ToString();
                    break;
                default:
                    showMsg.msg = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                    break;
            }
            SendToShowControl(showMsg);
        }

        /// <summary>
        /// 功能测试结果
        /// </summary>
        /// <param name="frame"></param>
        private void RecvFuncTest(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // The first two Data bytes are converted by Function.Byte2int and appended to the
            // RfValue text.
            showMsg.msg = SingletonInfo.GetInstance().globalresdic["RfValue"].ToString() + Function.Byte2int(frame.Data.Take(2).ToArray());
                
            SendToShowControl(showMsg);
        }

        /// <summary>
        /// MCU版本查询
        /// </summary>
        /// <param name="frame"></param>
        private void QueryMcuVersion(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            showMsg.msg = SingletonInfo.GetInstance().globalresdic["QueryMCUVer"].ToString() ;
                
            SendToShowControl(showMsg);
            // Replies under 0x0a with one version byte from DataModel.ProVer, reusing the query's
            // serial.
            McuSever.SendData(0x0a,Function.GetVersionByStr(DataModel.ProVer),out BaseRsp rspMcuVer,Ver,frame.SerialNumber);
        }
        /// <summary>
        /// 接收OTA升级通知
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOTAUpgradeNotice(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            showMsg.msg = SingletonInfo.GetInstance().globalresdic["OTAUpdateNotification"].ToString() ;

            // Notice layout: bytes 0..7 PID, byte 8 version, bytes 9..12 file size, bytes 13..16
            // checksum. The checksum is only displayed, and Data shorter than 9 bytes makes
            // Data[8] throw.
            otaPid = Encoding.Default.GetString(frame.Data.Take(8).ToArray());
            otaUpgradeVer = Function.GetVersionByByte(frame.Data[8]);
            otaFileSize = Function.BytetoIn32(frame.Data.Skip(9).Take(4).ToArray());
            var otaCheckSum = Function.BytetoIn32(frame.Data.Skip(13).Take(4).ToArray());

            showMsg.msg += "\r\n" + string.Format("PID: {0}, UpgradeVer: {1}, FirmwareSize: {2}, CheckSum: {3}"
                               , otaPid, otaUpgradeVer, otaFileSize, otaCheckSum);

            SendToShowControl(showMsg);

            // The notice values are copied to DataModel so the UI can show them, even when the
            // upgrade is then declined.
            DataModel.FirmwarePid = otaPid;
            DataModel.UpgradeVer = otaUpgradeVer;
            DataModel.FirmwareSize = otaFileSize.ToString();

            var ret = 0;
            // The reply is 0 (accept) only when the announced version is strictly newer than
            // DataModel.ProVer, or ProVer is empty, and the PID matches DataModel.Pid. Otherwise
            // it is 1 and no chunks are requested.
            var currVerControlRuslt = !Version.TryParse(DataModel.ProVer, out Version current) || current < new Version(otaUpgradeVer);
            // new Version throws when otaUpgradeVer is not version text with at least a major and
            // minor part (for example "1"). The exception then reaches DataRecieved before any
            // 0x0b reply is sent.
            if (!currVerControlRuslt || DataModel.Pid != otaPid)
                ret = 1;
            // The accept (0) or decline (1) reply goes out on the notice's serial before any chunk
            // request.
            McuSever.SendData(0x0b,(byte)(ret),out BaseRsp rspUpgrade,Ver,frame.SerialNumber);
            //需要更新
            if (ret == 0)
            {
                // The notice has already been accepted at this point, so a missing offset or size
                // is reported as a failed upgrade (0x0D with result 1) and no chunk is requested.
                if (string.IsNullOrEmpty(DataModel.PackageOffset))
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OffsetNull"].ToString(),
                        MessengerCmd.SendCommonMessageShow);
                    ReportOtaResult(1);
                    return;
                }
                if (string.IsNullOrEmpty(DataModel.PackageSize))
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PackageSizeNull"].ToString() ,
                        MessengerCmd.SendCommonMessageShow);
                    ReportOtaResult(1);
                    return;
                }

                // int.Parse throws on non-numeric text. After parsing, a negative offset becomes 0
                // and a size outside 1..255 becomes 10, so "300" is requested as 10.
                otaCurrentOffset = int.Parse(DataModel.PackageOffset);
                otaCurrentEverySize = int.Parse(DataModel.PackageSize);

                if (otaCurrentOffset < 0)
                {
                    otaCurrentOffset = 0;
                    CommonPara.Log.Info(CommonPara.DebugMcuName + $"-OTA内容请求时，偏移量为：{DataModel.PackageOffset}，不符合要求，启用默认值{otaCurrentOffset}");
                }
                if (otaCurrentEverySize <= 0 || otaCurrentEverySize > 255)
                {
                    otaCurrentEverySize = 10;
                    CommonPara.Log.Info(CommonPara.DebugMcuName + $"-OTA内容请求时，包大小为：{DataModel.PackageSize}，不符合要求，启用默认值{otaCurrentEverySize}");
                }

                // Only the first chunk is requested here; each later request is triggered by
                // RecvOTAContentReq.
                ReqOtaFirmwareContent();
            }
          
        }

        /// <summary>
        /// 请求升级包
        /// </summary>
        private void ReqOtaFirmwareContent()
        {
            // Chunk request: PID bytes, version byte, otaCurrentOffset converted by
            // Function.Int32toByte, size byte, sent with serial 00 00.
            var data = new List<byte>();
            data.AddRange(Encoding.Default.GetBytes(otaPid));
            data.Add(Function.GetVersionByStr(otaUpgradeVer));

            data.AddRange(Function.Int32toByte( otaCurrentOffset));
            data.Add((byte)otaCurrentEverySize);

            McuSever.SendData(0x0c,data.ToArray(),out BaseRsp otaAreq,Ver,new byte[]{0x00,0x00});
        }

        /// <summary>
        /// 固件升级结果上报
        /// </summary>
        /// <param name="ret">升级结果</param>
        private void ReportOtaResult(int ret)
        {
            // Callers pass 1 on failure and 0 after the last chunk; the report uses a fresh
            // sequence number.
            var dataBytes = new List<byte>();
            dataBytes.Add((byte)ret);
            dataBytes.AddRange(Encoding.Default.GetBytes(otaPid));
            dataBytes.Add(Function.GetVersionByStr(otaUpgradeVer));
            McuSever.SendData(0x0D, dataBytes.ToArray()
                , out BaseRsp rsp, Ver, Function.GetSeq());
        }

        /// <summary>
        /// OTA内容请求回复
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOTAContentReq(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Reply layout: Data[0] status, bytes 1..8 PID, byte 9 version, bytes 10..13 offset,
            // and the rest firmware bytes, so the data length is Length minus 14. The firmware
            // bytes are only counted, not kept.
            var otaOffset = 0;
            var otaDataLen = 0;
            if (frame.Data[0] == 0x00) 
            {
                showMsg.msg = SingletonInfo.GetInstance().globalresdic["OtaContentReqOk"].ToString();
                otaOffset = Function.BytetoIn32(frame.Data.Skip(10).Take(4).ToArray());
                otaDataLen = frame.Data.Length - 14;

                showMsg.msg += "\r\n" + string.Format("PID: {0}, UpgradeVer: {1}, Offset: {2}, DataLen: {3}"
                                   , Encoding.Default.GetString(frame.Data.Skip(1).Take(8).ToArray())
                                   , Function.GetVersionByByte(frame.Data[9]), otaOffset, otaDataLen);
            }
            else
            {
                showMsg.msgType = MsgType.Default;
                showMsg.msg = SingletonInfo.GetInstance().globalresdic["OtaContentReqFail"].ToString() ;
            }

            SendToShowControl(showMsg);

            // Any non-zero status reports failure and ends the transfer; no chunk is requested
            // again.
            if (frame.Data[0] != 0x00)
            {
                //上报升级失败
                ReportOtaResult(1);
                return;
            }

            // Example with file size 100 and chunk 40: the replies at offsets 0 and 40 move the
            // offset to 40 and then 80. Since 80 + 40 >= 100, the last request asks for 20, and
            // the reply at 80 brings the offset to 100, which ends the transfer.
            otaCurrentOffset = otaOffset + otaDataLen;
            if (otaCurrentOffset >= otaFileSize)
            {
                //应答给zigbee模块的正常响应
                ReportOtaResult(0);
                // After the last chunk, success is reported and ProVer becomes the new version,
                // which is announced under 0x0a. A later notice for the same version is then
                // declined, because the current version is no longer lower.
                DataModel.ProVer = otaUpgradeVer;
                McuSever.SendData(0x0a,Function.GetVersionByStr(DataModel.ProVer),out BaseRsp rspMcuVer,Ver,Function.GetSeq());
                return;
            }
            // The final request asks only for the bytes left before otaFileSize.
            if (otaCurrentOffset + otaCurrentEverySize >= otaFileSize)
            {
                otaCurrentEverySize = otaFileSize - otaCurrentOffset;
            }

            // A reply carrying no firmware bytes leaves the offset unchanged, so the same chunk is
            // requested again.
            ReqOtaFirmwareContent();

        }

        /// <summary>
        /// OTA结果上报回复
        /// </summary>
        /// <param name="frame"></param>
        public void RecvOTAResultReport(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Status 0x00 means the module accepted the reported result; anything else is shown as
            // a failure with MsgType.Default. No reply is sent.
            if (frame.Data[0] == 0x00)
            {
                var resdic = SingletonInfo.GetInstance().globalresdic;
                showMsg.msg = resdic["ReportUpgradeResultOk"].ToString();
               
            }
            else
            {
                showMsg.msgType = MsgType.Default;
                showMsg.msg = SingletonInfo.GetInstance().globalresdic["ReportUpgradeResultFail"].ToString();
            }

            SendToShowControl(showMsg);
        }

        /// <summary>
        /// 上报zigbee产品工作状态
        /// </summary>
        /// <param name="frame"></param>
        private void RecvZigBeeState(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            var resdic = SingletonInfo.GetInstance().globalresdic;
            // Uses the same codes as GetModuleNetwork but has no default branch, so an unlisted
            // code leaves msg unset. Nothing is broadcast or replied here.
            switch (frame.Data[0])
            {
                //与云端断开连接
                case 0x00:
                    showMsg.msg = resdic["state0"].ToString();
                    break;
                //与云端已连接
                case 0x01:
                    showMsg.msg = resdic["state1"].ToString();
                    break;
                //模块未入网
                case 0x02:
                    showMsg.msg = resdic["state2"].ToString();
                    break;
                //物理配置模式
                case 0x03:
                    showMsg.msg = resdic["state3"].ToString();
                    break;
                //入网中
                case 0x04:
                    showMsg.msg = resdic["state4"].ToString();
                    break;
                //公共模式
                case 0x05:
                    showMsg.msg = resdic["state5"].ToString();
                    break;
                //配置失败
                case 0x10:
                    showMsg.msg = resdic["state6"].ToString();
                    break;
                //鉴权失败
                case 0x20:
                    showMsg.msg = resdic["state7"].ToString();
                    break;
                //OTA中
                case 0x40:
                    showMsg.msg = resdic["state8"].ToString();
                    break;
                //OTA文件错误
                case 0x80:
                    showMsg.msg = resdic["state9"].ToString();
                    break;
            }
            SendToShowControl(showMsg);
        }

        /// <summary>
        /// 时间同步
        /// </summary>
        /// <param name="frame"></param>
        private void SyncTime(ZigbeeFrame frame)
        {
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message1"].ToString() ,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The module's time-sync frame is only displayed; no reply is sent.
            SendToShowControl(showMsg);
        }

        /// <summary>
        /// 未知指令
        /// </summary>
        /// <param name="frame"></param>
        private void Default(ZigbeeFrame frame)
        {
            // Unrecognized commands are shown with MsgType.Default and get no reply.
            var showMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Default
            };
            SendToShowControl(showMsg);
        }

        #endregion

        /// <summary>
        /// 传输message 到数据展示区
        /// </summary>
        /// <param name="msg"></param>
        private void SendToShowControl(ZigbeeFrameMsg msg)
        {
            // The message is stored and then broadcast under ZigBeeMCUShowMsg for the display
            // area.
            frameMsgList.Add(msg);
            Messenger.Default.Send(msg, MessengerCmd.ZigBeeMCUShowMsg);
        }

        /// <summary>
        /// 处理主动上报的流水
        /// </summary>
        /// <param name="frame"></param>
        private void TransactionReport(ZigbeeFrame frame)
        {
            // Data[0] is the record type. By the layout the senders above use, byte 1 is a sub
            // byte and bytes 2..3 are the length, which is why the parsers start at byte 4.
            switch (frame.Data[0])
            {
                case 0x01:
                    InitPwdManageData(frame);
                    break;
                case 0x02:
                case 0x04:
                    CreateAndModifyTempPssword(frame);
                    break;
                case 0x03:
                case 0x05:
                case 0x06:
                case 0x07:
                    OtherOptTempPssword(frame);
                    break;
                case 0x24:
                    CreateCard(frame);
                    break;
                case 0x25:
                case 0x27:
                case 0x28:
                    OtherOptCard(frame);
                    break;
                case 0x26:
                    ModifyCard(frame);
                    break;
                case 0x20:
                    ReportLockState(frame);
                    break;
                default:
                    // For an unlisted record type, the whole Data is sent back under 0x05 with a
                    // fresh sequence number, but only when Data[1] is non-zero. A one-byte Data
                    // makes Data[1] throw.
                    if (frame.Data[1] != 0x00)
                    {
                        McuSever.SendData(0x05, frame.Data, out BaseRsp rr, Ver, Function.GetSeq());
                    }
                    break;
            }
        }

        private void InitPwdManageData(ZigbeeFrame frame)
        {
            PasswordDetailModel model = new PasswordDetailModel();
            // Password record: byte 4 operation, byte 5 member type, bytes 6..7 number, byte 8
            // password length, and from byte 9 the password for operation 0x01.
            model.OperationId = frame.Data[4];
            model.MemberTypeId = frame.Data[5];
            model.PasswordNo = frame.Data.Skip(6).Take(2).ToArray();
            if (model.OperationId == 0x01)
            {
                model.Password = Encoding.Default.GetString(frame.Data.Skip(9).Take(frame.Data[8]).ToArray());
            }
            else if (model.OperationId == 0x04)
            {
                // For operation 0x04 a fixed password is chosen by member type (01, 02 or any
                // other); operations other than 0x01 and 0x04 leave Password unset.
                if (model.MemberTypeId == 0x01)
                {
                    model.Password = "66668888";
                }
                else if (model.MemberTypeId == 0x02)
                {
                    model.Password = "12345678";
                }
                else
                {
                    model.Password = "01234567";
                }
            }
            Messenger.Default.Send(model, PwdManageUCInitId);
        }

        private void CreateAndModifyTempPssword(ZigbeeFrame frame)
        {
            TempPwdManagementModel model = new TempPwdManagementModel();
            // Temporary-password record: bytes 4..5, 6..7 and 8..9 numbers, bytes 10..13 start
            // time, bytes 14..17 end time, byte 18 one-time flag, and from byte 19 the passcode.
            model.OperationId = frame.Data[0];
            model.TuyaNO = Function.Byte2int(frame.Data.Skip(4).Take(2).ToArray()).ToString();
            model.ServerNO = Function.Byte2int(frame.Data.Skip(6).Take(2).ToArray()).ToString();
            model.ClockfactoryNO = Function.Byte2int(frame.Data.Skip(8).Take(2).ToArray()).ToString();
            model.StatrTimeStr = Function.ByteToDateTimeStr(frame.Data.Skip(10).Take(4).ToArray());
            model.EndTimeStr = Function.ByteToDateTimeStr(frame.Data.Skip(14).Take(4).ToArray());
            // Data shorter than 19 bytes leaves the array empty, so [0] throws; DataRecieved
            // catches it.
            model.IsDisposableId = (int)frame.Data.Skip(18).Take(1).ToArray()[0];
            // Everything from byte 19 to the end is the passcode, which is empty when Data has
            // exactly 19 bytes.
            model.Passcode = Encoding.Default.GetString(frame.Data.Skip(19).Take(frame.Data.Length - 19).ToArray());
            Messenger.Default.Send(model, TempPwdManageUCInitId);
        }

        private void OtherOptTempPssword(ZigbeeFrame frame)
        {
            TempPwdManagementModel model = new TempPwdManagementModel();
            // Only the operation and the three numbers are read; any bytes after 9 are ignored.
            model.OperationId = frame.Data[0];
            model.TuyaNO = Function.Byte2int(frame.Data.Skip(4).Take(2).ToArray()).ToString();
            model.ServerNO = Function.Byte2int(frame.Data.Skip(6).Take(2).ToArray()).ToString();
            model.ClockfactoryNO = Function.Byte2int(frame.Data.Skip(8).Take(2).ToArray()).ToString();
            Messenger.Default.Send(model, TempPwdManageUCInitId);
        }

        private void CreateCard(ZigbeeFrame frame)
        {
            RoomCardManagementModel model = new RoomCardManagementModel();
            // Card record: bytes 4..5 card number, byte 6 card type, bytes 7..10 start, bytes
            // 11..14 end, bytes 15..16 length, and from byte 17 the card data.
            model.OperationId = frame.Data[0];
            model.CardNo = Function.Byte2int(frame.Data.Skip(4).Take(2).ToArray()).ToString();
            model.CardTypeId = (int)frame.Data.Skip(6).Take(1).ToArray()[0];
            model.StatrTimeStr = Function.ByteToDateTimeStr(frame.Data.Skip(7).Take(4).ToArray());
            model.EndTimeStr = Function.ByteToDateTimeStr(frame.Data.Skip(11).Take(4).ToArray());
            model.Len = Function.Byte2int(frame.Data.Skip(15).Take(2).ToArray()).ToString();
            model.CardData = Encoding.Default.GetString(frame.Data.Skip(17).Take(frame.Data.Length - 17).ToArray());
            Messenger.Default.Send(model, CardManagementUCInitId);
        }

        private void OtherOptCard(ZigbeeFrame frame)
        {
            RoomCardManagementModel model = new RoomCardManagementModel();
            // Delete-style card records carry only the card number at bytes 4..5 after the header.
            model.OperationId = frame.Data[0];
            model.CardNo = Function.Byte2int(frame.Data.Skip(4).Take(2).ToArray()).ToString();
            Messenger.Default.Send(model, CardManagementUCInitId);
        }

        private void ModifyCard(ZigbeeFrame frame)
        {
            RoomCardManagementModel model = new RoomCardManagementModel();
            // Same layout as CreateCard up to the end time; the length and card data are not read.
            model.OperationId = frame.Data[0];
            model.CardNo = Function.Byte2int(frame.Data.Skip(4).Take(2).ToArray()).ToString();
            model.CardTypeId = (int)frame.Data.Skip(6).Take(1).ToArray()[0];
            model.StatrTimeStr = Function.ByteToDateTimeStr(frame.Data.Skip(7).Take(4).ToArray());
            model.EndTimeStr = Function.ByteToDateTimeStr(frame.Data.Skip(11).Take(4).ToArray());
            Messenger.Default.Send(model, CardManagementUCInitId);
        }

        private void ReportLockState(ZigbeeFrame frame)
        {
            // A non-zero Data[4] selects one state type to report; 0 means report all four.
            if (frame.Data[4] != 0x00)
            {
                ReportDoorLockState(frame.Data[4]);
                return;
            }

            // The task runs on the thread pool, so RecvCmd returns without waiting. Types 1..4
            // then go out as four 0x23 frames with 5 ms between them, sent from that background
            // thread.
            Task task = new Task(() =>
            {
                for (int i = 1; i < 5; i++)
                {
                    ReportDoorLockState((byte)i);
                    Thread.Sleep(5);
                }
            });
            task.Start();
        }

        private void ReportDoorLockState(byte type)
        {
            // Starts with the time-type byte 01 and a local (DateTime.Now) timestamp.
            var dataPoints = new List<byte> { 0x01 };
            dataPoints.AddRange(Function.CalculateUTC(DateTime.Now));

            if (type == 0x01)
            {
                // Type 1: dp 0x1A, data type 02, length 00 04, then 50 converted by
                // Function.Int32toByte.
                dataPoints.Add(0x1A);
                dataPoints.Add(0x02);
                dataPoints.Add(0x00);
                dataPoints.Add(0x04);
                dataPoints.AddRange(Function.Int32toByte(50));
            }
            else if (type == 0x02)
            {
                // Types 2, 3 and 4 use dp 0x1C, 0x1B and 0x1D in that order, each with length 00
                // 01 and value 00.
                dataPoints.Add(0x1C);
                dataPoints.Add(0x02);
                dataPoints.Add(0x00);
                dataPoints.Add(0x01);
                dataPoints.Add(0x00);
            }
            else if (type == 0x03)
            {
                dataPoints.Add(0x1B);
                dataPoints.Add(0x02);
                dataPoints.Add(0x00);
                dataPoints.Add(0x01);
                dataPoints.Add(0x00);
            }
            else if (type == 0x04)
            {
                dataPoints.Add(0x1D);
                dataPoints.Add(0x02);
                dataPoints.Add(0x00);
                dataPoints.Add(0x01);
                dataPoints.Add(0x00);
            }
            else
            {
                // An unknown type is logged, but the frame is still sent with only the time-type
                // byte and timestamp.
                CommonPara.Log.Info("ZigBee公寓门锁MCU调试助手-获取门锁状态值错误：" + type);
            }

            McuSever.SendData(0x23, dataPoints.ToArray()
                , out BaseRsp rr, Ver, Function.GetSeq());
        }

        public bool ReportCmd(object data, DpDataType dType, int tType, string devId)
        {
            // Wakes the module with serial 55 AA and no pause, unlike WakeUpModule's 00 00 and 20
            // ms.
            McuSever.SendData(0x00, (byte[])null, out BaseRsp rsp, Ver, new byte[] { 0x55, 0xAA }, null, 10, 5, true);

            // Normal data goes out under command 0x05 with no changes. Any other type goes under
            // 0x23, with a time-type byte and the local time put in front of it.
            var cmd = dType == DpDataType.Normal ? (byte)0x05 : (byte)0x23;
            // For a DPCmdInfo, the payload comes from DpCmdBytes and the object itself is also
            // passed to SendData; the method returns SendData's result.
            if (data is DPCmdInfo)
            {
                var dpCmdInfo = data as DPCmdInfo;
                var reBase = McuSever.SendData(cmd, GetReportByte(dpCmdInfo.DpCmdBytes, dType, (DpTimeType)tType)
                    , out BaseRsp rr, Ver, Function.GetSeq(), dpCmdInfo);
                return reBase;
            }
            else
            {
                // Any data that is neither DPCmdInfo nor byte[] becomes null. A Normal report then
                // sends a null payload, while any other type throws ArgumentNullException in
                // GetReportByte.
                var reBase = McuSever.SendData(cmd, GetReportByte(data as byte[], dType, (DpTimeType)tType)
                    , out BaseRsp reportRsp, Ver, Function.GetSeq());
                return reBase;
            } 
        }

        /// <summary>
        /// tType comes from an int cast, so any value other than GetWay, including undefined ones,
        /// produces the 0x01 prefix.
        /// </summary>
        private byte[] GetReportByte(byte[] bytes, DpDataType dType, DpTimeType tType)
        {
            if (dType == DpDataType.Normal)
            {
                // Normal data is returned as the same array instance, with no prefix.
                return bytes;
            }

            // The first byte is 0x00 for GetWay and 0x01 otherwise, but the timestamp is always
            // computed from DateTime.Now.
            List<byte> list = new List<byte>() { (tType == DpTimeType.GetWay ? (byte)0x00 : (byte)0x01) };
            // Example: GetWay gives 00, then the timestamp from CalculateUTC, then the original dp
            // bytes unchanged.
            list.AddRange(Function.CalculateUTC(DateTime.Now));
            list.AddRange(bytes);
            return list.ToArray();
        }
        #endregion
    }
}
