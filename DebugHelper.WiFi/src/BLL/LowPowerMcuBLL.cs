/*
 * Acts as the device side of a serial link with a Wi-Fi module. SetFramePattern turns a version
 * string into the frame pattern and ProtocolVer, and Start registers DataRecieved for matching
 * frames. Each received frame is logged, dispatched on its command byte, shown in the UI as a
 * WiFiFrameMsg and, in the handlers shown, answered through PortSever.SendData. The upgrade
 * handlers share otaSavedFilePath: the size notification picks the file that later transfer frames
 * are passed to SaveFile with. ProtocolVer goes into every send, so SetFramePattern must run
 * before Start or any send.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.WiFi.Model;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tuya.Util;

namespace DebugHelper.WiFi.BLL
{
    public class LowPowerMcuBLL: McuBaseDataBLL
    {
        /// <summary>
        /// Connection that delivers frames through FrameHandler and carries every reply through
        /// SendData; it must be set and open before Start, or no handler is registered.
        /// </summary>
        public WiFiSever PortSever;
        public DpModel DataPoint;
        public LowPowerMcuModel DataModel;
        public string Pid;
        /// <summary>
        /// One-byte protocol version built by SetFramePattern and passed as the version argument of
        /// every SendData call in this class.
        /// </summary>
        public Byte[] ProtocolVer;

        /// <summary>
        /// Header and version pattern used to register the receive handler; it stays null until
        /// SetFramePattern runs.
        /// </summary>
        private WiFiFrame framePattern;
        public void SetFramePattern(string ver)
        {
            // int.Parse throws on a non-numeric string; "3" gives a version array of { 0x03 }.
            ProtocolVer = new Byte[] { (byte)int.Parse(ver) };
            framePattern = new WiFiFrame() { Header = new byte[] { 0x55, 0xAA }, Version = ProtocolVer };
        }

        public void Start()
        {
            // If the port is missing or closed, Start returns without registering, so no incoming
            // frame is handled.
            if (PortSever != null && PortSever.ConnectEntity.IsOpen)
                PortSever.FrameHandler.RegisterFrameReceivedHandler(framePattern, DataRecieved);
        }

        public void Stop()
        {
            // Does not touch PortSever directly; it broadcasts the port name so the receiver of
            // CloseSerialPort closes it.
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        #region 接收数据处理
        /// <summary>
        /// Any exception thrown while decoding or answering a frame, such as a missing resource key
        /// or a too-short Data array, is caught here. It is logged and shown to the user, so it
        /// does not escape into the frame handler.
        /// </summary>
        private void DataRecieved(object sender, WiFiFrame frame)
        {
            try
            {
                // The frame is turned back into raw bytes only to write the hex dump to the log.
                var recvfrmbyt = CommunicationHelper.ConvertFrameToBytes(frame).ToArray();
                CommonPara.Log.Info($"{CommonPara.DebugMcuName}-接收的串口数据为：{Function.ByteToHexStr(recvfrmbyt)}");
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error($"{CommonPara.DebugMcuName}-接收串口数据异常：{ex}");
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        private void DataAnalysis(WiFiFrame frame)
        {
            // Only the first CMD byte selects the handler; any code not listed goes to Default.
            // SetWorkModel is handled by RecvSetConfMode.
            switch (frame.CMD[0])
            {
                case (byte)DataLowPowerCmdType.QueryPrdInfo: RecvQueryPrdInfo(frame); break;
                case (byte)DataLowPowerCmdType.ReportDevNetStatus: RecvReportDevNetStatus(frame); break;
                case (byte)DataLowPowerCmdType.ResetWiFi: RecvResetWiFi(frame); break;
                case (byte)DataLowPowerCmdType.SetWorkModel: RecvSetConfMode(frame); break;
                case (byte)DataLowPowerCmdType.ReportDataStatus: RecvReportRealTimeStatus(frame); break;
                case (byte)DataLowPowerCmdType.QueryLocalTime: RecvQueryLocalTime(frame); break;
                case (byte)DataLowPowerCmdType.FuncTestCmd: RecvFuncTest(frame); break;
                case (byte)DataLowPowerCmdType.ReportRecordingType: RecvReportRecordType(frame); break;
                case (byte)DataLowPowerCmdType.CmdDown: RecvCmdDown(frame); break;
                case (byte)DataLowPowerCmdType.WiFiFirmwareUpgradeReq: RecvWifiFirmwareUpgradeReq(frame); break;
                case (byte)DataLowPowerCmdType.GetWifiSignalStrength: RecvQueryRssi(frame); break;
                case (byte)DataLowPowerCmdType.FirmwareUpgradeReq: RecvFirmwareUpgradeReq(frame); break;
                case (byte)DataLowPowerCmdType.NotifyUpgradePackageSize: RecvNotifyUpgradePackageSize(frame); break;
                case (byte)DataLowPowerCmdType.UpgradePackageTrans: RecvUpgradePackageTrans(frame); break;
                case (byte)DataLowPowerCmdType.GetAllDpCache: RecvGetDpCache(frame); break;
                default: Default(frame); break;
            }
        }

        ///<summary>
        /// 收到模组发给mcu的查询产品信息
        ///</summary>
        private void RecvQueryPrdInfo(WiFiFrame frame)
        {
            // Display texts are looked up by key in the global resource dictionary; a missing key
            // throws and ends up in DataRecieved's catch.
            var msg = new WiFiFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message12"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(msg);
            // The reply carries the current DataModel.ProVer, which RecvUpgradePackageTrans
            // replaces when a transfer ends. After an upgrade this query therefore reports the
            // upgrade version.
            var prinfo = new SelectProInfo()
            {
                Pid = Pid,
                Ver = DataModel.ProVer
            };
            var rspInfo = new BaseRsp();
            PortSever.SendData<string, BaseRsp>((int)DataLowPowerCmdType.QueryPrdInfo, GetRemoveNullJosnStr(prinfo), out rspInfo, ProtocolVer);

        }
        ///<summary>
        /// 模块上报设备的网络连接状态
        ///</summary>
        private void RecvReportDevNetStatus(WiFiFrame frame)
        {
            var msg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Status bytes 0x00 to 0x04 map to the keys WIFI_State0 to WIFI_State4 and any other
            // value to Unknown. An empty Data array throws here.
            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State0"].ToString();
            }
            else if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State1"].ToString();
            }
            else if (frame.Data[0] == 0x02)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State2"].ToString();
            }
            else if (frame.Data[0] == 0x03)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State3"].ToString();
            }
            else if (frame.Data[0] == 0x04)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State4"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
            }
            SendToShowControl(msg);
            var rspInfo = new BaseRsp();
            // The status report is acknowledged with an empty payload under the same command.
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.ReportDevNetStatus, null, out rspInfo, ProtocolVer);
        }
        ///<summary>
        /// 模组下发控制命令
        ///</summary>
        private void RecvCmdDown(WiFiFrame frame)
        {
            var msg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(msg);
            var rspInfo = new BaseRsp();
            //先回复无数据帧
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.CmdDown, null, out rspInfo, ProtocolVer);
            //再直接上报这一帧的控制值
            var rspInfo1 = new BaseRsp();
            // The commanded DP bytes are reported back unchanged, so the simulated device at once
            // takes whatever value the module sent.
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.ReportDataStatus, frame.Data, out rspInfo1, ProtocolVer);
        }

        ///<summary>
        /// 模组请求升级开始
        ///</summary>
        private void RecvFirmwareUpgradeReq(WiFiFrame frame)
        {
            // A request to upgrade the MCU firmware is handled the same way as a Wi-Fi firmware
            // upgrade request.
            RecvWifiFirmwareUpgradeReq(frame);
        }

        ///<summary>
        /// 模组下发将要升级固件包大小
        ///</summary>
        private void RecvNotifyUpgradePackageSize(WiFiFrame frame)
        {
            var msg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Cmd_RecvStartUpgrade"].ToString() + "\r\n";
            msg.msg += SingletonInfo.GetInstance().globalresdic["GateWay_MCUUpgradePackSendLength"].ToString() + ": ";
            // The first four data bytes are read as the package length through
            // Function.BytetoIn32; the byte order is whatever that helper uses.
            msg.msg += Function.BytetoIn32(frame.Data.Take(4).ToArray()) + " Byte";
            SendToShowControl(msg);
            var rspInfo = new BaseRsp();
            // The acknowledgement goes out first, and then a new file name with a millisecond
            // timestamp is picked. Each size notification therefore starts a fresh target file for
            // the frames that follow.
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.NotifyUpgradePackageSize, null, out rspInfo, ProtocolVer);
            //OTA文件保存路径，按时间命名
            otaSavedFilePath = Path.Combine(lowPowerDir, $"ota_{DateTime.Now.ToString("yyyyMMddHHmmssfff")}.bin");
        }

        ///<summary>
        /// 模组下发升级文件数据
        ///</summary>
        private void RecvUpgradePackageTrans(WiFiFrame frame)
        {
            var msg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Cmd_RevvTransUpgradeFile"].ToString()
            };
            // The first four bytes are the offset. It is only displayed and is not passed to
            // SaveFile.
            msg.msg += "\r\nOffset: " + Function.BytetoIn32(frame.Data.Take(4).ToArray());
            SendToShowControl(msg);
            // Everything after the offset is the chunk. A frame of exactly four bytes carries an
            // empty chunk and sets the final flag. For example, Data of 260 bytes saves 256 bytes
            // with the flag false, and Data of 4 bytes saves nothing with the flag true.
            SaveFile(otaSavedFilePath, frame.Data.Skip(4).Take(frame.Data.Length - 4).ToArray(), frame.Data.Length == 4);
            var rspInfo = new BaseRsp();
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.UpgradePackageTrans, null, out rspInfo, ProtocolVer);
            // On the final, offset-only frame the product version becomes the upgrade version,
            // which later product-info replies report.
            if (frame.Data.Length == 4)
            {
                DataModel.ProVer = DataModel.ProUpagdeVer;
            }
        }
        #endregion

        #region 模拟模组下发命令
        public void ResetWiFi()
        {
            //重置WiFi
            var rspInfo = new BaseRsp();
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.ResetWiFi, null, out rspInfo, ProtocolVer);
        }

        public void SetAPModel()
        {
            var rspInfo = new BaseRsp();
            // Sends the single payload byte 0x01 under SetWorkModel; SetEZModel sends 0x00 under
            // the same command.
            PortSever.SendData<byte, BaseRsp>((int)DataLowPowerCmdType.SetWorkModel, (byte)0x01, out rspInfo, ProtocolVer);
        }

        public void SetEZModel()
        {
            var rspInfo = new BaseRsp();
            PortSever.SendData<byte, BaseRsp>((int)DataLowPowerCmdType.SetWorkModel, (byte)0x00, out rspInfo, ProtocolVer);
        }

        public void GetlocalTime()
        {
            var rspInfo = new BaseRsp();
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.QueryLocalTime, null, out rspInfo, ProtocolVer);
        }

        public void FuncTest()
        {
            var rspInfo = new BaseRsp();
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.FuncTestCmd, null, out rspInfo, ProtocolVer);
        }

        /// <summary>
        /// 查询WIFI信号强度
        /// </summary>
        public void QueryRssi()
        {
            var rspInfo = new BaseRsp();
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.GetWifiSignalStrength, null, out rspInfo, ProtocolVer);
        }

        ///<summary>
        /// 查询所有DP缓存
        ///</summary>
        public void GetAllDpCache()
        {
            var rspInfo = new BaseRsp();
            // Sends a single 0 byte under GetAllDpCache. GetDpCache uses the same command but
            // sends a count followed by DP ids.
            PortSever.SendData<byte, BaseRsp>((int)DataLowPowerCmdType.GetAllDpCache, (byte)0, out rspInfo, ProtocolVer);
        }

        ///<summary>
        /// 根据DPID查询DP缓存
        ///</summary>
        public void GetDpCache(List<SourceData> list)
        {
            List<byte> data = new List<byte>();
            // The payload starts with the number of requested DPs; for keys "1" and "5" it is {
            // 0x02, 0x01, 0x05 }.
            data.Add((byte)list.Count);
            // Each Key must parse as an integer; int.Parse throws otherwise.
            list.ForEach(p => data.Add((byte)int.Parse(p.Key)));
            var rspInfo = new BaseRsp();
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.GetAllDpCache, data.ToArray(), out rspInfo, ProtocolVer);
        }
        #endregion

        #region 模拟MCU主动下发命令流程
        /// <summary>
        /// 升级固件模块
        /// </summary>
        public void UpgradeFirmwareModule()
        {
            var rspInfo = new BaseRsp();
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.WiFiFirmwareUpgradeReq, null, out rspInfo, ProtocolVer);
        }

        ///<summary>
        /// 升级MCU固件
        ///</summary>
        public void UpgradeMcuFirmware()
        {
            var rspInfo = new BaseRsp();
            PortSever.SendData<byte[], BaseRsp>((int)DataLowPowerCmdType.FirmwareUpgradeReq, null, out rspInfo, ProtocolVer);
        }

        /// <summary>
        /// Returns the result of SendData. data may be a DPCmdInfo, whose DpCmdBytes are sent and
        /// which is also handed to SendData, or a raw byte array. tType is cast straight to
        /// WiFiLowPowerDpTimeType.
        /// </summary>
        public bool ReportCmd(object data, DpDataType dType, int tType, string devId)
        {
            // Only Normal goes out as a plain status report. All other types use the record-type
            // command and get the time prefix.
            var cmdType = dType == DpDataType.Normal ? DataLowPowerCmdType.ReportDataStatus : DataLowPowerCmdType.ReportRecordingType;
            if (data is DPCmdInfo)
            {
                var sdata = data as DPCmdInfo;
                return PortSever.SendData<byte[], BaseRsp>((byte)cmdType, GetReportByte(sdata.DpCmdBytes, dType, (WiFiLowPowerDpTimeType)tType), out BaseRsp rspInfo, ProtocolVer, sdata);
            }
            else return PortSever.SendData<byte[], BaseRsp>((byte)cmdType, GetReportByte(data as byte[], dType, (WiFiLowPowerDpTimeType)tType), out BaseRsp rspInfo, ProtocolVer);
        }

        /// <summary>
        /// Normal payloads pass through untouched. Other types get a seven-byte prefix before the
        /// payload: the time-type byte, then year minus 2000, month, day, hour, minute and second
        /// from the local clock. At 14:05:09 the last three prefix bytes are 0x0E, 0x05 and 0x09.
        /// </summary>
        private byte[] GetReportByte(byte[] bytes, DpDataType dType, WiFiLowPowerDpTimeType tType)
        {
            if (dType == DpDataType.Normal)
            {
                return bytes;
            }
            else
            {
                List<byte> dest = new List<byte>();
                // WithLocalTime is sent as 0x01. Every other time type is sent as 0x00.
                byte type = tType == WiFiLowPowerDpTimeType.WithLocalTime ? (byte)0x01 : (byte)0x00;
                var now = System.DateTime.Now;
                dest.Add(type);
                // Convert.ToByte throws OverflowException when the value falls outside 0 to 255,
                // so the year must lie between 2000 and 2255.
                dest.Add(Convert.ToByte(now.Year - 2000));
                dest.Add(Convert.ToByte(now.Month));
                dest.Add(Convert.ToByte(now.Day));
                dest.Add(Convert.ToByte(now.Hour));
                dest.Add(Convert.ToByte(now.Minute));
                dest.Add(Convert.ToByte(now.Second));
                dest.AddRange(bytes);
                return dest.ToArray();
            }
        }
        #endregion
    }
}
