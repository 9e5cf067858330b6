/*
 * Provides the shared plumbing that the per-protocol debug-helper logic builds on. It forwards
 * frame messages to a display through the MVVM Light Messenger, keyed by ShowMessageId. A
 * five-second product-info timer reports a query timeout for the current debugHelperType and then
 * re-enables the model's functions. Other helpers convert device date bytes to and from text,
 * build default data-point payloads, and append OTA upgrade chunks to a file through a 10 KB
 * in-memory cache. SaveFile keeps its state in fileCacheBytes and fileCacheBytesIndex between
 * calls, so one file must be written in call order from its first chunk to its end.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Common.Model.Protocol;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;

namespace DebugHelper.Common.BLL
{
    public class BaseDataBLL
    {
        /// <summary>
        /// Size in bytes of the OTA write cache; SaveFile flushes to disk once cached plus incoming
        /// bytes reach this size.
        /// </summary>
        protected static readonly int FileCacheLen = 10240;
        /// <summary>
        /// Messenger token used by SendToShowControl; while it is empty, messages are logged as a
        /// warning and dropped.
        /// </summary>
        public string ShowMessageId { get; set; } = string.Empty;

        public DpModel DataPointInfo;

        /// <summary>
        /// Signature of the tick handler passed to StartHeartbeatTimer; it matches the
        /// DispatcherTimer Tick event.
        /// </summary>
        public delegate void HeartbeatHandler(object sender, EventArgs e);

        public string SerialPortName;

        /// <summary>
        /// Chooses which timeout message DispatcherTimerTick sends; while it stays None, the tick
        /// sends nothing and only reopens the functions.
        /// </summary>
        protected DebugHelperType debugHelperType = DebugHelperType.None;
        protected byte[] portVer = null;
        /// <summary>
        /// Set to false by the first product-info timer tick.
        /// </summary>
        protected bool isFirstStart = true;
        /// <summary>
        /// Created lazily by StartHeartbeatTimer and reused afterwards, so its interval and handler
        /// come from the first call only.
        /// </summary>
        protected DispatcherTimer heartbeatTimer;

        protected byte[] otaFileBytes = null;

        /// <summary>
        /// Holds OTA bytes not yet written to disk; fileCacheBytesIndex is the count of valid bytes
        /// and stays below FileCacheLen.
        /// </summary>
        protected byte[] fileCacheBytes = null;
        protected int fileCacheBytesIndex = 0;
        protected string otaSavedFilePath = "";

        /// <summary>
        /// Created on the first StartCheckProInfoTimer call; it is stopped by OpenFunction and
        /// StopCheckProdInfoTimer.
        /// </summary>
        private DispatcherTimer checkProdInfoTimer = null;
        /// <summary>
        /// Delivers msg to recipients registered for this message type with the ShowMessageId
        /// token.
        /// </summary>
        public void SendToShowControl<T>(T msg)
        {
            if (string.IsNullOrEmpty(ShowMessageId))
            {
                CommonPara.Log.Warn("将数据发送消息控件时，对应发送命令字为空");
            }
            else
            {
                Messenger.Default.Send(msg, ShowMessageId);
            }
        }

        /// <summary>
        /// Serializes to JSON and leaves out every property whose value is null.
        /// </summary>
        public string GetRemoveNullJosnStr<T>(T info)
        {
            var jsetting = new JsonSerializerSettings();
            jsetting.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.SerializeObject(info, jsetting);
        }

        /// <summary>
        /// Deserializes with NullValueHandling.Ignore, so JSON nulls leave the target members at
        /// their default values.
        /// </summary>
        public T GetIgnoreNullInfo<T>(string info)
        {
            var jsetting = new JsonSerializerSettings();
            jsetting.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.DeserializeObject<T>(info, jsetting);
        }

        /// <summary>
        /// Ends the product-info wait: it stops the timer first, so no further timeout fires, then
        /// marks the model as able to run functions.
        /// </summary>
        public void OpenFunction(BaseDataModel model)
        {
            checkProdInfoTimer?.Stop();
            if (model != null && !model.IsCanFunc)
            {
                model.IsCanFunc = true;
            }
        }

        /// <summary>
        /// Returns false when the timer has never been created.
        /// </summary>
        public bool IsCheckProdInfoTimerStart()
        {
            return this.checkProdInfoTimer?.IsEnabled ?? false;
        }

        /// <summary>
        /// Starts or restarts the one-shot product-info wait; the tick stops the timer through
        /// OpenFunction.
        /// </summary>
        public void StartCheckProInfoTimer(BaseDataModel model)
        {
            if (checkProdInfoTimer == null)
            {
                checkProdInfoTimer = new DispatcherTimer();
                // The lambda captures the model from the first call; later calls only restart the
                // timer and keep that first model.
                checkProdInfoTimer.Tick += (s,e)=> DispatcherTimerTick(s, e, model);
                // Five-second interval: if OpenFunction is not called first, the tick reports a
                // query timeout.
                checkProdInfoTimer.Interval = new TimeSpan(0, 0, 5);
            }
            checkProdInfoTimer.Start();
        }

        /// <summary>
        /// Sends a generic error message for the frame; data is cast with as, so a frame of the
        /// wrong type reaches the display as null Data.
        /// </summary>
        public void DefaultSend<T>(T data, DebugHelperType type)
        {
            switch (type)
            {
                case DebugHelperType.Ble:
                    DefaultSendBle(data as BLEDoorLockFrame);
                    break;
                case DebugHelperType.Gateway:
                    DefaultSendGateway(data as GateWayFrame);
                    break;
                case DebugHelperType.NB:
                    DefaultSendNB(data as NBFrame);
                    break;
                case DebugHelperType.ZigBee:
                    DefaultSendZigBee(data as ZigbeeFrame);
                    break;
                case DebugHelperType.WiFi:
                    DefaultSendWiFi(data as WiFiFrame);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Expects at least seven bytes: six time fields followed by a weekday byte from 1 to 7, as
        /// produced by GetDateByte.
        /// </summary>
        public string GetDateStr(byte[] data)
        {
            return GetTimeStr(data) + "  " + GetWeekStr(data[6]);
        }

        /// <summary>
        /// Byte 0 is the year offset from 2000; the other fields are padded to two digits, so a
        /// month byte of 3 becomes 03.
        /// </summary>
        public string GetTimeStr(byte[] data)
        {
            return (data[0] + 2000) + "-" + data[1].ToString("d2") + "-" + data[2].ToString("d2") + " " + data[3].ToString("d2") + ":" + data[4].ToString("d2") + ":" + data[5].ToString("d2");
        }
        /// <summary>
        /// Maps 1 to 7 (Monday to Sunday) to localized names; any other value gives an empty
        /// string.
        /// </summary>
        public string GetWeekStr(byte data)
        {
            string weekstr = "";
            switch (data)
            {
                case 1: weekstr = SingletonInfo.GetInstance().globalresdic["Monday"].ToString(); break;
                case 2: weekstr = SingletonInfo.GetInstance().globalresdic["Tuesday"].ToString(); break;
                case 3: weekstr = SingletonInfo.GetInstance().globalresdic["Wednesday"].ToString(); break;
                case 4: weekstr = SingletonInfo.GetInstance().globalresdic["Thursday"].ToString(); break;
                case 5: weekstr = SingletonInfo.GetInstance().globalresdic["Friday"].ToString(); break;
                case 6: weekstr = SingletonInfo.GetInstance().globalresdic["Saturday"].ToString(); break;
                case 7: weekstr = SingletonInfo.GetInstance().globalresdic["Sunday"].ToString(); break;
            }
            return weekstr;
        }

        /// <summary>
        /// Reverses GetTimeStr, giving six bytes: year minus 2000, month, day, hour, minute,
        /// second.
        /// </summary>
        public byte[] GetTimeByte(DateTime time)
        {
            List<byte> listByte = new List<byte>() {
                (byte)(time.Year-2000),
                (byte)time.Month,
                (byte)time.Day,
                (byte)time.Hour,
                (byte)time.Minute,
                (byte)time.Second
            };
            return listByte.ToArray();
        }

        public byte[] GetDateByte(DateTime time)
        {
            List<byte> listByte = new List<byte>();
            listByte.AddRange(GetTimeByte(time));
            // DayOfWeek counts Sunday as 0, so Sunday is written as 7; this keeps the 1-to-7 scale
            // that GetWeekStr reads (Wednesday stays 3).
            listByte.Add(time.DayOfWeek == 0 ? (byte)7 : (byte)time.DayOfWeek);
            return listByte.ToArray();
        }

        /// <summary>
        /// Network mode codes "0", "1" and "2" map to localized names; any other code, including
        /// null, maps to the unknown title.
        /// </summary>
        public string GetNetMode(string type)
        {
            switch (type)
            {
                case "0":
                    return SingletonInfo.GetInstance().globalresdic["Default"].ToString();
                case "1":
                    return SingletonInfo.GetInstance().globalresdic["LowPower"].ToString();
                case "2":
                    return SingletonInfo.GetInstance().globalresdic["Special"].ToString();
                default:
                    return SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
            }
        }

        /// <summary>
        /// Reports on the display that the named port is unavailable, using the frame message type
        /// that matches the device type; None sends nothing.
        /// </summary>
        public void CloseSerialPort(string portName, DebugHelperType type)
        {
            // The text is the port name in brackets followed by the localized no-serial-port
            // message.
            string txt = "[" + portName + "]" + SingletonInfo.GetInstance().globalresdic["Cmd_NoSerialPort"].ToString();
            switch (type)
            {
                case DebugHelperType.WiFi:
                    WiFiFrameMsg wiFiFrameMsg = new WiFiFrameMsg()
                    {
                        state = DataState.Receive,
                        timestamp = Function.Gettimestamp(),
                        msg = txt
                    };
                    SendToShowControl(wiFiFrameMsg);
                    break;
                case DebugHelperType.Ble:
                    BLEFrameMsg bLEFrameMsg = new BLEFrameMsg()
                    {
                        state = DataState.Receive,
                        timestamp = Function.Gettimestamp(),
                        msg = txt
                    };
                    SendToShowControl(bLEFrameMsg);
                    break;
                case DebugHelperType.ZigBee:
                    ZigbeeFrameMsg zigbeeFrameMsg = new ZigbeeFrameMsg()
                    {
                        state = DataState.Receive,
                        timestamp = Function.Gettimestamp(),
                        msg = txt
                    };
                    SendToShowControl(zigbeeFrameMsg);
                    break;
                case DebugHelperType.Gateway:
                    GateWayFrameMsg gateWayFrameMsg = new GateWayFrameMsg()
                    {
                        state = DataState.Receive,
                        timestamp = Function.Gettimestamp(),
                        msg = txt
                    };
                    SendToShowControl(gateWayFrameMsg);
                    break;
                case DebugHelperType.NB:
                    NBFrameMsg nbFrameMsg = new NBFrameMsg()
                    {
                        state = DataState.Receive,
                        timestamp = Function.Gettimestamp(),
                        msg = txt
                    };
                    SendToShowControl(nbFrameMsg);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the first call uses sec and heartbeatHandler, because the timer is created once;
        /// later calls just restart it.
        /// </summary>
        protected void StartHeartbeatTimer(int sec, HeartbeatHandler heartbeatHandler)
        {
            if (heartbeatTimer == null)
            {
                heartbeatTimer = new DispatcherTimer();
                heartbeatTimer.Tick += heartbeatHandler.Invoke;
                heartbeatTimer.Interval = new TimeSpan(0, 0, sec);
            }
            heartbeatTimer.Start();
        }

        protected void StopCheckProdInfoTimer()
        {
            checkProdInfoTimer?.Stop();
        }

        /// <summary>
        /// Builds a placeholder data-point record: id byte, type code, a two-byte length (high byte
        /// first) and a default value, with type codes 1 to 5 matching those parsed by
        /// DataPointBLL.GetDpShowText.
        /// </summary>
        protected byte[] GetDefaultDpInfo(DpDataItem dp)
        {
            List<byte> sendByteList = new List<byte>();
            // The id is truncated to one byte, so ids above 255 wrap.
            sendByteList.Add((byte)dp.Id);
            // A data point without a Property is sent as a raw record with a one-byte value.
            if (dp.Property == null)
            {
                sendByteList.Add(0x00);//type
                sendByteList.Add(0x00);//length,length为0x0001
                sendByteList.Add(0x01);
                sendByteList.Add(0x01);
                return sendByteList.ToArray();
            }
            // Each branch writes type code, length high byte, length low byte, then the value;
            // "value" carries four bytes, taken from the property's Min.
            switch (dp.Property.Type)
            {
                case "bool":
                    sendByteList.Add(1);
                    sendByteList.Add(0);
                    sendByteList.Add(1);
                    sendByteList.Add(1);
                    break;
                case "value":
                    sendByteList.Add(2);
                    sendByteList.Add(0);
                    sendByteList.Add(4);
                    sendByteList.AddRange(Function.Int32toByte(dp.Property.Min));
                    break;
                case "string":
                    sendByteList.Add(3);
                    sendByteList.Add(0);
                    sendByteList.Add(1);
                    sendByteList.Add(97);
                    break;
                case "enum":
                    sendByteList.Add(4);
                    sendByteList.Add(0);
                    sendByteList.Add(1);
                    sendByteList.Add(0);
                    break;
                case "bitmap":
                    sendByteList.Add(5);
                    sendByteList.Add(0);
                    sendByteList.Add(1);
                    sendByteList.Add(0);
                    break;
                // Unrecognised type names fall back to the same raw record as a missing Property.
                default:
                    sendByteList.Add(0);
                    sendByteList.Add(0);
                    sendByteList.Add(1);
                    sendByteList.Add(1);
                    break;
            }
            return sendByteList.ToArray();
        }
        /// <summary>
        /// 保存OTA升级包文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="data"></param>
        /// <param name="isEnd"></param>
        protected void SaveFile(string filePath, byte[] data, bool isEnd)
        {
            // The first call for a path creates the file, writes that chunk directly and allocates
            // the cache; later calls either buffer or append.
            if (File.Exists(filePath))
            {
                // Writes when the cache plus this chunk would reach FileCacheLen, or on the final
                // chunk; for example, 10000 cached bytes plus a 300-byte chunk reach 10300, so
                // both are written.
                if (fileCacheBytesIndex + data.Length >= FileCacheLen | isEnd)//缓存达到10Kb或结束时写入
                {
                    using (BinaryWriter bw = new BinaryWriter(File.Open(filePath, FileMode.Append)))
                    {
                        // Cached bytes are written before the new chunk to keep the file in
                        // arrival order.
                        if (fileCacheBytesIndex > 0)
                        {
                            bw.Write(fileCacheBytes, 0, fileCacheBytesIndex);
                        }
                        bw.Write(data);
                        bw.Flush();
                        bw.Close();
                    }
                    // The cache is reused after each flush, and it is released only after the
                    // final chunk.
                    fileCacheBytesIndex = 0;
                    if (isEnd)
                    {
                        fileCacheBytes = null;
                    }
                }
                else
                {
                    // Reached only when index plus chunk length is below FileCacheLen, so the copy
                    // fits in the cache allocated by the create branch.
                    Array.Copy(data, 0, fileCacheBytes, fileCacheBytesIndex, data.Length);
                    fileCacheBytesIndex += data.Length;
                }
            }
            else
            {
                using (BinaryWriter bw = new BinaryWriter(File.Open(filePath, FileMode.Create)))
                {
                    bw.Write(data);
                    bw.Flush();
                    bw.Close();
                }
                // Any cache left over from an earlier file is replaced with a fresh empty one.
                fileCacheBytes = null;
                fileCacheBytes = new byte[FileCacheLen];
                fileCacheBytesIndex = 0;
            }
        }

        #region PrivateFunc
        /// <summary>
        /// Each DefaultSend helper wraps the frame in an error-type received message that carries
        /// the localized RIFMEx text.
        /// </summary>
        private void DefaultSendBle(BLEDoorLockFrame data)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = data,
                msg = $"{SingletonInfo.GetInstance().globalresdic["RIFMEx"].ToString()}",
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            SendToShowControl(msg);
        }

        private void DefaultSendGateway(GateWayFrame data)
        {
            GateWayFrameMsg msg = new GateWayFrameMsg()
            {
                Data = data,
                msg = $"{SingletonInfo.GetInstance().globalresdic["RIFMEx"].ToString()}",
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            SendToShowControl(msg);
        }

        private void DefaultSendNB(NBFrame data)
        {
            NBFrameMsg msg = new NBFrameMsg()
            {
                Data = data,
                msg = $"{SingletonInfo.GetInstance().globalresdic["RIFMEx"].ToString()}",
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            SendToShowControl(msg);
        }

        private void DefaultSendZigBee(ZigbeeFrame data)
        {
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = data,
                msg = $"{SingletonInfo.GetInstance().globalresdic["RIFMEx"].ToString()}",
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            SendToShowControl(msg);
        }

        private void DefaultSendWiFi(WiFiFrame data)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = data,
                msg = $"{SingletonInfo.GetInstance().globalresdic["RIFMEx"].ToString()}",
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            SendToShowControl(msg);
        }

        /// <summary>
        /// Runs once per product-info wait: it sends the timeout message for the current device
        /// type, then OpenFunction stops the timer and re-enables the captured model.
        /// </summary>
        private void DispatcherTimerTick(object sender, EventArgs e, BaseDataModel model)
        {
            isFirstStart = false;
            if (debugHelperType == DebugHelperType.WiFi)
            {
                SendWiFiMsg();
            }
            else if (debugHelperType == DebugHelperType.NB)
            {
                SendNBMsg();
            }
            else if (debugHelperType == DebugHelperType.Ble)
            {
                SendBleMsg();
            }
            else if (debugHelperType == DebugHelperType.ZigBee)
            {
                SendZigBeeMsg();
            }
            else if (debugHelperType == DebugHelperType.Gateway)
            {
                SendGatewayMsg();
            }
            // Functions are reopened even after a timeout, so the user is not left locked out.
            OpenFunction(model);
        }
        #endregion

        #region Send msg
        /// <summary>
        /// Each Send helper reports the localized product-query timeout as an error message with no
        /// frame data.
        /// </summary>
        private void SendWiFiMsg()
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = null,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error,
                msg = $"{SingletonInfo.GetInstance().globalresdic["QueryPrdTimeout"].ToString()}"
            };
            SendToShowControl(msg);
        }

        private void SendNBMsg()
        {
            NBFrameMsg msg = new NBFrameMsg()
            {
                Data = null,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error,
                msg = $"{SingletonInfo.GetInstance().globalresdic["QueryPrdTimeout"].ToString()}"
            };
            SendToShowControl(msg);
        }

        private void SendBleMsg()
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = null,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error,
                msg = $"{SingletonInfo.GetInstance().globalresdic["QueryPrdTimeout"].ToString()}"
            };
            SendToShowControl(msg);
        }

        private void SendZigBeeMsg()
        {
            ZigbeeFrameMsg msg = new ZigbeeFrameMsg()
            {
                Data = null,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error,
                msg = $"{SingletonInfo.GetInstance().globalresdic["QueryPrdTimeout"].ToString()}"
            };
            SendToShowControl(msg);
        }

        private void SendGatewayMsg()
        {
            GateWayFrameMsg msg = new GateWayFrameMsg()
            {
                Data = null,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error,
                msg = $"{SingletonInfo.GetInstance().globalresdic["QueryPrdTimeout"].ToString()}"
            };
            SendToShowControl(msg);
        }
        #endregion
    }
}
