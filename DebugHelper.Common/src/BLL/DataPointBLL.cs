/*
 * Converts data-point payloads between bytes and readable values. GetDpShowText walks a buffer of
 * concatenated records (id byte, type byte, two-byte length with the high byte first, then value),
 * builds display text for each record and writes the decoded value into the matching
 * DpDataItem.CurrentVal. GetObjDpValue does the reverse, encoding an item's CurrentVal into the
 * same record layout, so values stored by the parser can be sent back. Type codes 0 to 5 stand for
 * raw, bool, value, string, enum and bitmap.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using System;
using System.Linq;
using System.Text;

namespace DebugHelper.Common.BLL
{
    public class DataPointBLL
    {
        /// <summary>
        /// 解析DP数据
        /// </summary>
        /// <param name="dpByte"></param>
        /// <param name="dpList"></param>
        /// <param name="isCorrect"></param>
        /// <returns></returns>
        public string GetDpShowText(byte[] dpByte, DpModel dpList, ref bool isCorrect)
        {
            isCorrect = false;
            if (dpByte == null || dpByte.Length < 0)
            {
                return SingletonInfo.GetInstance().globalresdic["DpDataNull"].ToString();
            }
            StringBuilder strb = new StringBuilder();
            try
            {
                // i advances by each record's length, not by a fixed step; an empty buffer skips
                // the loop and returns empty text with isCorrect true.
                for (int i = 0; i < dpByte.Length;)
                {
                    int pos = -1;
                    strb.Append("dpid: " + dpByte[i] + "\r\n");
                    strb.Append("name: " + GetDpInfo(dpByte[i], dpList, ref pos) + "\r\n");
                    string value;
                    // Example: bytes 01 01 00 01 01 read as dpid 1, type bool, length 1, value On,
                    // and i then moves from 0 to 5.
                    switch (dpByte[i + 1])
                    {
                        case 0:
                            strb.Append("type: raw\r\n");
                            // The two length bytes are swapped before BitConverter.ToInt16, which
                            // reads them as a big-endian length on a little-endian host.
                            value = Function.ByteToHexStr(dpByte.Skip(i + 4).Take(BitConverter.ToInt16(new byte[] { dpByte[i + 3], dpByte[i + 2] }, 0)).ToArray());
                            strb.Append("value: " + value);
                            break;
                        case 1:
                            strb.Append("type: bool\r\n");
                            strb.Append("value: " + GetBoolValue(dpByte[i + 4]));
                            // The stored value is the raw number ("0" or "1"), not the On/Off
                            // text, so GetObjDpValue can parse it back with int.Parse.
                            value = dpByte[i + 4].ToString("d");
                            break;
                        case 2:
                            strb.Append("type: value\r\n");
                            // Four value bytes are reversed, giving a big-endian signed 32-bit
                            // integer; this branch ignores the length field.
                            int v1 = BitConverter.ToInt32(new byte[] { dpByte[i + 7], dpByte[i + 6], dpByte[i + 5], dpByte[i + 4] }, 0);
                            value = v1.ToString();
                            strb.Append("value: " + value);
                            break;
                        case 3:
                            strb.Append("type: string\r\n");
                            value = Encoding.UTF8.GetString(dpByte.Skip(i + 4).Take(BitConverter.ToInt16(new byte[] { dpByte[i + 3], dpByte[i + 2] }, 0)).ToArray());
                            strb.Append("value: " + value);
                            break;
                        case 4:
                            strb.Append("type: enum\r\n");
                            // CurrentVal receives the enum index, while the display shows the
                            // Range name from GetEnumValue.
                            value = dpByte[i + 4].ToString();
                            strb.Append("value: " + GetEnumValue(dpByte[i], dpByte[i + 4], dpList));
                            break;
                        case 5:
                            strb.Append("type: bitmap\r\n");
                            value = Function.ByteToHexStr(dpByte.Skip(i + 4).Take(BitConverter.ToInt16(new byte[] { dpByte[i + 3], dpByte[i + 2] }, 0)).ToArray());
                            strb.Append("value: " + value);
                            break;
                        default:
                            // Returns immediately with the offset of the bad record; text built so
                            // far is discarded and CurrentVal updates already made stay.
                            return $"{SingletonInfo.GetInstance().globalresdic["DpDataError"].ToString()}: {i}";
                    }
                    // pos is -1 when the id is not in dpList, so unknown data points are shown but
                    // not stored.
                    if (pos != -1)
                    {
                        dpList.Dp_Data[pos].CurrentVal = value;
                    }
                    i += 4 + BitConverter.ToInt16(new byte[] { dpByte[i + 3], dpByte[i + 2] }, 0);
                    if (i < dpByte.Length)
                    {
                        strb.Append("\r\n\r\n");
                    }
                }
                isCorrect = true;
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error("解析DP数据错误：" + ex);
                strb.Clear();
                strb.Append($"{SingletonInfo.GetInstance().globalresdic["DpDataAnalysisException"].ToString()}" + ex.Message);
            }
            return strb.ToString();
        }

        /// <summary>
        /// 对象数据:DP点
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public byte[] GetObjDpValue(DpDataItem item)
        {
            if (item == null) return null;
            var result = new System.Collections.Generic.List<byte>();
            result.Add((byte)item.Id);
            var type = item.Property.Type;
            //涂鸦的dp数据点序列化及反序列化
            switch (type)
            {
                case "bool"://bool
                    {
                        result.Add(0x01);
                        result.Add(0x00);
                        result.Add(0x01);
                        // A non-numeric CurrentVal makes int.Parse throw; the value is cast to a
                        // single byte.
                        result.Add((byte)(string.IsNullOrEmpty(item.CurrentVal) ? 0 : int.Parse(item.CurrentVal)));
                        break;
                    }
                case "value"://值
                    {
                        result.Add(2);
                        result.Add(0);
                        result.Add(4);
                        result.AddRange(string.IsNullOrEmpty(item.CurrentVal) ? Function.Int32toByte(item.Property.Min) : Function.Int32toByte(int.Parse(item.CurrentVal)));
                        break;
                    }
                case "string":
                    {
                        result.Add(3);
                        var txtData = System.Text.Encoding.UTF8.GetBytes(string.IsNullOrEmpty(item.CurrentVal) ? "0" : item.CurrentVal);
                        result.AddRange(Function.Int2ByteArray(txtData.Length));
                        result.AddRange(txtData);
                        break;
                    }
                case "enum":
                    {
                        result.Add(4);
                        result.Add(0);
                        result.Add(1);
                        result.Add((byte)(string.IsNullOrEmpty(item.CurrentVal) ? 0 : int.Parse(item.CurrentVal)));
                        break;
                    }
                case "bitmap":
                    {
                        result.Add(5);
                        var txtData = Function.HexStringToBytes(string.IsNullOrEmpty(item.CurrentVal) ? "00" : item.CurrentVal);
                        result.AddRange(Function.Int2ByteArray(txtData.Length));
                        result.AddRange(txtData);
                        break;
                    }
                default:
                    break;
            }

            // An unrecognised type adds only the id byte, so the method returns null rather than a
            // record with no type.
            return result.Count <= 1 ? null : result.ToArray();
        }

        #region PrivateFunc
        /// <summary>
        /// Gives the item's list index through index, or -1 when dpList, its data or the id is
        /// missing.
        /// </summary>
        private string GetDpInfo(int id, DpModel dpList, ref int index)
        {
            DpDataItem item = dpList?.Dp_Data?.FirstOrDefault(p => p.Id == id);
            if (item == null)
            {
                index = -1;
                return $"{SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString()}";
            }
            index = dpList.Dp_Data.IndexOf(item);
            return item.Name;
        }

        private string GetBoolValue(int id)
        {
            string boolStr = "";
            if (id == 0)
            {
                boolStr = "Off";
            }
            else if (id == 1)
            {
                boolStr = "On";

            }
            else
            {
                boolStr = SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
            }
            return boolStr;
        }

        /// <summary>
        /// vId is used as a zero-based index into Range; with three names, vId 2 gives the third
        /// name and vId 3 falls back to "3".
        /// </summary>
        private string GetEnumValue(int dId, int vId, DpModel dpList)
        {
            DpDataItem item = dpList?.Dp_Data?.FirstOrDefault(p => p.Id == dId);
            if (item?.Property?.Range?.Count >= (vId + 1))
            {
                return item.Property.Range[vId];
            }
            else
            {
                return vId.ToString();
            }
        }
        #endregion
    }
}
