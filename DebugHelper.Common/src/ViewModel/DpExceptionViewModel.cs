/*
 * Generates data-point frames, mostly malformed in one chosen way, as hex command strings and
 * hands them to other controls through the MvvmLight messenger. Most builders lay out the same
 * sequence: header bytes, port version, an optional sequence number, a command byte, a length, a
 * time block that depends on the device type, an optional sub-device id, the DP bytes from
 * GetDpValue, and a byte-sum checksum. Each builder then changes one part of that frame or
 * surrounds it with random bytes. CreateCmd picks the builder from the selected exception type and
 * stores the text in DpModel.NewCmd, which AddCmd queues and the send methods publish under tokens
 * built from ControlName. Data-point definitions arrive through the subscriptions made in
 * Register, are cloned and cached per sub-device in dpCacheList, and fill the DP and value pickers
 * that GetDpValue reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Common.ViewModel
{
    public class DpExceptionViewModel : DataPointViewModel
    {
        /// <summary>
        /// Prefix for every messenger token this view model sends or registers on, so several
        /// instances can run side by side without receiving each other's messages. Register reads
        /// it when it runs, so it must be assigned before Register is called.
        /// </summary>
        public string ControlName;
        /// <summary>
        /// Starts at -1 so that the first read of seqNum yields 0.
        /// </summary>
        private int _seqNum = -1;
        /// <summary>
        /// Reading this property has a side effect: each get advances the counter. Values run 0, 1,
        /// 2 … up to 0xffff, and once the counter is past 0xffff the getter returns 0. It is read
        /// only through GetSeqNum, once per frame that includes a sequence number.
        /// </summary>
        private int seqNum
        {
            get
            {
                _seqNum++;
                return (_seqNum <= 0xffff) ? _seqNum : 0;
            }
        }

        /// <summary>
        /// 端口源代码版本
        /// </summary>
        public byte PortVer;

        /// <summary>
        /// 数据点和配置响应需要应答的命令，配置查询和配置应答通用
        /// </summary>
        public byte SyncCmd;

        /// <summary>
        /// 数据点无需应答的命令
        /// </summary>
        public byte AsynCmd;

        /// <summary>
        /// 无记忆数据点，MCU需要上报
        /// </summary>
        public byte NoRecordCmd;

        /// <summary>
        /// 记忆数据点，MCU需要上报
        /// </summary>
        public byte RecordCmd;

        /// <summary>
        /// 不带序列号的主动类型
        /// </summary>
        public byte activeCmd;

        /// <summary>
        /// 不带序列号的被动类型
        /// </summary>
        public byte passiveCmd;

        /// <summary>
        /// Header written at the start of every frame except CreateErrHeader's, which builds its
        /// own random header in a local array of the same name.
        /// </summary>
        private byte[] headBytes = new[] { (byte)0x55, (byte)0xAA };

        /// <summary>
        /// 子设备DP临时缓存集合
        /// </summary>
        List<SubDevTempDpModel> dpCacheList = new List<SubDevTempDpModel>();

        /// <summary>
        /// DpModel and its collections must exist before the Init methods run, because those
        /// methods read DpModel's current selections and write new lists into it.
        /// </summary>
        public DpExceptionViewModel()
        {
            DpModel = new DpExceptionModel();
            DpModel.ExceptionCmdList = new System.Collections.ObjectModel.ObservableCollection<DpExceptionInfoModel>();
            DpModel.DpCmdList = new System.Collections.ObjectModel.ObservableCollection<ComboboxInfoModel_DP>();
            DpModel.DPCmdInfoList = new System.Collections.ObjectModel.ObservableCollection<DPCmdInfo>();
            DpModel.PropertyList = new System.Collections.ObjectModel.ObservableCollection<ComboboxInfoModel_DP>();
            DpModel.DevIdList = new System.Collections.ObjectModel.ObservableCollection<ComboBoxInfoModel<string>>();
            InitReportType();
            InitExceptionType();
            InitReportMethod();
            InitData(DpModel);
        }

        /// <summary>
        /// Picks the frame command from the device type. Default devices use the report model (async
        /// or sync), ZigBeeUart uses the report method (active or passive), and every other type
        /// uses the record or no-record DP type.
        /// </summary>
        Byte GetCmd()
        {
            // Only this branch depends on the report model; the ZigBeeUart branch below returns
            // before the DP type is checked.
            if (dpUseType == DpUseType.Default)
            {
                if (DpModel.ReportType.Key == ReportModel.AsyncModel)//异步
                {
                    return AsynCmd;
                }
                else
                {
                    return SyncCmd;
                }
            }
            if (dpUseType == DpUseType.ZigBeeUart)
            {
                if (DpModel.ReportMethod.Key == ReportMode.Active)
                {//主动型
                    return activeCmd;
                }
                else
                {//被动型
                    return passiveCmd;
                }
            }
            // Reached for every device type except Default and ZigBeeUart.
            if (DpModel.DpType.Key == DpDataType.Normal)
            {
                return NoRecordCmd;
            }
            return RecordCmd;
        }

        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <returns></returns>
        List<Byte> GetSeqNum()
        {
            // Only the two ZigBee device types carry a sequence number; for every other type an
            // empty list is returned, so no bytes are added to the frame.
            var dataList = new List<byte> { };
            if (dpUseType != DpUseType.ZigBeeUart && dpUseType != DpUseType.ZigBeeApartmentDoorLock)
            {
                return dataList;
            }
            // Calling GetSeqNum advances the shared counter, so each frame built with a sequence
            // number gets the next value.
            dataList.AddRange(Function.Int2ByteArray(seqNum));
            return dataList;
        }

        /// <summary>
        /// Time block placed before the DP bytes. Its byte count is part of the frame length field.
        /// Default devices and no-record DPs get no time block at all.
        /// </summary>
        List<Byte> GetTimeData()
        {
            var dataList = new List<byte> { };
            // DpType is checked for every device type, so a no-record DP drops the time block even
            // on door locks or gateways.
            if (dpUseType == DpUseType.Default || DpModel.DpType.Key == DpDataType.Normal)
            {
                return dataList;
            }
            if (dpUseType == DpUseType.ZigBeeApartmentDoorLock)
            {
                // One flag byte, 0 when the gateway supplies the time and 1 otherwise, followed by
                // whatever Function.CalculateUTC returns for the current moment.
                dataList.Add(DpModel.TimeType.Key == DpTimeType.GetWay ? (byte)0 : (byte)1);
                dataList.AddRange(Function.CalculateUTC(DateTime.Now));
            }
            else if (dpUseType == DpUseType.WiFiDoorLock)
            {
                DateTime time;
                // The first byte flags the time kind (0, 1 or 2), and six bytes follow: year minus
                // 2000, month, day, hour, minute, second. Example: 15:04:05 on a day in 2024 gives
                // 24 for the year byte and 0F 04 05 for the clock bytes.
                if (DpModel.WiFiDoorLockTimeType.Key == WiFiDoorLockDpTimeType.None)
                {
                    dataList.Add(0x00);
                    time = DateTime.Now;
                }
                else if (DpModel.WiFiDoorLockTimeType.Key == WiFiDoorLockDpTimeType.Local)
                {
                    dataList.Add(0x01);
                    // DateTime.Now already has Local kind, so ToLocalTime returns it unchanged;
                    // the None and Local choices therefore differ only in the flag byte.
                    time = DateTime.Now.ToLocalTime();
                }
                else
                {
                    dataList.Add(0x02);
                    time = Function.LocalToGreenwishTime(DateTime.Now);
                }
                dataList.Add((byte)(time.Year - 2000));
                dataList.Add((byte)time.Month);
                dataList.Add((byte)time.Day);
                dataList.Add((byte)time.Hour);
                dataList.Add((byte)time.Minute);
                dataList.Add((byte)time.Second);
            }
            else if (dpUseType == DpUseType.BleDoorLock || dpUseType == DpUseType.BleSinglePoint)
            {
                // ModuleReport and the fallback case add only a flag byte (0x01 or 0x02);
                // McuReport also adds a timestamp.
                if (DpModel.BleDoorLockTimeType.Key == BleDoorLockDpTimeType.ModuleReport)
                {
                    dataList.Add(0x01);
                }
                else if (DpModel.BleDoorLockTimeType.Key == BleDoorLockDpTimeType.McuReport)
                {
                    dataList.Add(0x03);
                    // Milliseconds between now and local midnight of 1 January 1970, written as
                    // decimal digits in the system default encoding rather than as binary, so the
                    // byte count equals the number of digits.
                    var milliseconds = (long)(DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalMilliseconds;
                    dataList.AddRange(System.Text.Encoding.Default.GetBytes(milliseconds.ToString()));
                }
                else
                {
                    dataList.Add(0x02);
                }
            }
            else if (dpUseType == DpUseType.WiFiLowPower)
            {
                var now = DateTime.Now;
                // Flag byte 1 for WithLocalTime, otherwise 0; the current local time follows in
                // the same six-byte layout as the WiFi door lock branch.
                dataList.Add(DpModel.WiFiLowPowerTimeType.Key == WiFiLowPowerDpTimeType.WithLocalTime ? (byte)1 : (byte)0);
                dataList.Add((byte)(now.Year - 2000));
                dataList.Add((byte)now.Month);
                dataList.Add((byte)now.Day);
                dataList.Add((byte)now.Hour);
                dataList.Add((byte)now.Minute);
                dataList.Add((byte)now.Second);
            }
            else if (dpUseType == DpUseType.NB)
            {
                // NB devices always get seven zero bytes, the same width as the flag-plus-six-byte
                // layouts.
                for (var i = 0; i < 7; i++)
                {
                    dataList.Add(0x00);
                }
            }
            else if (dpUseType == DpUseType.Gateway)
            {
                // Each gateway option produces a flag byte (0 to 3) and is meant to fill seven
                // bytes in total.
                if (DpModel.GatewayTimeType.Key == GatewayDpTimeType.NoTime)
                {
                    dataList.Add(0x00);
                    // No time: six zero bytes after the flag.
                    dataList.AddRange(new byte[6]);
                }
                else if (DpModel.GatewayTimeType.Key == GatewayDpTimeType.LocalTime)
                {
                    dataList.Add(0x01);
                    dataList.AddRange(GetTimeByte(DateTime.Now));
                }
                else if (DpModel.GatewayTimeType.Key == GatewayDpTimeType.GreenTime)
                {
                    dataList.Add(0x02);
                    // Uses UTC, while LocalTime above uses the local clock; both go through
                    // GetTimeByte.
                    dataList.AddRange(GetTimeByte(DateTime.UtcNow));
                }
                else
                {
                    dataList.Add(0x03);
                    dataList.AddRange(Function.CalculateUTC(DateTime.Now));
                    // count is captured before the loop, so the loop pads with zeros up to seven
                    // bytes. Example: if CalculateUTC yields 4 bytes, count is 5 and two zeros are
                    // added. If CalculateUTC yields 6 or more bytes, nothing is added.
                    var count = dataList.Count;
                    for (var i = 0; i < 7 - count; i++)
                    {
                        dataList.Add(0x00);
                    }
                }
            }
            return dataList;
        }

        /// <summary>
        /// Six bytes: year offset from 2000, month, day, hour, minute, second. Cast to byte keeps
        /// the low 8 bits of each field.
        /// </summary>
        private byte[] GetTimeByte(DateTime time)
        {
            return new List<byte>
            {
                (byte)(time.Year - 2000),
                (byte)time.Month,
                (byte)time.Day,
                (byte)time.Hour,
                (byte)time.Minute,
                (byte)time.Second
            }.ToArray();
        }

        /// <summary>
        /// Only gateway frames carry a sub-device id: one length byte and then the UTF-8 bytes of
        /// the selected DevId key. Example: id "0000" gives 04 30 30 30 30. A key longer than 255
        /// bytes would have its length truncated by the byte cast.
        /// </summary>
        List<Byte> GetDevData()
        {
            var dataList = new List<byte> { };
            if (dpUseType != DpUseType.Gateway)
            {
                return dataList;
            }
            byte[] dataid = System.Text.Encoding.UTF8.GetBytes(DpModel.DevId.Key);
            dataList.Add((byte)(dataid.Length));
            dataList.AddRange(dataid);
            return dataList;
        }

        #region 键值对的第一个命令修改
        /// <summary>
        /// 创建异常命令
        /// </summary>
        private void CreateCmd()
        {
            // If a builder throws, NewCmd keeps its previous value; the error is shown through the
            // messenger and logged.
            var cmd = "";
            try
            {
                // Each case returns a complete hex string; any type not listed, such as None,
                // yields an unmodified frame.
                switch (DpModel.ExceptionType.Key)
                {
                    case ExceptionType.Header:
                        cmd = CreateErrHeader();
                        break;
                    case ExceptionType.Version:
                        cmd = CreateErrVersion();
                        break;
                    case ExceptionType.Cmd:
                        cmd = CreateErrCmd();
                        break;
                    case ExceptionType.DataLen:
                        cmd = CreateErrDataLen();
                        break;
                    case ExceptionType.DataId:
                        cmd = CreateErrDataId();
                        break;
                    case ExceptionType.DataType:
                        cmd = CreateErrDataType();
                        break;
                    case ExceptionType.FuncLen:
                        cmd = CreateErrFuncLen();
                        break;
                    case ExceptionType.FuncCmd:
                        cmd = CreateErrFuncCmd();
                        break;
                    case ExceptionType.CheckSum:
                        cmd = CreateErrCheckSum();
                        break;
                    case ExceptionType.AddRandom:
                        cmd = CreateErrAddRandom();
                        break;
                    case ExceptionType.AppendRandom:
                        cmd = CreateErrAppendRandom();
                        break;
                    case ExceptionType.FrontAdd:
                        cmd = CreateErrFrontAdd();
                        break;
                    case ExceptionType.Double:
                        cmd = CreateErrDouble();
                        break;
                    case ExceptionType.Random256:
                        cmd = CreateErrRandom256();
                        break;
                    default:
                        cmd = CreateCorrectCmd();
                        break;
                }
                DpModel.NewCmd = cmd.Trim();
            }
            catch (Exception ex)
            {
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                CommonPara.Log.Error($"{CommonPara.DebugMcuName}-生成DP的异常命令失败：{ex}");
            }
        }

        /// <summary>
        /// 帧头异常
        /// </summary>
        /// <returns></returns>
        private string CreateErrHeader()
        {
            // Local array that shadows the headBytes field, so only this frame gets a random
            // header.
            byte[] headBytes = new byte[2];
            new Random().NextBytes(headBytes);
            // Bumping 0x55 to 0x56 guarantees that the first byte differs from the real header, so
            // the header can never come out as 55 AA by chance.
            if (headBytes[0] == 0x55)
            {
                headBytes[0]++;
            }
            // The DP, time and device blocks are built before the header bytes are written,
            // because the length field needs their combined size.
            var d = GetDpValue();
            var times = GetTimeData();
            var devs = GetDevData();
            var dataList = new List<byte>();
            dataList.AddRange(headBytes);
            dataList.Add(PortVer);
            dataList.AddRange(GetSeqNum());
            dataList.Add(GetCmd());
            // Length counts only the time, device and DP bytes; header, version, sequence number,
            // command and checksum are not counted. Example: 5 DP bytes with no time or device
            // block gives 5.
            dataList.AddRange(Function.Int2ByteArray(d.Length + times.Count + devs.Count));
            dataList.AddRange(times);
            dataList.AddRange(devs);
            dataList.AddRange(d);
            // The checksum is computed over the random header as well, so only the header is wrong
            // in this frame.
            dataList.Add((byte)GetCheckSum(dataList));
            return Function.ByteToHexStr(dataList.ToArray());
        }

        /// <summary>
        /// 端口版本号错误
        /// </summary>
        /// <returns></returns>
        private string CreateErrVersion()
        {
            // Random version in 0..255. On a collision it moves by one, or down to 0xfe when the
            // value is already 0xff. Example: PortVer 3 and a draw of 3 give 4.
            var ver = new Random().Next(0, 256);
            if (ver == PortVer)
            {
                ver = (ver >= 0xff) ? 0xfe : ver + 1;
            }
            var d = GetDpValue();
            var times = GetTimeData();
            var devs = GetDevData();
            var dataList = new List<byte>();
            dataList.AddRange(headBytes);
            dataList.Add((byte)ver);
            dataList.AddRange(GetSeqNum());
            dataList.Add(GetCmd());
            dataList.AddRange(Function.Int2ByteArray(d.Length + times.Count + devs.Count));
            dataList.AddRange(times);
            dataList.AddRange(devs);
            dataList.AddRange(d);
            dataList.Add((byte)GetCheckSum(dataList));
            return Function.ByteToHexStr(dataList.ToArray());
        }

        /// <summary>
        /// 帧命令异常
        /// </summary>
        /// <returns></returns>
        private string CreateErrCmd()
        {
            // GetCmd has no side effects, so comparing here and reusing the other frame parts
            // produces a frame whose only wrong field is the command byte.
            var cmd = new Random().Next(0, 256);
            if (cmd == GetCmd())
            {
                cmd = (cmd >= 0xff) ? 0xfe : cmd + 1;
            }
            var d = GetDpValue();
            var times = GetTimeData();
            var devs = GetDevData();
            var dataList = new List<byte>();
            dataList.AddRange(headBytes);
            dataList.Add(PortVer);
            dataList.AddRange(GetSeqNum());
            dataList.Add((byte)cmd);
            dataList.AddRange(Function.Int2ByteArray(d.Length + times.Count + devs.Count));
            dataList.AddRange(times);
            dataList.AddRange(devs);
            dataList.AddRange(d);
            dataList.Add((byte)GetCheckSum(dataList));
            return Function.ByteToHexStr(dataList.ToArray());
        }

        /// <summary>
        /// 数据长度异常
        /// </summary>
        /// <returns></returns>
        private string CreateErrDataLen()
        {
            var d = GetDpValue();
            var times = GetTimeData();
            var devs = GetDevData();
            // Random length in 0..65535 that is forced to differ from the real payload size.
            // Example: a real size of 12 and a draw of 12 give 13; a draw of 0xffff that collides
            // becomes 0xfffe. The payload bytes themselves are unchanged.
            var len = new Random().Next(0, 65536);
            if (len == (d.Length + times.Count + devs.Count))
            {
                len = (len >= 0xffff) ? 0xfffe : len + 1;
            }
            var dataList = new List<byte>();
            dataList.AddRange(headBytes);
            dataList.Add(PortVer);
            dataList.AddRange(GetSeqNum());
            dataList.Add(GetCmd());
            dataList.AddRange(Function.Int2ByteArray(len));
            dataList.AddRange(times);
            dataList.AddRange(devs);
            dataList.AddRange(d);
            dataList.Add((byte)GetCheckSum(dataList));
            return Function.ByteToHexStr(dataList.ToArray());
        }

        /// <summary>
        /// Builds a frame that is correct around whatever DP bytes it is given. The length field
        /// and checksum are computed from the bytes passed in, so the DP-level corruptions below
        /// only affect the DP content. It takes the next sequence number when the device type uses
        /// one.
        /// </summary>
        string CreateDpCmd(byte[] dp)
        {
            var dataList = new List<byte>();
            var times = GetTimeData();
            var devs = GetDevData();
            dataList.AddRange(headBytes);
            dataList.Add(PortVer);
            dataList.AddRange(GetSeqNum());
            dataList.Add(GetCmd());
            dataList.AddRange(Function.Int2ByteArray(dp.Length + times.Count + devs.Count));
            dataList.AddRange(times);
            dataList.AddRange(devs);
            dataList.AddRange(dp);
            dataList.Add((byte)GetCheckSum(dataList));
            return Function.ByteToHexStr(dataList.ToArray());
        }

        /// <summary>
        /// 数据点ID异常
        /// </summary>
        /// <returns></returns>
        private string CreateErrDataId()
        {
            // dp[0] is the DP id byte written first by GetDpValue. The random replacement avoids
            // the real id using the same collision rule as the version byte.
            var dp = this.GetDpValue();
            var id = new Random().Next(0, 256);
            if (id == dp[0])
            {
                id = (id >= 0xff) ? 0xfe : id + 1;
            }
            dp[0] = (byte)id;
            return this.CreateDpCmd(dp);
        }

        /// <summary>
        /// 数据点类型异常
        /// </summary>
        /// <returns></returns>
        private string CreateErrDataType()
        {
            // dp[1] is the DP type byte (for example 0x01 for bool, 0x04 for enum). A DataItem
            // whose type is neither obj nor raw leaves only the id byte, so indexing here throws,
            // and CreateCmd catches and reports the exception.
            var dp = GetDpValue();
            var type = new Random().Next(0, 256);
            if (type == dp[1])
            {
                type = (type >= 0xff) ? 0xfe : type + 1;
            }
            dp[1] = (byte)type;
            return CreateDpCmd(dp);
        }

        /// <summary>
        /// 数据点的长度异常
        /// </summary>
        /// <returns></returns>
        private string CreateErrFuncLen()
        {
            // Bytes 2 and 3 of the DP hold its own value length; for bool, enum and value they are
            // the literal pairs 00 01 or 00 04 written by GetDpValue.
            var dp = GetDpValue();
            var validLen = Function.Byte2int(dp.Skip(2).Take(2).ToArray());
            var len = new Random().Next(0, 65536);
            if (len == validLen)
            {
                len = (len >= 0xffff) ? 0xfffe : len + 1;
            }
            // Only the first two bytes returned by Int2ByteArray are written back over the DP
            // length field; the actual value bytes stay as they were.
            var listLen = Function.Int2ByteArray(len);
            dp[2] = listLen[0];
            dp[3] = listLen[1];
            return CreateDpCmd(dp);
        }

        /// <summary>
        /// 功能号异常
        /// </summary>
        /// <returns></returns>
        private string CreateErrFuncCmd()
        {
            var dp = GetDpValue();
            // Draws from 2..255, so a random replacement is never 0 or 1. dp[4] is the first value
            // byte after the id, type and two length bytes, such as the 01/00 of a bool.
            var cmd = new Random().Next(2, 256);
            if (dp[4] == cmd)
            {
                cmd = (cmd >= 0xff) ? 0xfe : cmd + 1;
            }
            dp[4] = (byte)cmd;
            return CreateDpCmd(dp);
        }

        /// <summary>
        /// 校验和异常
        /// </summary>
        /// <returns></returns>
        private string CreateErrCheckSum()
        {
            var d = GetDpValue();
            var times = GetTimeData();
            var devs = GetDevData();
            var dataList = new List<byte>();
            dataList.AddRange(headBytes);
            dataList.Add(PortVer);
            dataList.AddRange(GetSeqNum());
            dataList.Add(GetCmd());
            dataList.AddRange(Function.Int2ByteArray(d.Length + times.Count + devs.Count));
            dataList.AddRange(times);
            dataList.AddRange(devs);
            dataList.AddRange(d);
            // The checksum is left out of dataList while the correct value is computed, so the
            // comparison uses the real sum. Because of the collision check, the appended byte can
            // never equal the real sum: 0xff moves down to 0xfe and any other value moves up by
            // one.
            var sumPort = new Random().Next(0, 256);
            if (sumPort == GetCheckSum(dataList))
            {
                sumPort = (sumPort >= 0xff) ? sumPort - 1 : sumPort + 1;
            }
            dataList.Add((byte)sumPort);
            return Function.ByteToHexStr(dataList.ToArray());
        }

        /// <summary>
        /// 中间添加随机数
        /// </summary>
        /// <returns></returns>
        private string CreateErrAddRandom()
        {
            var r = new Random();
            // Between 1 and 20 random bytes are inserted in the middle of the frame.
            var add = new byte[r.Next(1, 21)];
            r.NextBytes(add);
            var d = GetDpValue();
            var times = GetTimeData();
            var devs = GetDevData();
            var data = new List<byte>();
            data.AddRange(headBytes);
            data.Add(PortVer);
            data.AddRange(GetSeqNum());
            data.Add(GetCmd());
            data.AddRange(Function.Int2ByteArray(d.Length + times.Count + devs.Count));
            data.AddRange(times);
            data.AddRange(devs);
            data.AddRange(d);
            // Position lies between 1 and Count-2, so the first byte and the last DP byte stay in
            // place. Each byte is inserted at the same index, so the random bytes end up in
            // reverse order, which makes no difference because they are random.
            var pos = r.Next(1, data.Count - 1);
            add.ToList().ForEach(p => data.Insert(pos, p));
            // The checksum is taken after insertion, so it matches the enlarged frame, while the
            // length field still gives the original payload size.
            data.Add((byte)GetCheckSum(data));
            return Function.ByteToHexStr(data.ToArray());
        }

        /// <summary>
        /// A complete, correct frame followed by 1 to 20 random bytes. The two hex texts are joined
        /// with a single space rather than converted as one byte array.
        /// </summary>
        private string CreateErrAppendRandom()
        {
            var d = GetDpValue();
            var nom = CreateDpCmd(d);
            var r = new Random();
            var adda = new byte[r.Next(1, 21)];
            r.NextBytes(adda);
            var app = Function.ByteToHexStr(adda);
            return nom.Trim() + " " + app.Trim();
        }

        /// <summary>
        /// 前端添加随机数
        /// </summary>
        /// <returns></returns>
        private string CreateErrFrontAdd()
        {
            var d = GetDpValue();
            var times = GetTimeData();
            var devs = GetDevData();
            // Random bytes go before the header, and GetCheckSum below also sums them, so the
            // checksum covers the prefix as well.
            var r = new Random();
            var front = new byte[r.Next(1, 21)];
            r.NextBytes(front);
            var data = new List<byte>();
            data.AddRange(front);
            data.AddRange(headBytes);
            data.Add(PortVer);
            data.AddRange(GetSeqNum());
            data.Add(GetCmd());
            data.AddRange(Function.Int2ByteArray(d.Length + times.Count + devs.Count));
            data.AddRange(times);
            data.AddRange(devs);
            data.AddRange(d);
            data.Add((byte)GetCheckSum(data));
            return Function.ByteToHexStr(data.ToArray());
        }

        /// <summary>
        /// The frame text twice, separated by a space, with the final two characters removed from
        /// the second copy. Both copies come from one CreateDpCmd call, so they share one sequence
        /// number.
        /// </summary>
        private string CreateErrDouble()
        {
            var d = GetDpValue();
            var nom = CreateDpCmd(d).Trim();
            return nom + " " + nom.Substring(0, nom.Length - 2);
        }

        /// <summary>
        /// No frame structure at all: 256 to 499 random bytes. This is the only builder that does
        /// not call GetDpValue, so it works even when no DP is selected.
        /// </summary>
        private string CreateErrRandom256()
        {
            var r = new Random();
            var sendBytes = new byte[r.Next(256, 500)];
            r.NextBytes(sendBytes);
            return Function.ByteToHexStr(sendBytes);
        }

        private string CreateCorrectCmd()
        {
            var dp = GetDpValue();
            return CreateDpCmd(dp);
        }

        /// <summary>
        /// Plain byte sum modulo 256 over everything passed in, header included. Example: 55 AA 03
        /// sums to 0x55 + 0xAA + 0x03 = 258, and 258 % 256 = 2.
        /// </summary>
        private int GetCheckSum(List<byte> data)
        {
            var sum = 0;
            data.ForEach(p => sum += p);
            return sum % 256;
        }
        #endregion

        /// <summary>
        /// DP encoding: id byte, type byte, two length bytes, then the value. For bool, enum and
        /// value the value comes from the selected Property's FunctionCmd, so a Property must be
        /// selected. Example: id 1 with bool On gives 01 01 00 01 01.
        /// </summary>
        private byte[] GetDpValue()
        {
            var dataList = new List<byte>();
            dataList.Add((byte)DpModel.DpCmd.DataItem.Id);
            // A DataItem whose type is neither obj nor raw yields just the id byte.
            if (DpModel.DpCmd.DataItem.Type == "obj")
            {
                switch (DpModel.DpCmd.DataItem.Property.Type)
                {
                    case "bool":
                        dataList.Add(0x01);
                        dataList.Add(0);
                        dataList.Add(1);
                        foreach (var t in DpModel.Property.FunctionCmd)
                        {
                            dataList.Add(t);
                        }
                        break;
                    case "enum":
                        dataList.Add(0x04);
                        dataList.Add(0);
                        dataList.Add(1);
                        foreach (var t in DpModel.Property.FunctionCmd)
                        {
                            dataList.Add(t);
                        }
                        break;
                    case "value":
                        dataList.Add(0x02);
                        dataList.Add(0);
                        // The declared length is 4, which matches the big-endian FunctionCmd that
                        // TypeValue builds for each entry.
                        dataList.Add(4);
                        foreach (var t in DpModel.Property.FunctionCmd)
                        {
                            dataList.Add(t);
                        }
                        break;
                    case "bitmap":
                        dataList.Add(0x05);
                        dataList.Add(0);
                        dataList.Add(1);
                        // Only the first byte of the typed hex is used; an empty text box sends 0.
                        dataList.Add(string.IsNullOrEmpty(DpModel.TxtCmd) ? Convert.ToByte(0) : Function.HexStringToBytes(DpModel.TxtCmd)[0]);
                        break;
                    case "string":
                        dataList.Add(0x03);
                        // An empty text box sends the single character "0", which is the byte
                        // 0x30, not a zero byte. The length comes from the UTF-8 byte count, so
                        // multi-byte characters count as more than one.
                        var temp = string.IsNullOrEmpty(DpModel.TxtCmd) ? "0" : Convert.ToString(DpModel.TxtCmd);
                        var bb1 = System.Text.Encoding.UTF8.GetBytes(temp);
                        dataList.AddRange(Function.Int2ByteArray(bb1.Length));
                        dataList.AddRange(bb1);
                        break;
                }
            }
            else if (DpModel.DpCmd.DataItem.Type == "raw")
            {
                dataList.Add(0x00);
                // Whitespace is removed before the hex is parsed, so "0A 0B" gives 0A 0B. An empty
                // box sends one zero byte.
                var rawBytes = Function.HexStringToBytes(string.IsNullOrEmpty(DpModel.TxtCmd) ? "00" : Regex.Replace(DpModel.TxtCmd, @"\s", ""));
                dataList.AddRange(Function.Int2ByteArray(rawBytes.Length));
                dataList.AddRange(rawBytes);
            }
            return dataList.ToArray();
        }

        #region 添加删除操作命令行
        /// <summary>
        /// 添加异常命令行
        /// </summary>
        private void AddCmd()
        {
            // Nothing is queued until CreateCmd has produced a command. Repeated clicks add
            // duplicate entries, since nothing checks for an existing one.
            if (string.IsNullOrEmpty(DpModel.NewCmd))
            {
                return;
            }
            // The remark is the display name of the exception type selected at the time of adding,
            // which may differ from the type that produced NewCmd if the selection changed in
            // between.
            var m = new DpExceptionInfoModel
            {
                Cmd = DpModel.NewCmd,
                CmdRemarks = DpModel.ExceptionType.DisplayName
            };
            DpModel.ExceptionCmdList.Add(m);
        }

        /// <summary>
        /// 发送异常命令
        /// </summary>
        private void SendCmd()
        {
            if (DpModel.ExceptionCmdList.Count <= 0)
            {
                return;
            }
            var cmdList = new List<string>();
            // Copies only the command strings, in list order, so the receiver gets a list that
            // later edits to ExceptionCmdList do not change.
            DpModel.ExceptionCmdList.Cast<DpExceptionInfoModel>().ToList().ForEach(p => cmdList.Add(p.Cmd));
            Messenger.Default.Send(cmdList, ControlName + MessengerCmd.SendDpException);
        }
        /// <summary>
        /// 停止发送异常命令
        /// </summary>
        private void StopSend()
        {
            Messenger.Default.Send(false, ControlName + MessengerCmd.StopSendDpException);
        }

        /// <summary>
        /// 添加到Hex发送
        /// </summary>
        private void AddToHexSend()
        {
            if (DpModel.ExceptionCmdList.Count <= 0)
            {
                return;
            }
            // Sends the live ExceptionCmdList collection itself, so the receiver holds the same
            // instance that CleanCmd later clears.
            Messenger.Default.Send(DpModel.ExceptionCmdList, ControlName + MessengerCmd.SendDpExceptionToHexSend);
        }

        /// <summary>
        /// 清除异常命令行
        /// </summary>
        private void CleanCmd()
        {
            DpModel?.ExceptionCmdList?.Clear();
        }

        /// <summary>
        /// 发送单条命令
        /// </summary>
        private void SendSingleCmd()
        {
            if (string.IsNullOrEmpty(DpModel.NewCmd))
            {
                return;
            }
            // Sends the current NewCmd under the same token as SendCmd, so the receiver handles it
            // as a one-item batch without it being queued.
            var list = new List<string> { DpModel.NewCmd };
            Messenger.Default.Send(list, ControlName + MessengerCmd.SendDpException);
        }

        /// <summary>
        /// 设备ID修改事件
        /// </summary>
        private void ChangeDevId()
        {
            // Looks up the selected sub-device in the cache. An unknown id or one without DP data
            // leaves the DP pickers empty instead of showing the previous device's data points.
            if (DpModel.DevId == null)
            {
                return;
            }
            var subDev = dpCacheList.FirstOrDefault(p => p.SubId == DpModel.DevId.Key);
            if (subDev == null || subDev.DataPoint == null)
            {
                DpModel.DpCmdList.Clear();
                DpModel.DPCmdInfoList.Clear();
                DpModel.TxtCmd = "";
                return;
            }
            InitDpInfo(subDev.DataPoint);
        }


        #endregion

        #region 改变数据点类型
        private void SelectItemChanged()
        {
            // Resets to the combo-box editor and empties the value list first, so a null DpCmd
            // leaves nothing selectable.
            DpModel.IsValueComboBoxShow = true;
            DpModel.IsValueTextBoxShow = false;
            DpModel.PropertyList.Clear();
            if (DpModel.DpCmd == null)
            {
                return;
            }
            if (DpModel.DpCmd.DataItem.Type == "obj")
            {
                switch (DpModel.DpCmd.DataItem.Property.Type)
                {
                    case "bool":
                        TypeBool();
                        break;
                    case "enum":
                        TypeEnum();
                        break;
                    case "value":
                        TypeValue();
                        break;
                    case "bitmap":
                        // bitmap, string and raw values are typed into a text box; GetDpValue
                        // reads DpModel.TxtCmd for them instead of Property.
                        DpModel.IsValueComboBoxShow = false;
                        DpModel.IsValueTextBoxShow = true;
                        TypeLabel();
                        break;
                    case "string":
                        DpModel.IsValueComboBoxShow = false;
                        DpModel.IsValueTextBoxShow = true;
                        TypeString();
                        break;
                }
            }
            else if (DpModel.DpCmd.DataItem.Type == "raw")
            {
                DpModel.IsValueComboBoxShow = false;
                DpModel.IsValueTextBoxShow = true;
                TypeRaw();
            }
        }

        /// <summary>
        /// Two fixed entries: On (key 0, byte 0x01) and Off (key 1, byte 0x00). On is selected by
        /// default.
        /// </summary>
        private void TypeBool()
        {
            var key = 0;
            var mOn = new ComboboxInfoModel_DP { Key = key++, Text = "On", FunctionCmd = new byte[] { 0x01 } };
            var mOff = new ComboboxInfoModel_DP { Key = key, Text = "Off", FunctionCmd = new byte[] { 0x00 } };
            DpModel.PropertyList.Add(mOn);
            DpModel.PropertyList.Add(mOff);
            DpModel.Property = DpModel.PropertyList[0];
        }

        private void TypeValue()
        {
            var key = 0;
            if (DpModel.DpCmd.DataItem.Property == null)
            {
                return;
            }
            // One entry per step from Min to Max inclusive. Example: Min 0, Max 10, Step 5 gives
            // 0, 5 and 10 with keys 0, 1 and 2.
            for (var i = DpModel.DpCmd.DataItem.Property.Min; i <= DpModel.DpCmd.DataItem.Property.Max; i += DpModel.DpCmd.DataItem.Property.Step)
            {
                var m = new ComboboxInfoModel_DP { Key = key++, Text = $"{i}{DpModel.DpCmd.DataItem.Property.Unit}", FunctionCmd = BitConverter.GetBytes(i) };
                // BitConverter follows machine byte order; on a little-endian machine reversing
                // gives high byte first, so a 32-bit 300 becomes 00 00 01 2C.
                System.Array.Reverse(m.FunctionCmd);
                DpModel.PropertyList.Add(m);
            }
            if (DpModel.PropertyList.Count > 0)
            {
                DpModel.Property = DpModel.PropertyList[0];
            }
        }

        private void TypeEnum()
        {
            if (DpModel.DpCmd.DataItem.Property?.Range == null)
            {
                return;
            }
            var key = 0;
            byte i = 0;
            // Each enum label is encoded as its position in Range: the first label is 0x00, the
            // second 0x01, and so on.
            foreach (var t in DpModel.DpCmd.DataItem.Property.Range)
            {
                var m = new ComboboxInfoModel_DP { Key = key++, Text = t, FunctionCmd = new[] { i } };
                DpModel.PropertyList.Add(m);
                i++;
            }
            DpModel.Property = DpModel.PropertyList[0];
        }

        private void TypeLabel()
        {

        }

        /// <summary>
        /// The single entry only mirrors the text box content at selection time; GetDpValue encodes
        /// DpModel.TxtCmd directly.
        /// </summary>
        private void TypeString()
        {
            if (DpModel.DpCmd.DataItem == null)
            {
                return;
            }
            var key = 0;
            var m = new ComboboxInfoModel_DP { Key = key++, Text = DpModel.TxtCmd };
            DpModel.PropertyList.Add(m);
        }

        private void TypeRaw()
        {
            if (DpModel.DpCmd.DataItem == null)
            {
                return;
            }
            int key = 0;
            var m = new ComboboxInfoModel_DP { Key = key++, Text = DpModel.TxtCmd };
            DpModel.PropertyList.Add(m);
        }

        #endregion

        #region 数据点上下行设置

        private void InitReportType()
        {
            // Keeps the current choice by key when the list is rebuilt, for example after a
            // language change, and falls back to the first entry when the key is no longer found.
            // InitExceptionType and InitReportMethod follow the same pattern.
            var type = DpModel.ReportType?.Key ?? ReportModel.AsyncModel;
            DpModel.ReportTypeList = GetReportTypeList();
            DpModel.ReportType = DpModel.ReportTypeList.FirstOrDefault(p => p.Key == type) ?? DpModel.ReportTypeList[0];
        }

        #endregion

        #region 初始化
        /// <summary>
        /// 初始化数据点信息
        /// </summary>
        private void InitDpInfo(DpModel model)
        {
            // Pickers and text are cleared first, so a null model leaves an empty DP list rather
            // than stale entries.
            DpModel.DpCmdList.Clear();
            DpModel.DPCmdInfoList.Clear();
            DpModel.TxtCmd = "";
            // Works on a clone, so later changes here never alter the model held by the sender.
            var dp = model != null ? Function.Clone(model) : null;
            if (dp == null)
            {
                CommonPara.Log.Info("装载异常测试控件数据时，数据为空");
                return;
            }
            // Only data points whose Mode is DpAll or DpOnlyReport are offered.
            var cmds = dp.Dp_Data?.Where(p => p.Mode == CommonPara.DpAll || p.Mode == CommonPara.DpOnlyReport).ToList();
            var i = 0;
            cmds?.ForEach(p =>
            {
                var m = new ComboboxInfoModel_DP { Key = i, Text = p.Name, DataItem = p };
                DpModel.DpCmdList.Add(m);
                i++;
            });
            if (DpModel.DpCmdList.Count > 0)
            {
                // Selects the first DP and rebuilds its value list right away, so GetDpValue has a
                // Property to read.
                DpModel.DpCmd = DpModel.DpCmdList[0];
                SelectItemChanged();
            }
        }

        /// <summary>
        /// 初始化子设备ID列表
        /// </summary>
        /// <param name="model"></param>
        private void InitDevIdList(SubDevTempDpModel model)
        {
            // A known sub-device only gets its data points replaced. A new one is put at the front
            // of both the id list and the cache. The selected device's old product key is passed
            // on so the DP list is reloaded only when it changed.
            var dev = dpCacheList.FirstOrDefault(p => p.SubId == model.SubId);
            // Read before the cache changes, so it reflects the product key of the previously
            // selected device.
            var key = DpModel.DevId?.Key ?? "";
            var prdKey = dpCacheList.FirstOrDefault(p => p.SubId == key)?.DataPoint?.Pro_Key ?? "";//记录旧的PrdKey

            if (dev != null)
            {//存在
                // The cached copy is replaced, not merged, and a null DataPoint clears it.
                dev.DataPoint = model.DataPoint != null ? Function.Clone(model.DataPoint) : null;
            }
            else
            {//不存在
                var temp = new SubDevTempDpModel()
                {
                    SubId = model.SubId,
                    DataPoint = model.DataPoint != null ? Function.Clone(model.DataPoint) : null
                };
                DpModel.DevIdList.Insert(0, new ComboBoxInfoModel<string>()
                {
                    Key = model.SubId,
                    DisplayName = model.SubId
                });
                dpCacheList.Insert(0, temp);
            }
            // Passing null skips the list rebuild in InitSubDevIdList and reuses the product key
            // captured above.
            InitSubDevIdList(null, prdKey);
        }

        /// <summary>
        /// With a list, the cache and DevIdList are reset to at most their "0000" entry (kept only
        /// when it is first), then refilled with clones of the new sub-devices. With null, only the
        /// selection and reload checks run, using pid as the previous product key.
        /// </summary>
        private void InitSubDevIdList(List<SubDevTempDpModel> list, string pid = "")
        {
            var key = DpModel.DevId?.Key ?? "";
            // With a list, the previous product key is read from the cache before it is cleared.
            var prdKey = list != null ? dpCacheList.FirstOrDefault(p => p.SubId == key)?.DataPoint?.Pro_Key ?? "" : pid;
            if (list != null)
            {
                if (dpCacheList.Count > 0)
                {
                    if (dpCacheList[0].SubId != "0000")
                    {
                        dpCacheList.Clear();
                    }
                    else if (dpCacheList.Count > 1)
                    {
                        dpCacheList.RemoveRange(1, dpCacheList.Count - 1);
                    }
                }
                if (DpModel.DevIdList.Count > 0)
                {
                    if (DpModel.DevIdList[0].Key != "0000")
                    {
                        DpModel.DevIdList.Clear();
                    }
                    else if (DpModel.DevIdList.Count > 1)
                    {
                        // Removes from the end so the remaining indexes stay valid, leaving only
                        // the "0000" entry at index 0.
                        for (var i = DpModel.DevIdList.Count - 1; i > 0; i--)
                        {
                            DpModel.DevIdList.RemoveAt(i);
                        }
                    }
                }
                list.ForEach(p =>
                {
                    DpModel.DevIdList.Add(new ComboBoxInfoModel<string>()
                    {
                        Key = p.SubId,
                        DisplayName = p.SubId
                    });
                    var temp = new SubDevTempDpModel()
                    {
                        SubId = p.SubId,
                        DataPoint = p.DataPoint != null ? Function.Clone(p.DataPoint) : null
                    };
                    dpCacheList.Add(temp);
                });
            }
            // Reselects the previously chosen id when it still exists, otherwise the first entry;
            // with no entries, the DP pickers are cleared.
            DpModel.DevId = DpModel.DevIdList.FirstOrDefault(p => p.Key == key) ?? (DpModel.DevIdList.Count > 0 ? DpModel.DevIdList[0] : null);
            if (DpModel.DevId == null)
            {
                this.InitDpInfo(null);
                return;
            }
            // A device other than "0000" with no cached DP data is replaced by the first entry in
            // the list.
            if (DpModel.DevId.Key != "0000" && dpCacheList.FindIndex(p => p.SubId == DpModel.DevId.Key && p.DataPoint != null) == -1)
            {
                DpModel.DevId = DpModel.DevIdList[0];
            }
            // Reloads the DP pickers only when no cache entry for the selected id has DP data with
            // the same product key as before, so the current DP choice survives refreshes that
            // keep the product. Example: previous key "A" and the selected device still has "A",
            // so there is no reload.
            if (dpCacheList.FindIndex(p => p.SubId == DpModel.DevId.Key && p.DataPoint != null && p.DataPoint.Pro_Key == prdKey) == -1)
            {
                InitDpInfo(dpCacheList.First(p => p.SubId == DpModel.DevId.Key).DataPoint);
            }
        }
        /// <summary>
        /// Both "_Dev" registrations share a token; MvvmLight delivers each message by its type, so
        /// a single SubDevTempDpModel updates one device and a List replaces the whole set.
        /// </summary>
        public void Register()
        {
            Messenger.Default.Register<DpModel>(this, ControlName, (msg) =>
            {
                InitDpInfo(msg);
            });

            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, msg =>
            {
                ChangeLanguage(msg);
            });
            Messenger.Default.Register<SubDevTempDpModel>(this, ControlName + "_Dev", (msg) =>
            {
                InitDevIdList(msg);
            });
            Messenger.Default.Register<List<SubDevTempDpModel>>(this, ControlName + "_Dev", (msg) =>
            {

                InitSubDevIdList(msg);
            });
        }
        /// <summary>
        /// Rebuilding the three lists refreshes their display texts while keeping the selected
        /// keys; the base class then updates the rest of DpModel.
        /// </summary>
        private void ChangeLanguage(LanguageType type)
        {
            InitReportType();
            InitExceptionType();
            InitReportMethod();
            base.ChangeLanguage(DpModel);
        }
        /// <summary>
        /// 异常类型信息
        /// </summary>
        private void InitExceptionType()
        {
            var type = DpModel.ExceptionType?.Key ?? ExceptionType.None;
            DpModel.ExceptionTypeList = GetExceptionTypeListList();
            DpModel.ExceptionType = DpModel.ExceptionTypeList.FirstOrDefault(p => p.Key == type) ?? DpModel.ExceptionTypeList[0];
        }
        /// <summary>
        /// 初始化上下行方式
        /// </summary>
        private void InitReportMethod()
        {
            var type = DpModel.ReportMethod?.Key ?? ReportMode.Active;
            DpModel.ReportMethodList = GetReportMethodList();
            DpModel.ReportMethod = DpModel.ReportMethodList.FirstOrDefault(p => p.Key == type) ?? DpModel.ReportMethodList[0];
        }
        #endregion

        #region card
        public RelayCommand CreateCommand
        {
            // When the backing field is unset, each read creates a new RelayCommand and does not
            // store it; the same pattern applies to every command property below.
            get { return _createCommand ?? (new RelayCommand(CreateCmd)); }
            set { _createCommand = value; }
        }

        public RelayCommand AddCommand
        {
            get { return _addCommand ?? (new RelayCommand(AddCmd)); }
            set { _addCommand = value; }
        }
        public RelayCommand SendCommand
        {
            get { return _sendCommand ?? (new RelayCommand(SendCmd)); }
            set { _sendCommand = value; }
        }

        public RelayCommand StopCommand
        {
            get { return _stopCommand ?? (new RelayCommand(StopSend)); }
            set { _stopCommand = value; }
        }
        public RelayCommand HexSendCommand
        {
            get { return _hexSendCommand ?? (new RelayCommand(AddToHexSend)); }
            set { _hexSendCommand = value; }
        }

        public RelayCommand CleanCommand
        {
            get { return _cleanCommand ?? (new RelayCommand(CleanCmd)); }
            set { _cleanCommand = value; }
        }
        public RelayCommand SelectItemChangedCommand
        {
            get { return _selectItemChangedCommand ?? (new RelayCommand(SelectItemChanged)); }
            set { _selectItemChangedCommand = value; }
        }

        public RelayCommand OneSendCommand
        {
            get { return _oneSendCommand ?? (new RelayCommand(SendSingleCmd)); }
            set { _oneSendCommand = value; }
        }

        public RelayCommand DevIdChangedCommand
        {
            get { return _devIdChangedCommand ?? (new RelayCommand(ChangeDevId)); }
            set { _devIdChangedCommand = value; }
        }
        private DpExceptionModel _dpModel;

        public DpExceptionModel DpModel
        {
            get { return _dpModel; }
            // Raising the change lets bindings switch to a newly assigned model object.
            set { _dpModel = value; RaisePropertyChanged(() => DpModel); }
        }

        private RelayCommand _createCommand;

        private RelayCommand _addCommand;

        private RelayCommand _sendCommand;

        private RelayCommand _stopCommand;

        private RelayCommand _hexSendCommand;

        private RelayCommand _cleanCommand;

        private RelayCommand _selectItemChangedCommand;

        private RelayCommand _oneSendCommand;

        private RelayCommand _devIdChangedCommand;
        #endregion
    }


}
