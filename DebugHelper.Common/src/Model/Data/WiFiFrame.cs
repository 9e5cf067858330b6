using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.Common.Model.Data
{
    /// <summary>
    /// Fields are ordered by FieldIndex; Data is as long as DataLength says, for example 0x0003
    /// gives 3 bytes.
    /// </summary>
    public class WiFiFrame
    {
        /// <summary>
        /// 帧头
        /// </summary>
        [FrameFormat(FieldIndex = 0, FieldType = FrameFieldType.Func, Length = 2)]
        public byte[] Header { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        [FrameFormat(FieldIndex = 1, Length = 1)]
        public byte[] Version { get; set; }

        /// <summary>
        /// 命令
        /// </summary>
        [FrameFormat(FieldIndex = 3, Length = 1)]
        public byte[] CMD { get; set; }

        /// <summary>
        /// 数据长度
        /// </summary>
        [FrameFormat(FieldIndex = 4, Length = 2)]
        public byte[] DataLength { get; set; }

        /// <summary>
        /// 帧数据
        /// </summary>
        [FrameFormat(FieldIndex = 5, LengthBy = "DataLength")]
        public byte[] Data { get; set; }

        /// <summary>
        /// 校验位
        /// </summary>
        [FrameFormat(FieldIndex = 6, FieldType = FrameFieldType.CheckSum, Length = 1)]
        public byte[] CheckBit { get { return CalculCheck(); } }

        /// <summary>
        /// 计算校验位
        /// </summary>
        /// <returns></returns>
        protected virtual byte[] CalculCheck()
        {
            // The checksum is a one-byte sum over the bytes converted with FrameFieldType.Len.
            var frame = this.ConvertFrameToBytes(FrameFieldType.Len);
            var res = CommunicationHelper.Sumcheck(frame.ToArray(), frame.Count);

            return new byte[] { res };
        }

        /// <summary>
        /// 获取要接收的数据长度
        /// </summary>
        /// <returns></returns>
        public int GetReceiveLen()
        {
            // Gives the length of the bytes converted with FrameFieldType.All; it matches
            // GetReceiveData().Length.
            return this.ConvertFrameToBytes(FrameFieldType.All).Count;
        }

        /// <summary>
        /// 获取接收帧的数组
        /// </summary>
        public byte[] GetReceiveData()
        {
            return this.ConvertFrameToBytes(FrameFieldType.All).ToArray();
        }

    }
}
