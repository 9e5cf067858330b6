/*
 * Calibration payload held as a raw byte array, with no JSON mapping.
 */
namespace ComFunction.WiFiCom
{
    public class SetElectricQuantityCalibrationReq
    {
        /// <summary>
        /// 校准数据
        /// </summary>
        public byte[] Ref { get; set; }
    }
}
