/*
 * Builds a folder tree under the shared debug path and turns received WiFi frames into display
 * messages. The constructor fixes four paths, the Wi-Fi root plus three subfolders under it, and
 * creates any that are missing. Each receive handler wraps the frame in a WiFiFrameMsg stamped as
 * received with the current timestamp. It picks localized text from the shared resource
 * dictionary, chosen by the first one or two payload bytes, sometimes flags the message as an
 * error, and hands it to the inherited SendToShowControl. The handlers share no state; only the
 * local-time handler calls the private GetTime formatter.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.WiFi.BLL
{
    /// <summary>
    /// Each handler indexes frame.Data directly, so the payload must hold every byte that handler
    /// reads.
    /// </summary>
    public class McuBaseDataBLL : BaseDataBLL
    {
        /// <summary>
        /// WiFi接口产测目录
        /// </summary>
        protected string rootDir;
        /// <summary>
        /// 通用协议目录
        /// </summary>
        protected string generalDir;
        /// <summary>
        /// 智能门锁目录
        /// </summary>
        protected string doorLockDir;
        /// <summary>
        /// 超低功耗目录
        /// </summary>
        protected string lowPowerDir;

        public McuBaseDataBLL()
        {
            // All four paths are built before any folder exists, so the fields are set even if a
            // later CreateDirectory call throws.
            rootDir = System.IO.Path.Combine(CommonPara.CalrebexDebugPath, @"Wi-Fi");
            generalDir = System.IO.Path.Combine(rootDir, @"GeneralProtocol");
            doorLockDir = System.IO.Path.Combine(rootDir, @"DoorLock");
            lowPowerDir = System.IO.Path.Combine(rootDir, @"LowPower");
            // The root is created before its subfolders. Each folder is created only when missing,
            // so building another instance leaves existing folders and their files in place.
            if (!System.IO.Directory.Exists(rootDir))
            {
                System.IO.Directory.CreateDirectory(rootDir);
            }
            if (!System.IO.Directory.Exists(generalDir))
            {
                System.IO.Directory.CreateDirectory(generalDir);
            }
            if (!System.IO.Directory.Exists(doorLockDir))
            {
                System.IO.Directory.CreateDirectory(doorLockDir);
            }
            if (!System.IO.Directory.Exists(lowPowerDir))
            {
                System.IO.Directory.CreateDirectory(lowPowerDir);
            }
        }

        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        protected void RecvResetWiFi(WiFiFrame frame)
        {
            // This handler and the next two never read the payload, so they work with an empty
            // Data array and always show the same generic text.
            WiFiFrameMsg frameMsg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(frameMsg);
        }

        /// <summary>
        /// 设置配置模式（自动配网，AP配网）
        /// </summary>
        protected void RecvSetConfMode(WiFiFrame frame)
        {
            WiFiFrameMsg frameMsg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(frameMsg);
        }

        /// <summary>
        /// 接收主动上报实时状态帧
        /// </summary>
        protected void RecvReportRealTimeStatus(WiFiFrame frame)
        {
            WiFiFrameMsg frameMsg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(frameMsg);
        }

        /// <summary>
        /// Fallback for frames with no dedicated handler. This is the only generic handler that
        /// tags its message as an error.
        /// </summary>
        protected void Default(WiFiFrame frame)
        {
            // Like the first three handlers, it never reads the payload, so any frame length is
            // accepted.
            WiFiFrameMsg frameMsg = new WiFiFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            SendToShowControl(frameMsg);
        }

        protected void RecvReportRecordType(WiFiFrame frame)
        {
            WiFiFrameMsg frameMsg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The ": " separator is added first, so every outcome reads as the generic text
            // followed by a status phrase.
            frameMsg.msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString() + ": ";
            // Data[0] picks the phrase: 0 is success, 1 is "more", 2 is failure, and anything else
            // is unknown. For example, Data[0] = 1 gives the generic text, ": ", a line break,
            // then ReportMore. That case alone puts the phrase on its own line. No branch sets
            // msgType, so even the failure case keeps the default type.
            if (frame.Data[0] == 0)
            {
                frameMsg.msg += SingletonInfo.GetInstance().globalresdic["ReportSuc"].ToString();
            }
            else if (frame.Data[0] == 1)
            {
                frameMsg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["ReportMore"].ToString();
            }
            else if (frame.Data[0] == 2)
            {
                frameMsg.msg += SingletonInfo.GetInstance().globalresdic["ReportFail"].ToString();
            }
            else
            {
                frameMsg.msg += SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
            }
            SendToShowControl(frameMsg);
        }

        protected void RecvQueryLocalTime(WiFiFrame frame)
        {
            WiFiFrameMsg frameMsg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Data[0] == 1 means the module returned a valid time. Any other value is shown as a
            // failure message of error type and GetTime is never called, so a short failure frame
            // only needs Data[0].
            if (frame.Data[0] != 1)
            {
                frameMsg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_LocalTimeFailed"].ToString();
                frameMsg.msgType = MsgType.Error;
                SendToShowControl(frameMsg);
            }
            else
            {
                // On success the payload must carry at least eight bytes, because GetTime reads
                // Data[1] through Data[7].
                frameMsg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_LocalTime"].ToString() + GetTime(frame);
                SendToShowControl(frameMsg);
            }
        }

        protected void RecvFuncTest(WiFiFrame frame)
        {
            WiFiFrameMsg frameMsg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            frameMsg.msg = SingletonInfo.GetInstance().globalresdic["RecvFuncTestMsg"].ToString();
            // Both branches read Data[1], so this handler needs a two-byte payload even on
            // failure.
            if (frame.Data[0] != 1)
            {
                // On failure Data[1] is a reason code: 0 selects the no-SSID text, 1 the no-key
                // text, and other values the unknown text. The message is then flagged as an
                // error.
                if (frame.Data[1] == 0)
                {
                    frameMsg.msg += SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTestNOSSID"].ToString();
                }
                else if (frame.Data[1] == 1)
                {
                    frameMsg.msg += SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTestNOKEY"].ToString();
                }
                else
                {
                    frameMsg.msg += SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                }
                frameMsg.msgType = MsgType.Error;
                SendToShowControl(frameMsg);
            }
            else
            {
                // On success Data[1] is appended as a plain decimal number. For example, Data =
                // {1, 75} ends the message with "75".
                frameMsg.msg += frame.Data[1];
                SendToShowControl(frameMsg);
            }
        }

        protected void RecvWifiFirmwareUpgradeReq(WiFiFrame frame)
        {
            WiFiFrameMsg frameMsg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            frameMsg.msg = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReq"].ToString();
            // Status codes 0 to 4 map to the resource keys FirmwareUpgradeReqMsg0 to
            // FirmwareUpgradeReqMsg4, and any other value maps to the unknown text. No branch
            // marks the message as an error.
            if (frame.Data[0] == 0)
            {
                frameMsg.msg += SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg0"].ToString();
            }
            else if (frame.Data[0] == 1)
            {
                frameMsg.msg += SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg1"].ToString();
            }
            else if (frame.Data[0] == 2)
            {
                frameMsg.msg += SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg2"].ToString();
            }
            else if (frame.Data[0] == 3)
            {
                frameMsg.msg += SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg3"].ToString();
            }
            else if (frame.Data[0] == 4)
            {
                frameMsg.msg += SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg4"].ToString();
            }
            else
            {
                frameMsg.msg += SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
            }
            SendToShowControl(frameMsg);
        }

        protected void RecvQueryRssi(WiFiFrame frame)
        {
            WiFiFrameMsg frameMsg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // On success Data[1] is the signal value, appended in decimal. For example, {1, 60}
            // shows the SignalStrength text followed by "60".
            if (frame.Data[0] == 1)
            {
                frameMsg.msg = SingletonInfo.GetInstance().globalresdic["SignalStrength"].ToString() + frame.Data[1];
                SendToShowControl(frameMsg);
            }
            else
            {
                // A 0/0 pair is reported as "not connected to router". Every other non-success
                // pair is reported as a generic query failure. Both are flagged as error
                // messages, and success is not.
                if (frame.Data[0] == 0 && frame.Data[1] == 0)
                {
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["NotConnectRoute"].ToString();
                }
                else
                {
                    frameMsg.msg = SingletonInfo.GetInstance().globalresdic["QueryRssiFail"].ToString();
                }
                frameMsg.msgType = MsgType.Error;
                SendToShowControl(frameMsg);
            }
        }

        protected void RecvGetDpCache(WiFiFrame frame)
        {
            WiFiFrameMsg frameMsg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            // Any status other than 1 replaces the default "RIFM" text with the failure message
            // and marks it as an error. Status 1 keeps the default text.
            if (frame.Data[0] != 1)
            {
                frameMsg.msgType = MsgType.Error;
                // Only Data[0] is read, so a one-byte payload is enough.
                frameMsg.msg = SingletonInfo.GetInstance().globalresdic["DpCacheFail"].ToString();
            }
            SendToShowControl(frameMsg);
        }


        /// <summary>
        /// Expects the payload layout: Data[1] is the year offset, Data[2] to Data[6] are month,
        /// day, hour, minute and second, and Data[7] is the weekday. Each number is followed by its
        /// localized unit word.
        /// </summary>
        private string GetTime(WiFiFrame frame)
        {
            string str = "";
            string fori = "";

            // The byte is added to the int 2000, so the arithmetic is done as an int and cannot
            // wrap. Byte values 0 to 255 give years 2000 to 2255.
            str = str + (frame.Data[1] + 2000) + SingletonInfo.GetInstance().globalresdic["Year"].ToString();
            // The "d" format has no width, so fields are not zero-padded. For example, a minute
            // byte of 7 shows as "7", not "07".
            str = str + frame.Data[2].ToString("d") + SingletonInfo.GetInstance().globalresdic["Month"].ToString();
            str = str + frame.Data[3].ToString("d") + SingletonInfo.GetInstance().globalresdic["Day"].ToString();
            str = str + frame.Data[4].ToString("d") + SingletonInfo.GetInstance().globalresdic["Hour"].ToString();
            str = str + frame.Data[5].ToString("d") + SingletonInfo.GetInstance().globalresdic["Minute"].ToString();
            str = str + frame.Data[6].ToString("d") + SingletonInfo.GetInstance().globalresdic["Second"].ToString();
            // The space goes in before the weekday is resolved, so an unmatched weekday byte
            // leaves a trailing space.
            str += " ";
            // The weekday byte runs from 1 for Monday to 7 for Sunday. Any other value matches no
            // case, so fori stays empty and no weekday name is shown.
            switch (frame.Data[7])
            {
                case 1: fori = SingletonInfo.GetInstance().globalresdic["Monday"].ToString(); break;
                case 2: fori = SingletonInfo.GetInstance().globalresdic["Tuesday"].ToString(); break;
                case 3: fori = SingletonInfo.GetInstance().globalresdic["Wednesday"].ToString(); break;
                case 4: fori = SingletonInfo.GetInstance().globalresdic["Thursday"].ToString(); break;
                case 5: fori = SingletonInfo.GetInstance().globalresdic["Friday"].ToString(); break;
                case 6: fori = SingletonInfo.GetInstance().globalresdic["Saturday"].ToString(); break;
                case 7: fori = SingletonInfo.GetInstance().globalresdic["Sunday"].ToString(); break;
            }
            str += fori;
            return str;
        }
    }
}
