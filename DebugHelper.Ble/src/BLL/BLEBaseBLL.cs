/*
 * Builds and reads BLE door lock payloads for a debug tool and shows the results through the
 * shared message channel. Real-time clock replies and offline flash records are decoded into
 * localized text from the global resource dictionary, and offline records are acknowledged on the
 * port with command 0xE0. Outgoing dp reports get an optional time-flag prefix. An MCU firmware
 * image held in McuBinByte is streamed on a background task as offset-prefixed packets, followed
 * by a final frame carrying the total length; IsTransferringFile is true while that task runs.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DebugHelper.Ble.BLL
{
    public class BLEBaseBLL : BaseDataBLL
    {
        /// <summary>
        /// Folder "BLE" under CommonPara.CalrebexDebugPath; the constructor creates it if it is
        /// missing.
        /// </summary>
        protected string rootDir;
        /// <summary>
        /// Folder "SinglePoint" inside rootDir; the constructor creates it after rootDir, so the
        /// parent already exists.
        /// </summary>
        protected string singlePointDir;
        private DataPointBLL dpBLL = new DataPointBLL();
        /// <summary>
        /// Firmware image that TransMcuFile sends; when it is null or empty, the transfer only
        /// shows a message and sends nothing.
        /// </summary>
        public byte[] McuBinByte;

        /// <summary>
        /// Set by the background transfer task and cleared in its finally block, so it also drops
        /// back to false after a failed transfer.
        /// </summary>
        public bool IsTransferringFile;

        /// <summary>
        /// When 1, packet offsets are encoded with Function.Int32toByte; any other value uses
        /// Function.Int2ByteArray.
        /// </summary>
        protected int mcuVer = 0;//MCU协议版本

        public BLEBaseBLL()
        {
            //根目录，不存在则创建
            this.rootDir = System.IO.Path.Combine(CommonPara.CalrebexDebugPath, "BLE");
            if (!System.IO.Directory.Exists(rootDir))
                System.IO.Directory.CreateDirectory(this.rootDir);

            //单点目录，不存在则创建
            this.singlePointDir = System.IO.Path.Combine(this.rootDir, "SinglePoint");
            if (!System.IO.Directory.Exists(singlePointDir))
                System.IO.Directory.CreateDirectory(this.singlePointDir);
        }

        /// <summary>
        /// 门锁回报实时时钟的结果
        /// </summary>
        /// <param name="frame"></param>
        protected BLEFrameMsg GetRealTimeResult(BLEDoorLockFrame frame)
        {
            BLEFrameMsg rt = new BLEFrameMsg
            {
                Data = frame,
                state = DebugHelper.Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //失败
            if (frame.Data[0] != 0)
            {
                rt.msgType = DebugHelper.Common.Enum.MsgType.Waring;
                rt.msg = SingletonInfo.GetInstance().globalresdic["RealTimeErr"].ToString();
                return rt;
            }

            rt.msg = SingletonInfo.GetInstance().globalresdic["RealTimeSuc"].ToString() + "\r\n";
            //自定义时间戳
            if (frame.Data[1] == 2)
            {
                rt.msg += SingletonInfo.GetInstance().globalresdic["CustomTime"].ToString() + ": ";
                rt.msg += (frame.Data[2] + 2000) + "-";
                rt.msg += frame.Data[3].ToString("d2") + "-";
                rt.msg += frame.Data[4].ToString("d2") + " ";
                rt.msg += frame.Data[5].ToString("d2") + ":";
                rt.msg += frame.Data[6].ToString("d2") + ":";
                rt.msg += frame.Data[7].ToString("d2") + " ";
                // A weekday byte of 0 is passed on as 7; any other value is passed unchanged.
                rt.msg += GetWeekStr(frame.Data[8] == 0 ? (byte)7 : frame.Data[8]) + " ";
                rt.msg += GetTimeZoneStr(frame.Data.Skip(9).Take(2).ToArray());
            }
            else if (frame.Data[1] == 1)
            {
                rt.msg += SingletonInfo.GetInstance().globalresdic["UnixTime"].ToString() + ": ";
                // Thirteen ASCII digits from byte 2 hold milliseconds since the epoch. They are
                // parsed, multiplied by 10000 to get ticks (1 ms = 10000 ticks) and added to the
                // epoch converted to local time; bytes 15 and 16 hold the time zone.
                string str = System.Text.Encoding.Default.GetString(frame.Data, 2, 13);

                var timeStampStartTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
                var timeSpan = new TimeSpan(long.Parse(str) * 10000);
                rt.msg += timeStampStartTime.Add(timeSpan).ToString("yyyy-MM-dd HH:mm:ss") + " ";
                rt.msg += GetTimeZoneStr(frame.Data.Skip(15).Take(2).ToArray());
            }
            else
            {
                rt.msg += SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
                rt.msgType = DebugHelper.Common.Enum.MsgType.Waring;
            }

            return rt;
        }

        /// <summary>
        /// 将时区数据计算为字符串
        /// </summary>
        /// <param name="bytes"></param>
        protected string GetTimeZoneStr(byte[] bytes)
        {
            // The number shown is the integer divided by 100. For example, if Byte2int returns
            // 800, the text carries 8; values above zero get the East label, and zero or below get
            // the West label.
            int curTimeZone = Function.Byte2int(bytes);

            if (curTimeZone <= 0)//东八区的时区数据为0800
                return SingletonInfo.GetInstance().globalresdic["West"].ToString() + (curTimeZone / 100) + SingletonInfo.GetInstance().globalresdic["District"].ToString();
            else
                return SingletonInfo.GetInstance().globalresdic["East"].ToString() + (curTimeZone / 100) + SingletonInfo.GetInstance().globalresdic["District"].ToString();
        }

        /// <summary>
        /// Builds a dp report payload: normal data is sent as is, record data gets a time flag
        /// byte first (1 module time, 3 MCU time followed by ASCII millisecond digits, 2 no time)
        /// and then the dp bytes.
        /// </summary>
        protected byte[] GetReportByte(byte[] bytes,DebugHelper.Common.Enum.DpDataType dType, DebugHelper.Common.Enum.BleDoorLockDpTimeType tType)
        {
            //普通DP格式
            if (dType == DebugHelper.Common.Enum.DpDataType.Normal)
                return bytes;

            //时间戳
            List<byte> lstBuffer = new List<byte>();
            if (tType == DebugHelper.Common.Enum.BleDoorLockDpTimeType.ModuleReport)
                lstBuffer.Add(0x01);
            else if (tType == DebugHelper.Common.Enum.BleDoorLockDpTimeType.McuReport)
            {
                lstBuffer.Add(0x03);
                // Milliseconds since the local-time epoch, written as decimal ASCII digits;
                // RecvOfflineFlash reads 13 such digits back after the 0x03 flag.
                lstBuffer.AddRange(System.Text.Encoding.Default.GetBytes(((long)(DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalMilliseconds).ToString()));
            }
            else
                lstBuffer.Add(0x02);

            lstBuffer.AddRange(bytes);

            return lstBuffer.ToArray();
        }

        /// <summary>
        /// Mcu文件传输
        /// </summary>
        /// <param name="packageSize"></param>
        /// <param name="portSever"></param>
        protected void TransMcuFile(string packageSize, BLESever portSever)
        {
            // Guard against having no image loaded; the message is shown and no task is started.
            if (McuBinByte == null || McuBinByte.Length == 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // Runs on a thread-pool task, so the caller returns at once and must check
            // IsTransferringFile to know whether the transfer is still running.
            System.Threading.Tasks.Task.Run(() =>
            {
                IsTransferringFile = true;
                try
                {
                    List<byte> originData = new List<byte>();
                    // A non-numeric packageSize throws here and a zero size throws on the division
                    // below; both go to the catch block, which logs and shows the error.
                    int size = int.Parse(packageSize);
                    // Example: a 1000-byte image with size 256 gives 3 full packets at offsets 0,
                    // 256 and 512, a remainder packet of 232 bytes at offset 768, and then a
                    // closing frame that holds only 1000.
                    int package = McuBinByte.Length / size;
                    int remainder = McuBinByte.Length % size;

                    for (int i = 0; i < package; i++)
                    {
                        originData.Clear();
                        // Each packet is the byte offset of its chunk followed by the chunk
                        // itself, all sent with command 0x0B.
                        originData.AddRange(this.mcuVer == 1 ? Function.Int32toByte(i * size) : Function.Int2ByteArray(i * size));
                        originData.AddRange(McuBinByte.Skip(i * size).Take(size));

                        BaseRsp rsp;
                        // The response is not inspected, so a packet with no reply does not stop
                        // the loop.
                        portSever.SendData<byte[], BaseRsp>(0x0B, originData.ToArray(), out rsp, this.portVer);
                        // Short pause between full packets; no pause is taken before the remainder
                        // or the closing frame.
                        System.Threading.Thread.Sleep(5);
                    }

                    originData.Clear();
                    if (remainder > 0)
                    {
                        originData.AddRange(this.mcuVer == 1 ? Function.Int32toByte(package * size) : Function.Int2ByteArray(package * size));
                        originData.AddRange(McuBinByte.Skip(package * size).Take(remainder));

                        BaseRsp rsp;
                        portSever.SendData<byte[], BaseRsp>(0x0B, originData.ToArray(), out rsp, this.portVer);
                    }

                    originData.Clear();
                    // Closing frame: the total image length in the same encoding as the offsets,
                    // with no data bytes.
                    originData.AddRange(this.mcuVer == 1 ? Function.Int32toByte(McuBinByte.Length) : Function.Int2ByteArray(McuBinByte.Length));
                    {
                        BaseRsp rsp;
                        portSever.SendData<byte[], BaseRsp>(0x0B, originData.ToArray(), out rsp, this.portVer);
                    }
                }
                catch (Exception ex)
                {
                    CommonPara.Log.Error(CommonPara.DebugCloudName + "-升级包传输失败：" + ex.ToString());
                    Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                }
                finally
                {
                    IsTransferringFile = false;
                }
            });
        }

        /// <summary>
        /// 收到离线Flash的数据
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="portSever"></param>
        protected void RecvOfflineFlash(BLEDoorLockFrame frame, BLESever portSever)
        {
            var msgInfo = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString(),
                state = DebugHelper.Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            byte[] dp = null;
            byte rsq = 0x00;
            // The first byte is the time flag; the dp bytes follow it, after a 13-digit ASCII
            // stamp when the flag is 0x03.
            switch (frame.Data[0])
            {
                case 0x01://模组时间戳
                    msgInfo.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["ModuleTime"].ToString();
                    dp = frame.Data.Skip(1).Take(frame.Data.Length - 1).ToArray();
                    break;
                case 0x02://空白
                    msgInfo.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["NullTime"].ToString();
                    dp = frame.Data.Skip(1).Take(frame.Data.Length - 1).ToArray();
                    break;
                case 0x03://MCU是时间戳
                    var str = System.Text.Encoding.Default.GetString(frame.Data, 1, 13);

                    var timeStampStartTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
                    var timeSpan = new TimeSpan(long.Parse(str) * 10000);
                    msgInfo.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["MCUTime"].ToString() + ": " + timeStampStartTime.Add(timeSpan).ToString("yyyy-MM-dd HH:mm:ss");
                    // Skips the flag and the 13 stamp digits; the Take count is larger than what
                    // is left, so every remaining byte is taken.
                    dp = frame.Data.Skip(14).Take(frame.Data.Length - 1).ToArray();
                    break;
                default:
                    msgInfo.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["ReportFlagErr"].ToString();
                    msgInfo.msgType = DebugHelper.Common.Enum.MsgType.Waring;
                    // An unknown flag leaves dp null, so no dp text is added and the reply reports
                    // an error.
                    rsq = 0x01;
                    break;
            }

            if (dp != null)
            {
                //获取数据点显示
                bool isLegal = false;
                // isLegal comes back false when the dp bytes do not fit the loaded DataPointInfo;
                // the message then becomes a warning and the reply an error.
                string str = this.dpBLL.GetDpShowText(dp, DataPointInfo, ref isLegal);
                msgInfo.msg += "\r\n" + str + "\r\n";
                if (!isLegal)
                {
                    msgInfo.msgType = DebugHelper.Common.Enum.MsgType.Waring;
                    rsq = 0x01;
                }
            }

            base.SendToShowControl(msgInfo);

            //回复离线数据
            BaseRsp rsp;
            // Acknowledges the record with 0 when it parsed cleanly, or 1 on an unknown flag or
            // illegal dp data.
            portSever.SendData<byte, BaseRsp>(0xE0, rsq, out rsp, this.portVer);
        }
    }
}
