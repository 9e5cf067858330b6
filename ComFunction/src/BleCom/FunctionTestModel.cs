using Newtonsoft.Json;

namespace ComFunction.BleCom
{
    /// <summary>
    /// 指示灯控制----请求
    /// </summary>
    public class TestLedReq
    {
        /// <summary>
        /// LED灯类型
        /// </summary>
        public enum LedStateType
        {
            /// <summary>
            /// 所有LED常量
            /// </summary>
            AllBright = 0x00,

            /// <summary>
            /// 所有LED不亮
            /// </summary>
            AllExtinguish = 0x01,

            /// <summary>
            /// 所有LED 自动闪烁
            /// </summary>
            Twinkle = 0x02
        }
    }

    /// <summary>
    /// 继电器控制----请求
    /// </summary>
    public class TestRelayReq
    {
        /// <summary>
        /// 继电器动作类型
        /// </summary>
        public enum RelayActionType
        {
            /// <summary>
            /// 所有继电器吸合
            /// </summary>
            AllOn = 0x00,

            /// <summary>
            /// 所有继电器断开
            /// </summary>
            AllOff = 0x01,

            /// <summary>
            /// 所有继电器自动循环动作
            /// </summary>
            Twinkle = 0x02
        }
    }

    /// <summary>
    /// 按键监测----应答
    /// </summary>
    public class TestKeyRsp
    {
        /// <summary>
        /// Identifies which key was pressed, read from "keyID" in each frame during key monitoring.
        /// </summary>
        [JsonProperty(PropertyName = "keyID")]
        public int KeyId { get; set; }
    }

    /// <summary>
    /// 开关检测类传感器自检----请求
    /// </summary>
    public class TestSwitchingSensorReq
    {
        /// <summary>
        /// 传感器类型
        /// </summary>
        public enum SwitchingSensorType
        {
            /// <summary>
            /// 门磁
            /// </summary>
            DoorMagnetism = 0x00,

            /// <summary>
            /// 红外
            /// </summary>
            Infrared = 0x01,

            /// <summary>
            /// 光敏
            /// </summary>
            Photosensitive = 0x02,

            /// <summary>
            /// 烟雾
            /// </summary>
            Smoke = 0x03,

            /// <summary>
            /// 气感
            /// </summary>
            Gas = 0x04,

            /// <summary>
            /// 水浸
            /// </summary>
            WaterImmersion = 0x05
        }
    }

    /// <summary>
    /// 仿真类传感器自检----请求
    /// </summary>
    public class TestSimulationSensorReq
    {
        /// <summary>
        /// 传感器类型
        /// </summary>
        public enum SimulationSensorType
        {
            /// <summary>
            /// 电量
            /// </summary>
            DoorMagnetism = 0x00
        }
    }

    /// <summary>
    /// 仿真类传感器自检----回应
    /// </summary>
    public class TestSimulationSensorRsp
    {
        /// <summary>
        /// 电压值S1值
        /// </summary>
        [JsonProperty(PropertyName = "S1")]
        public int S1 { get; set; }

        /// <summary>
        /// 电压值S2值
        /// </summary>
        [JsonProperty(PropertyName = "S2")]
        public int S2 { get; set; }
    }

    /// <summary>
    /// 电机测试----请求
    /// </summary>
    public class TestElectricMachineryReq
    {
        /// <summary>
        /// 电机动作类型
        /// </summary>
        public enum RelayActionType
        {
            /// <summary>
            /// 正转
            /// </summary>
            PositiveRotation = 0x00,

            /// <summary>
            /// 反转
            /// </summary>
            Reversal = 0x01,

            /// <summary>
            /// 停止
            /// </summary>
            Stop = 0x02,

            /// <summary>
            /// 循环
            /// </summary>
            Repeated = 0x03
        }
    }

    /// <summary>
    /// 电量计校准数据写入----请求
    /// </summary>
    public class SetElectricQuantityCalibrationReq
    {
        /// <summary>
        /// Carries no JsonProperty attribute, so a JSON serializer would use the property name
        /// "Ref" as it stands.
        /// </summary>
        public byte[] Ref { get; set; }
    }

    /// <summary>
    /// 混光灯测试----请求
    /// </summary>
    public class TestColorMixingLampReq
    {
        /// <summary>
        /// 红色数值
        /// </summary>
        public byte R { get; set; }

        /// <summary>
        /// 绿色数值
        /// </summary>
        public byte G { get; set; }

        /// <summary>
        /// 蓝色数值
        /// </summary>
        public byte B { get; set; }

        /// <summary>
        /// 亮度数值
        /// </summary>
        public byte Brightness { get; set; }

        /// <summary>
        /// 色温数值
        /// </summary>
        public byte ColorTemperature { get; set; }
    }

    /// <summary>
    /// mvd产测-写入sn序列号----请求
    /// </summary>
    public class SetSnValueReq
    {
        /// <summary>
        /// sn序列号
        /// </summary>
        [JsonProperty(PropertyName = "sn")]
        public string Sn { get; set; }
    }

    /// <summary>
    /// mvd产测-获取sn序列号----应答
    /// </summary>
    public class GetSnValueRsp
    {
        /// <summary>
        /// sn序列号
        /// </summary>
        [JsonProperty(PropertyName = "sn")]
        public string Sn { get; set; }
    }
}
