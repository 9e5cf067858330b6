/*
 * Answers device-side commands of a Wi-Fi protocol. Each Recv method logs the received frame
 * through SendToShowControl and, for most commands, replies through the WiFiSever with a command
 * code and a payload built from DoorLockCloudModel settings. The BaseRsp filled by each send is
 * never read. Firmware transfer relies on shared state: SetOtaFileContent stores the image, the
 * 0x0E handler resets transFileOffset and sends the first package, and each 0x0F request moves the
 * offset on and sends the next slice until an end reply. The isFirstStart flag makes the 0x01
 * handler push the network status once.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.WiFi.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DebugHelper.WiFi.BLL
{
    public class CloudBaseDataBLL : BaseDataBLL
    {
        /// <summary>
        /// Base folder for this module's files, built under CommonPara.CalrebexDebugPath by the
        /// constructor.
        /// </summary>
        protected string rootDir;
        /// <summary>
        /// Subfolder of rootDir, created with it when the object is built.
        /// </summary>
        protected string generalDir;
        /// <summary>
        /// Start of the next firmware slice to send; reset to 0 by the 0x0E handler and raised by
        /// everyPackageSize on each 0x0F request.
        /// </summary>
        protected int transFileOffset;
        /// <summary>
        /// Number of image bytes put in each firmware package after the 4-byte offset.
        /// </summary>
        protected int everyPackageSize;

        public CloudBaseDataBLL()
        {
            // Both folders are created only if missing, so building the object again leaves
            // existing files alone.
            rootDir = Path.Combine(CommonPara.CalrebexDebugPath, "Wi-Fi");
            generalDir = Path.Combine(rootDir, "GeneralProtocol");
            if (!Directory.Exists(rootDir))    //判断目录是否存在
            {
                Directory.CreateDirectory(rootDir);
            }
            if (!Directory.Exists(generalDir))    //判断目录是否存在
            {
                Directory.CreateDirectory(generalDir);
            }
        }

        /// <summary>
        /// Stores the array reference that the 0x0E and 0x0F handlers slice and whose Length they
        /// test, so it must be set before a 0x0E request arrives.
        /// </summary>
        public void SetOtaFileContent(byte[] bytes)
        {
            otaFileBytes = bytes;
        }

        #region 0x01 查询设备信息

        /// <summary>
        /// Calls OpenFunction with the model before anything else, then logs the product ID and
        /// version the device reports.
        /// </summary>
        protected void RecvQueryProInfo(WiFiFrame frame, WiFiSever sever, byte[] ver, DoorLockCloudModel model)
        {
            
            OpenFunction(model);

            // The frame data is read as JSON text with the system default encoding; the ?.
            // accessors leave PID and Version blank in the log if deserialization returns null.
            SelectProInfo proInfo = JsonConvert.DeserializeObject<SelectProInfo>(Encoding.Default.GetString(frame.Data));
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message19"].ToString() + " PID:" + proInfo?.Pid + ",Version:" + proInfo?.Ver
        };
            SendToShowControl(msg);

            // The network status is pushed only after the first product query; clearing the flag
            // keeps later 0x01 queries from sending 0x02 again.
            if (isFirstStart)
            {
                BaseRsp rsp;
                // The selected status enum key is sent as a single byte.
                sever.SendData<byte, BaseRsp>(0x02, (byte)model.DevNetStatus.Key, out rsp, ver);
                isFirstStart = false;
            }
        }

        #endregion

        #region 0x02 上报设备联网状态

        /// <summary>
        /// Only logs the frame; no reply is sent for this command.
        /// </summary>
        protected void RecvReportDevNetStatus(WiFiFrame frame)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);
        }

        #endregion

        #region 0x03 重置配网路由器

        /// <summary>
        /// Logs the frame and replies with the same command code and no payload.
        /// </summary>
        protected void RecvResetWiFi(WiFiFrame frame, WiFiSever sever, byte[] ver)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);

            BaseRsp rsp;
            sever.SendData<object, BaseRsp>(0x03, null, out rsp, ver);
        }

        #endregion

        #region 0x04 配置模组信息

        /// <summary>
        /// Same pattern as 0x03: log, then send 0x04 with a null payload.
        /// </summary>
        protected void RecvConfMoudle(WiFiFrame frame, WiFiSever sever, byte[] ver)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);

            BaseRsp rsp;
            sever.SendData<object, BaseRsp>(0x04, null, out rsp, ver);
        }

        #endregion

        #region 0x05 实时数据上报

        /// <summary>
        /// Acknowledges the report with a single 0x00 byte.
        /// </summary>
        protected void RecvRealTimeDataReport(WiFiFrame frame, WiFiSever sever, byte[] ver)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);

            BaseRsp rsp;
            sever.SendData<byte, BaseRsp>(0x05, 0x00, out rsp, ver);
        }

        #endregion

        #region 0x06 获取本地时间

        protected void RecvGetLocalTime(WiFiFrame frame, WiFiSever sever, byte[] ver)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);
            // Reply layout: a leading 0x01, then year minus 2000, month, day, hour, minute, second
            // and weekday, one byte each.
            DateTime d = DateTime.Now.ToLocalTime();
            List<byte> time = new List<byte>
            {
                0x01,
                (byte)(d.Year - 2000),
                (byte)d.Month,
                (byte)d.Day,
                (byte)d.Hour,
                (byte)d.Minute,
                (byte)d.Second,
                d.DayOfWeek == 0 ? (byte)0x07 : (byte)d.DayOfWeek
            };

            BaseRsp rsp;
            sever.SendData<byte[], BaseRsp>(0x06, time.ToArray(), out rsp, ver);
        }

        #endregion

        #region 0x07 功能测试请求（DP复用）

        protected void RecvFuncTest(WiFiFrame frame, WiFiSever sever, byte[] ver, DoorLockCloudModel model)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);

            List<byte> data = new List<byte>();
            // On success the reply is [0x01, RSSI]; otherwise [0x00, error key].
            if (model.FuncResult.Key == ResultType.Success)
            {
                data.Add(0x01);
                // The RSSI text is parsed as an int and then cast to a byte, so "-60" is sent as
                // 196; empty text sends 0, and text int.Parse cannot read throws before any reply.
                data.Add(String.IsNullOrEmpty(model.RssiValue) ? (byte)0x00 : (byte)int.Parse(model.RssiValue));
            }
            else
            {
                data.Add(0x00);
                data.Add((byte)model.FuncError.Key);
            }

            BaseRsp rsp;
            sever.SendData<byte[], BaseRsp>(0x07, data.ToArray(), out rsp, ver);
        }
        #endregion

        #region 0x08 通用数据上报

        protected void RecvRecordDataReport(WiFiFrame frame, WiFiSever sever, byte[] ver)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);

            BaseRsp rsp;
            sever.SendData<byte, BaseRsp>(0x08, 0x00, out rsp, ver);
        }
        #endregion

        #region 0x0A Wi-Fi模块固件升级

        /// <summary>
        /// Replies with the module upgrade choice taken from the model as one byte.
        /// </summary>
        protected void RecvWiFiFirmwareUpdate(WiFiFrame frame, WiFiSever sever, byte[] ver, DoorLockCloudModel model)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);

            BaseRsp rsp;
            sever.SendData<byte, BaseRsp>(0x0A, (byte)model.ModuleUpgradeReq.Key, out rsp, ver);
        }
        #endregion

        #region 0x0B WiFi信号强度查询（DP复用）

        protected void RecvQueryRssi(WiFiFrame frame, WiFiSever sever, byte[] ver, DoorLockCloudModel model)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);

            List<byte> data = new List<byte>();
            // This uses the same two-byte layout as the 0x07 reply, but here only an explicit Fail
            // result takes the error branch.
            if (model.RssiQueryResult.Key == ResultType.Fail)
            {
                data.Add(0x00);
                data.Add((byte)model.RssiQueryError.Key);
            }
            else
            {
                data.Add(0x01);
                // Reads RssiValueEx rather than RssiValue; empty text sends 0, and a negative
                // value wraps the same way as in the 0x07 reply.
                data.Add(String.IsNullOrEmpty(model.RssiValueEx) ? (byte)0x00 : (byte)int.Parse(model.RssiValueEx));
            }
            BaseRsp rsp;
            sever.SendData<byte[], BaseRsp>(0x0B, data.ToArray(), out rsp, ver);
        }
        #endregion

        #region 0x0C MCU固件升级

        /// <summary>
        /// Replies with the MCU upgrade choice taken from the model as one byte.
        /// </summary>
        protected void RecvFirmwareUpdate(WiFiFrame frame, WiFiSever sever, byte[] ver, DoorLockCloudModel model)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);

            BaseRsp rsp;
            sever.SendData<byte, BaseRsp>(0x0C, (byte)model.McuUpgradeReq.Key, out rsp, ver);
        }
        #endregion

        #region 0x0E 固件升级准备通知
        /// <summary>
        /// Starts a firmware transfer; otaFileBytes must already be set, or reading its Length
        /// throws inside the task.
        /// </summary>
        protected void RecvFirmwareUpdateStart(WiFiFrame frame, WiFiSever sever, byte[] ver)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);
            // Resetting here, before the task starts, makes each new 0x0E request restart the
            // transfer from the beginning of the image.
            transFileOffset = 0;

            // The send runs on a background task, so this handler returns without waiting for the
            // reply.
            Task.Run(new Action(() =>
            {
                List<byte> offset = new List<byte>();
                offset.AddRange(Function.Int32toByte(0));

                // The first package is offset 0 followed by everyPackageSize bytes, or by the
                // whole image if it is no larger than one package.
                if (everyPackageSize >= otaFileBytes.Length)
                {
                    offset.AddRange(otaFileBytes);
                }
                else
                {
                    offset.AddRange(otaFileBytes.Take(everyPackageSize).ToArray());
                }
                
                BaseRsp rsp;
                sever.SendData<byte[], BaseRsp>(0x0E, offset.ToArray(), out rsp, ver);
            }));

        }
        #endregion

        #region 0x0F 固件升级数据传输通知

        /// <summary>
        /// Each request sends the next package with command 0x0E. With a 2500-byte image and
        /// 1024-byte packages: 0x0E sends bytes 0 to 1023; the first 0x0F sends offset 1024 and
        /// 1024 bytes; the second sends offset 2048 and the last 452 bytes; the third sends only
        /// offset 2500; the fourth sends 0x01 with no payload.
        /// </summary>
        protected void RecvFirmwareUpdateTrans(WiFiFrame frame, WiFiSever sever, byte[] ver)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);

            Task.Run(new Action(() =>
            {
                // The offset is raised inside the task, so it only changes once the task runs.
                transFileOffset += everyPackageSize;
                List<byte> offset = new List<byte>();
                BaseRsp rsp;
                // The previous offset already reached the end, so the final offset-only package
                // was sent earlier and the transfer is closed with command 0x01 instead of more
                // data.
                if (transFileOffset - everyPackageSize >= otaFileBytes.Length)
                {
                    BaseRsp endRsp;
                    sever.SendData<object, BaseRsp>(0x01, null, out endRsp, ver);
                    return;
                }
                else if (transFileOffset >= otaFileBytes.Length)
                {
                    offset.AddRange(Function.Int32toByte(otaFileBytes.Length));
                }
                else if (transFileOffset + everyPackageSize >= otaFileBytes.Length)
                {
                    offset.AddRange(Function.Int32toByte(transFileOffset));
                    offset.AddRange(otaFileBytes.Skip(transFileOffset).Take(otaFileBytes.Length - transFileOffset).ToArray());
                    
                }
                else
                {
                    offset.AddRange(Function.Int32toByte(transFileOffset));
                    offset.AddRange(otaFileBytes.Skip(transFileOffset).Take(everyPackageSize).ToArray());
                }

                // Data packages use command 0x0E, not 0x0F.
                sever.SendData<byte[], BaseRsp>(0x0E, offset.ToArray(), out rsp, ver);
            }));
        }
        #endregion

        #region 命令下发
        /// <summary>
        /// Only logs the frame; no reply is sent.
        /// </summary>
        protected void RecvCmdDown(WiFiFrame frame)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);
        }
        #endregion

        #region 默认处理
        /// <summary>
        /// Used for frames with no matching handler; logs them as an error and sends nothing back.
        /// </summary>
        protected void Default(WiFiFrame frame)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFMEx"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            SendToShowControl(msg);
        }
        #endregion

        #region 获取时间
        /// <summary>
        /// Reads Data[1] through Data[6], so the frame needs at least seven data bytes; Data[0] is
        /// skipped. A year byte n prints as 2000 + n, and the "d" format does not zero-pad, so a
        /// month byte of 6 prints as 6. Each unit word comes from globalresdic.
        /// </summary>
        protected string GetTime(WiFiFrame frame)
        {
            // 2019年06月10日 20时30分45秒
            return (frame.Data[1] + 2000)
                + SingletonInfo.GetInstance().globalresdic["Year"].ToString()
                + frame.Data[2].ToString("d")
                + SingletonInfo.GetInstance().globalresdic["Month"].ToString()
                + frame.Data[3].ToString("d")
                + SingletonInfo.GetInstance().globalresdic["Day"].ToString()
                + frame.Data[4].ToString("d")
                + SingletonInfo.GetInstance().globalresdic["Hour"].ToString()
                + frame.Data[5].ToString("d")
                + SingletonInfo.GetInstance().globalresdic["Minute"].ToString()
                + frame.Data[6].ToString("d")
                + SingletonInfo.GetInstance().globalresdic["Second"].ToString();
        }

        #endregion
    }
}
