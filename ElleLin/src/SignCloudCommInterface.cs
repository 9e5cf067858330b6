/*
 * Defines the JSON data contracts exchanged with a production cloud service. Request types derive
 * from BaseRequest and response types derive from BaseResponse. Many responses add a result field
 * typed to what that endpoint returns. Both base classes serialize the runtime object with
 * Newtonsoft.Json, so public field names become the JSON keys and fields of derived classes are
 * included. Several requests pre-set string fields to empty strings and nested objects or lists to
 * new instances, so those keys serialize with non-null values even when the caller leaves them
 * unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace ElleLin
{
    /// <summary>
    /// Request类
    /// </summary>
    public class BaseRequest
    {
        /// <summary>
        /// SerializeObject(this) writes the runtime type, so every public field of the derived
        /// request is included under its exact name. Passing true gives indented output. Any
        /// serialization exception is swallowed and "" is returned instead.
        /// </summary>
        public string ToJsonString(bool JsonFormat = false)
        {
            try
            {
                if (JsonFormat == true)
                {
                    return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
                }
                else
                {
                    return JsonConvert.SerializeObject(this);
                }
            }
            catch
            {
                return "";
            }

        }
    }
    /// <summary>
    /// Response类
    /// </summary>
    public class BaseResponse
    {
        //是否成功
        public bool success = false;

        //错误信息
        public string errorMsg;

        //错误代码
        public string errorCode;

        //操作结果
        public string status;

        public long t;

        /// <summary>
        /// Works like BaseRequest.ToJsonString but for responses. The shared success, errorMsg,
        /// errorCode and status fields are written together with the derived response's own fields.
        /// The same "" result is returned on any exception.
        /// </summary>
        public string ToJsonString(bool JsonFormat = false)
        {
            try
            {
                if (JsonFormat == true)
                {
                    return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
                }
                else
                {
                    return JsonConvert.SerializeObject(this);
                }
            }
            catch
            {
                return "";
            }
        }
    }

    #region 验证TokenId获取接口：GetTokenInfo
    /// <summary>
    /// 获取TokenId接口输入参数
    /// </summary>
    public class GetTokenInfoReqParas : BaseRequest
    {
        /// <summary>
        /// Fields without initializers serialize as JSON null when left unset, because Newtonsoft
        /// includes null values by default.
        /// </summary>
        public string tokenId;
        public string type;
        public string sftVersion;
        public string softwareName;
        /// <summary>
        /// Declaring this constructor removes the implicit parameterless one. The empty constructor
        /// below keeps object-initializer creation possible.
        /// </summary>
        public GetTokenInfoReqParas(string _tokenId, string _type, string _sftVersion, string _softwareName)
        {
            tokenId = _tokenId;
            type = _type;
            sftVersion = _sftVersion;
            softwareName = _softwareName;
        }
        public GetTokenInfoReqParas()
        { }
    }

    /// <summary>
    /// 获取TokenId接口返回参数
    /// </summary>
    public class GetTokenInfoRspParas : BaseResponse
    {
        /// <summary>
        /// Stays null when the response JSON omits result or sets it to null, so it needs a check
        /// before dereferencing. The same holds for the other result fields in this file that have
        /// no initializer.
        /// </summary>
        public TokenInfo result;
    }

    //验证TokenId信息
    public class TokenInfo
    {
        /// <summary>
        /// Fields map one-to-one to the keys of the result object. Numeric and boolean keys missing
        /// from the JSON keep their defaults of 0 and false, so a missing key cannot be told apart
        /// from a real zero or false.
        /// </summary>
        public int amount;
        public long effectiveTime;
        public int expires;
        public string id;
        public string productionId;
        public Boolean test;
        public int usedAmount;
        public string wifiHotspotName;
        public string wifiPassword;
        public string desc;
        public string manufacturer;
        public string productKey;
        public string fingerprint;
        public string firmwareVersion;
        public int firmwareType;
        public Boolean gpioTest;
        public Boolean wifiTest;
        public string baselineVersion;
        // 是否刷用户去信息 true-刷 false-不刷
        public bool refreshUserarea;
        // 用户区固件MD5
        public string userareaFirmwareMd5;
        // 用户区固件URL
        public string userareaFirmwareUrl;
        // 是否开启固件配置标识 true-开启 false-不开启
        public bool supportFirmwareConfig;
        // 固件配置文件MD5
        public string firmwareConfigMd5;
        // 固件配置文件URL
        public string firmwareConfigUrl;
        public string snPrefix;
        public string firmwareChip;
        public string firmwareProtocolType;
        public string productionFirmwareMd5;
        public string productionFirmwareUrl;
        public string productionSubFirmwareUrl;
        public string productionSubFirmwareMd5;
        public string moduleModelChip;
        public string productId;
        public string type;
        public string firmwareKey;
        public string macRule;
        public Boolean oem;
        public string countryCode;
    }
    #endregion

    #region 获取激活码接口：Auth V3
    /// <summary>
    /// 获取激活码接口输入参数
    /// </summary>
    public class AuthReqParas : BaseRequest
    {
        /// <summary>
        /// Has no constructor, so callers fill it with an object initializer. Any field left unset
        /// is sent as null.
        /// </summary>
        public string id;
        public string muid;
        public string tokenId;
        public string type;
        public string sftVersion;
        public string sn;
        public string mac;
    }

    /// <summary>
    /// 获取激活码接口返回参数
    /// </summary>
    public class AuthRspParas : BaseResponse
    {
        public AuthResult result;
    }

    /// <summary>
    /// 获取激活码接口返回参数
    /// </summary>
    public class AuthResult
    {
        /// <summary>
        /// totalAmount and usedAmount are strings here, whereas TokenInfo declares amount and
        /// usedAmount as int.
        /// </summary>
        public string id;
        public string accessKey;
        public string totalAmount;
        public string usedAmount;
        public string wifiHotspotName;
        public string wifiPassword;
        public string mac;
    }
    #endregion

    /// <summary>
    /// 获取激活码接口输入参数
    /// </summary>
    public class AuthReqParasV2 : BaseRequest
    {
        /// <summary>
        /// Differs from AuthReqParas in its key set. It sends hid instead of id and muid, and adds
        /// softwareName and macPrefix.
        /// </summary>
        public string hid;
        public string tokenId;
        public string type;
        public string sftVersion;
        public string sn;
        public string softwareName;
        public string macPrefix;
        public string mac;
    }

    /// <summary>
    /// 获取激活码接口输入参数,二合一模组激活
    /// </summary>
    public class SecretChipAuthReqParas : BaseRequest
    {
        /// <summary>
        /// Repeats the fields of AuthReqParas and adds chipId, without inheriting from it. A change
        /// to one of these classes is not carried over to the other.
        /// </summary>
        public string id;
        public string muid;
        public string tokenId;
        public string type;
        public string sftVersion;
        public string sn;
        public string mac;
        public string chipId;
    }

    #region 同步生产参数接口：AuthValidate V4
    /// <summary>
    /// 同步生产参数接口输入参数
    /// </summary>
    public class AuthValidateReqParas : BaseRequest
    {
        public string id;
        public string muid;
        public string tokenId;
        public string accessKey;
        public string wifiHotspotName;
        public string wifiPassword;
        /// <summary>
        /// A bool, so when left unset it is sent as false rather than omitted.
        /// </summary>
        public bool test;
        public string productKey;
        public string fingerprint;
        public string firmwareVersion;
        public string baselineVersion;
        public string mode;
        public string type;
        public string sftVersion;//可通过SDK获取
        public string sn;
        public string softwareName;
    }

    /// <summary>
    /// 同步生产参数接口返回参数
    /// </summary>
    public class AuthValidateRspParas : BaseResponse
    {
        /// <summary>
        /// An int result, which is 0 when the JSON has no result key.
        /// </summary>
        public int result;
    }


    /// <summary>
    /// 获取激活码接口输入参数,二合一模组激活
    /// </summary>
    public class SecretChipAuthValidateReqParas : AuthValidateReqParas
    {
        /// <summary>
        /// Inherits every AuthValidateReqParas field, so its JSON holds all of those keys plus
        /// chipId and operationType.
        /// </summary>
        public string chipId;
        public string operationType;
    }
    #endregion

    /// <summary>
    /// 同步生产参数接口输入参数 V2
    /// </summary>
    public class AuthValidateReqParasV2 : BaseRequest
    {
        /// <summary>
        /// A standalone class. Compared with AuthValidateReqParas it has hid and mac instead of
        /// muid and softwareName, and it adds operationType.
        /// </summary>
        public string id;
        public string hid;
        public string tokenId;
        public string accessKey;
        public string wifiHotspotName;
        public string wifiPassword;
        public bool test;
        public string productKey;
        public string fingerprint;
        public string firmwareVersion;
        public string baselineVersion;
        public string mode;
        public string type;
        public string sftVersion;//可通过SDK获取
        public string sn;
        public string mac;
        public string operationType;
    }

    /// <summary>
    /// 同步生产参数接口输入参数
    /// </summary>
    public class AuthValidateReqParasV3 : BaseRequest
    {
        /// <summary>
        /// Holds the AuthValidateReqParas key set plus operationType. It matches
        /// SecretChipAuthValidateReqParas without chipId, but is declared separately.
        /// </summary>
        public string id;
        public string muid;
        public string tokenId;
        public string accessKey;
        public string wifiHotspotName;
        public string wifiPassword;
        public bool test;
        public string productKey;
        public string fingerprint;
        public string firmwareVersion;
        public string baselineVersion;
        public string mode;
        public string type;
        public string sftVersion;//可通过SDK获取
        public string sn;
        public string operationType;
        public string softwareName;
    }

    #region 设备认证上报接口：SpotTest
    /// <summary>
    /// 设备认证上报接口输入参数
    /// </summary>
    public class SpotTestReqParas : BaseRequest
    {
        /// <summary>
        /// Only these three keys are sent. SpotTestRspParas adds nothing, so the outcome is read
        /// from the BaseResponse fields alone.
        /// </summary>
        public string id;
        public string muid;
        public string accessKey;
    }

    /// <summary>
    /// 设备认证上报接口返回参数
    /// </summary>
    public class SpotTestRspParas : BaseResponse
    {
    }
    #endregion

    #region 获取PID生产信息
    /// <summary>
    /// 请求授权TokenVO
    /// </summary>
    public class DeviceAuthorizeVO
    {
        /// <summary>
        /// One of the five parts of ProdInfoResult. Its ints and long default to 0 when their keys
        /// are missing.
        /// </summary>
        public int phase;
        public int checkStatus;
        public string id;
        public string mac;
        public long packageTime;
    }

    /// <summary>
    /// 请求日志详细VO
    /// </summary>
    public class DeviceAuthorizeLogVO
    {
        public string hid;
        public string rssi;
        public long gmtModified;
        public string tokenId;
        public string firmwareInfo;
        public long activeTime;
        public int authStatus;
        public string authDepict;
        public long gmtCreate;
        public string uuid;
        public string sn;
        public int id;
        public int status;
        public string gpio;
        /// <summary>
        /// Initialized to "", so it stays "" when the key is missing. An explicit JSON null still
        /// sets it to null.
        /// </summary>
        public string countryCode = "";
    }

    /// <summary>
    /// DeviceAuthorizeApiTokenVO
    /// </summary>
    public class DeviceAuthorizeApiTokenVO
    {
        /// <summary>
        /// gpioTest and wifiTest are strings here, while TokenInfo declares fields of the same
        /// names as Boolean.
        /// </summary>
        public string gpioTest;
        public string snPrefix;
        public string manufacturer;
        public string wifiTest;
        public string id;
        public string productId;
        public string name;
    }

    /// <summary>
    /// 固件返回VO
    /// </summary>
    public class FirmwareVO
    {
        public string name;
        public string version;
        public string key;
    }

    /// <summary>
    /// Nearly every field is a string, even gmtModified, which is a long in the other VO classes.
    /// The exceptions are id, status and gmtCreate.
    /// </summary>
    public class ChipTestLogVO
    {
        public string rcCalDout; 
        public string txPowerBackoff;
        public string txcapTmx2gCctLoad;
        public string dutRxNum;
        public string gmtModified;
        public string bbAtten;
        public string staMac;
        public string reqTimes;
        public string tester; 
        public string testFactoryName;
        public string reqSuc;
        public string txpResult; 
        public string rfGain;
        public string rxNoisefloor; 
        public string txPwrctrlAtten;
        public string anaGain;
        public string txcapPa2gCctStg1;
        public string txiq;
        public string rxiq;
        public int id;
        public string chipId;
        public string phyVersion; 
        public string txcapPa2gCctStg2;
        public string txpState;
        public string fbRxrssi;
        public string freqOffset;
        public string chipVersion;
        public string apMac;
        public long gmtCreate;
        public string tout; 
        public string rxdc;
        public string txVdd33; 
        public string dataSuc;
        public string calRfNnaGain;
        public string txdc; 
        public string dutRxrssi;
        public string fbRxNum;
        public string svnLog; 
        public string vdd33;
        public int status;
    }

    /// <summary>
    /// ProdInfo返回结果
    /// </summary>
    public class ProdInfoResult
    {
        /// <summary>
        /// Each of these five parts deserializes on its own, so any one of them can be null while
        /// the others are filled.
        /// </summary>
        public DeviceAuthorizeVO deviceAuthorizeVO;
        public DeviceAuthorizeLogVO deviceAuthorizeLogVO;
        public DeviceAuthorizeApiTokenVO deviceAuthorizeApiTokenVO;
        public FirmwareVO firmwareVO;
        public ChipTestLogVO chipTestLogVO;
    }

    /// <summary>
    /// 获取Prod信息输入参数
    /// </summary>
    public class GetProdInfoReqParas : BaseRequest
    {
        public string sn;
        public string tokenId;
    }

    /// <summary>
    ///获取Prod信息返回参数
    /// </summary>
    public class GetProdInfoRspParas : BaseResponse
    {
        // 返回数据
        public ProdInfoResult result;
    }
    #endregion

    #region 创建新的framedata格式的箱码并使用到唯一token中（此api用于旧的箱码标准转为新标准格式）
    /// <summary>
    /// 收集箱码请求数据
    /// </summary>
    public class PackageReqParas : BaseRequest
    {
        public string sn;
        public string tokenId;
    }
    /// <summary>
    /// 收集箱码响应数据
    /// </summary>
    public class PackageRspParas : BaseResponse
    {
        // 返回数据
        public bool result = false;
    }

    /// <summary>
    /// 创建新的framedata格式的箱码并使用到唯一token中（此api用于旧的箱码标准转为新标准格式）
    /// </summary>
    public class GetMACReqParas : BaseRequest
    {
        /// <summary>
        /// Request for the MAC lookup. The reply's mac comes back wrapped in GetMacRslt under
        /// result.
        /// </summary>
        public string tokenId;
        public string mac;
        public string type;
        public string sftVersion;
    }

    public class GetMacRslt
    {
        public string mac;
    }

    public class GetMACRspParas : BaseResponse
    {
        // 返回数据
        public GetMacRslt result;
    }
    #endregion

    #region 插入鉴权日志
    public class AddAuthLogReqParas : BaseRequest
    {
        /// <summary>
        /// Pre-constructed, so callers can set req.log.sn and similar fields directly, and the
        /// serialized request always contains a log object.
        /// </summary>
        public AuthLog log = new AuthLog();
    }
    public class AddAuthLogRspParas : BaseResponse
    {
    }

    public class AuthLog
    {
        /// <summary>
        /// Strings default to "" and authStatus to 0, so unset keys go out as "" or 0 rather than
        /// null. activeTime is a string here but a long in DeviceAuthorizeLogVO.
        /// </summary>
        public string hid = "";
        public string uuid = "";
        public string tokenId = "";
        public string sn = "";
        public string activeTime = "";
        public string firmwareInfo = "";
        public string gpio = "";
        public string rssi = "";
        public int authStatus = 0;
        public string authDepict = "";
        public string countryCode = "";
    }
    #endregion

    #region 1.3.1 指定软件OEM前端专用升级接口（beta环境） 使用步骤。
    /// <summary>
    /// 2.4	指定软件OEM前端专用升级接口（beta环境）
    /// </summary>
    public class SoftwareVerUpgradeReqParas : BaseRequest
    {
        // 软件标识
        public string softwareIdentity;
        
        // 软件版本号
        public string softwareVersion;
    }

    /// <summary>
    /// 指定软件升级接口返回参数
    /// </summary>
    public class SoftwareVerUpgradeRspParas : BaseResponse
    {
        // 返回数据
        public SoftwareVerUpgradeResult result;
    }

    /// <summary>
    /// 指定软件升级接口返回参数
    /// </summary>
    public class SoftwareVerUpgradeResult
    {
        /// <summary>
        /// hasNewVersion is false when the key is missing. productionSoftwareVersionVO and fileList
        /// stay null unless the JSON supplies them.
        /// </summary>
        public bool hasNewVersion;
        public ProductionSoftwareVersionVO productionSoftwareVersionVO;
        /// <summary>
        /// FileInfo here resolves to ElleLin.FileInfo, not System.IO.FileInfo. Types in the
        /// enclosing namespace take precedence over types imported by using directives, including
        /// in CalrebexLoger.cs, which imports System.IO.
        /// </summary>
        public List<FileInfo> fileList;
    }

    /// <summary>
    /// 软件版本信息
    /// </summary>
    public class ProductionSoftwareVersionVO
    {
        public string description;
        public string remark;
        public string isDeleted;
        public string modifier;
        public string creator;
        public int softwareId;
        public long gmtModified;              
        public string upgradeEnDesc;               
        public string upgradeWay;               
        public string upgradeCnDesc;               
        public int status;               
        public int id;               
        public string version;               
        public string principal;               
        public long gmtCreate;               
    }

    /// <summary>
    /// 文件信息
    /// </summary>
    public class FileInfo
    {
        // 标识文件MD5
        public string md5;
        
        // 文件名
        public string name;
        
        //  文件最后修改时间
        public long gmtModified;
        
        // 文件大小
        public string size;
        
        // 文件源地址
        public string fullUrl;
        
        // 文件类型
        public string bizType;
        
        // 主键ID
        public int id;
        
        // 文件下载地址
        public string url;
        
        // 文件下载创建时间
        public long gmtCreate;
        
        // 文件ID
        public string bizId;
    }
    #endregion

    #region 1.4.1 MAC地址验重接口。验重成功后，再调用以下2个接口生成箱码信息
    /// <summary>
    /// 1.4.1	MAC地址验重接口，该接口需要幂等。
    /// </summary>
    public class CheckMacUniqueReqParas : BaseRequest
    {
        // 请求唯一标识
        public string uuid;
        
        // MAC
        public string mac;
        
        // 模块厂商
        public int vendor;
    }
    /// <summary>
    /// Stays null when the reply carries no result value.
    /// </summary>
    public class CheckMacUniqueRspParas : BaseResponse
    {
        // 返回数据
        public string result = null;
    }
    #endregion

    #region 1.4.2 录入测试日志
    /// <summary>
    /// 1.4.2	录入测试日志并生成箱码，该接口需要幂等。
    /// </summary>
    public class AddTestLogReqParas : BaseRequest
    {
        /// <summary>
        /// Defaults to "", so an unset uuid is sent as an empty string, not null.
        /// </summary>
        public String uuid = "";
        public String bizType = ""; // 对应 FixtureBizType
        /// <summary>
        /// Built eagerly together with its nested testResultData, so the whole content tree can be
        /// filled field by field and is always serialized.
        /// </summary>
        public AddTestLogContent content = new AddTestLogContent();
    }

    /// <summary>
    /// 回参result：对应箱码内容
    /// </summary>
    public class AddTestLogRspParas : BaseResponse
    {
        // 返回数据
        public string result = null;
    }

    public class AddTestLogContent
    {
        // 以下字段作为生成箱码内容的一部分
        public Int32 testResult; // 测试结果 枚举 TestResultStatus
        /// <summary>
        /// testResult and macUnique are plain ints, sent as 0 when unset.
        /// </summary>
        public Int32 macUnique; // MAC地址验重结果
        public String firmwareInfo = "";
        public String tokenId = "";
        public String mac = "";
        public String productId = "";
        public String productName = "";
        public String ptVersion = "";
        public String sn = "";
        public TestResult testResultData = new TestResult();
    }

    /// <summary>
    /// 测试结果VO
    /// </summary>
    public class TestResult
    {
        /// <summary>
        /// Shared by the request side (AddTestLogContent) and the query side (TestLogDatas). All
        /// fields default to "" when created in code.
        /// </summary>
        public String firmwareCheck = "";
        public String subFirmwareInfo = "";
        public String subMac = "";
        public String subSn = ""; 
        public String rssi = "";
        public String packetLossRate = "";
        public String throughput = ""; 
        public String ssid = "";
        public String led = "";
        public String keyTest = "";
        public String tx = "";
        public String rx = "";
        public String productSnBind = "";
        public String selfTest = "";
        public String computerName = "";
        public String operatorId = "";
        public String testPlan = "";
        public String startTime = "";
        public String endTime = "";
    }
    #endregion

    #region 1.4.3 产品绑定
    /// <summary>
    /// 1.4.3	产品绑定
    /// </summary>
    public class ProdBindReqParas : BaseRequest
    {
        /// <summary>
        /// Every field defaults to "", so unset keys are sent as empty strings.
        /// </summary>
        public string uuid = "";
        public string tokenId = "";
        // 模块 SN
        public string sn = "";
        // 模块 mac地址
        public string mac = "";
        // 需要绑定的终端 SN
        public string bindSn = "";
        // 需要绑定的终端 mac地址
        public string bindMac = "";
        public string bizType = ""; // 对应 FixtureBizType
    }
    public class ProdBindRspParas : BaseResponse
    {
    }
    #endregion

    #region 增加mac
    public class BindMACReqParas : BaseRequest
    {
        /// <summary>
        /// These three keys form the whole request. BindMACRspParas returns a string result that
        /// stays null when absent.
        /// </summary>
        public string tokenId;
        public string uuid;
        public string mac;
    }
    public class BindMACRspParas : BaseResponse
    {
        // 返回数据
        public string result = null;
    }
    #endregion

    #region 通过uuid查询激活码
    public class GetAuthInfoByUUIDReqParas : BaseRequest
    {
        /// <summary>
        /// The reply's GetAuthInfoResult holds tokenId, productId and sn, and is null when the JSON
        /// has no result.
        /// </summary>
        public string uuid;
        public string mac;
        public string bizType;
    }
    public class GetAuthInfoByUUIDRspParas : BaseResponse
    {
        // 返回数据
        public GetAuthInfoResult result = null;
    }
    public class GetAuthInfoResult
    {
        public string tokenId;
        public string productId;
        public string sn;
    }
    #endregion


    #region 获取测试日志
    public class QueryTestLogReqParas : BaseRequest
    {
        public string bizType; // 对应 FixtureBizType
        public string keyType; // 对应 MacSNLogKeyType
        public string key;
        public string tokenId;
        public int offset; // 分页下标，从 0 开始
        public int limit;// 分页大小
    }
    public class QueryTestLogRspParas : BaseResponse
    {
        // 返回数据
        public ResultDO result = null;
    }

    /// <summary>
    /// 分页结果
    /// </summary>
    public class ResultDO
    {
        /// <summary>
        /// Paging comes from the offset and limit of the request, so totalCount can be larger than
        /// the number of entries in datas.
        /// </summary>
        public int totalCount;
        // 当前累计页面
        public List<TestLogDatas> datas;
    }
    /// <summary>
    /// 测试数据
    /// </summary>
    public class TestLogDatas
    {
        // 测试结果 枚举 TestResultStatus
        public int testResult;
        /// <summary>
        /// Not initialized, unlike the request-side field, so it is null when the JSON has no
        /// testResultData.
        /// </summary>
        public TestResult testResultData;
    }
#endregion


    #region 绑定箱码
    //封箱流程相关接口
    public class AddPackageLogReqParas : BaseRequest
    {
        public string packageCode;
        public string tokenId;
        //枚举类型对应 PackageType
        public string packageType;
        // 子码类型枚举 对应 EnumSerialType 
        public string childKeyType;
        /// <summary>
        /// Starts as an empty list, so it serializes as [] rather than null when no children are
        /// added.
        /// </summary>
        public List<string> children = new List<string>();
    }
    public class AddPackageLogRspParas : BaseResponse
    {
    }

    #endregion

    #region 查询箱码日志
    public class QueryPackageLogReqParas : BaseRequest
    {
        /// <summary>
        /// offset and limit are ints and go out as 0 when unset.
        /// </summary>
        public string packageCode;
        public string tokenId;
        public string sn;
        public string mac;
        // 枚举类型对应 PackageType
        public string packageType;
        // 分页下标，从 0 开始
        public int offset;
        // 分页大小
        public int limit;
    }
    public class QueryPackageLogRspParas : BaseResponse
    {
        // 返回数据
        public PackLogResult result = null;
    }

    public class PackLogResult
    {
        public int totalCount;
        public List<PackData> datas;
    }

    public class PackData
    {
        public string packageCode;
        public string parentCode;
        public string sn;
        public string mac;
        public string tokenId;
        // 枚举类型对应 PackageType
        public string packageType;
    }
    #endregion

    #region   查询子码绑定记录
    public class PackageChildrenQueryReq : BaseRequest
    {
        public string tokenId;
        // 箱码号
        public string parentCode;
        // 分页下标，从 0 开始
        public int offset;
        // 分页大小
        public int limit;
    }
    public class PackageChildrenQueryRsp : BaseResponse
    {
        public PackageChildrenQueryResult result;
    }

    public class PackageChildrenQueryResult
    {
        /// <summary>
        /// Deserialization only fills keys named totoalCount and data. The other paged results here
        /// use totalCount and datas.
        /// </summary>
        public int totoalCount;
        public List<PackageChildrenDatas> data;
    }
    public class PackageChildrenDatas
    {
        public string packageCode;
        // 箱码号
        public string parentCode;
        // tokenId对应sn
        public string sn;
        // mac
        public string mac;
        public string tokenId;
        // 箱码类型eg. 套装（整机）： BOX_SUIT 、模块(整机)：BOX_MODE_COMPLETE、单独的箱码：BOX_UNIQUE_DEVICE_SN
        public string packageType;
    }
    #endregion

    #region 分配MAC-SN
    /// <summary>
    /// 1.11.1	分配MAC-SN接口
    /// </summary>
    public class AllocateMacSNReqParas2 : BaseRequest
    {
        // 工单生产码
        public string orderCode;
        // 分配数量
        public int number;
        /// <summary>
        /// Explicitly 0, so the key is always sent with a number even when the caller never sets
        /// it.
        /// </summary>
        public int bindMacNum=0;
        public string bizType;
    }
    public class AllocateMacSNReqParas : BaseRequest
    {
        /// <summary>
        /// Allocation keyed by tokenId. AllocateMacSNReqParas2 is keyed by orderCode and adds
        /// bindMacNum and bizType.
        /// </summary>
        public string tokenId;
        public int number;
    }
    public class AllocateMacSNRspParas : BaseResponse
    {
    }

    /// <summary>
    ///1.11.2	MAC-SN查询接口
    /// </summary>
    public class QueryMacSNReqParas : BaseRequest
    {
        public string tokenId;
        public string keyType;
        public string key;
        public String printed; // 是否已印刷标识 true or false
        public int offset;
        public int limit;
    }
    public class QueryMacSNRspParas : BaseResponse
    {
        // 返回数据
        public MacSNQueryResult result = null;
    }

    public class MacSNQueryResult
    {
        /// <summary>
        /// totalCount is the overall match count. datas holds only the page selected by offset and
        /// limit.
        /// </summary>
        public int totalCount;
        public List<MacSNData> datas;
    }

    public class MacSNData
    {
        //id
        public string code;
        //sn
        public string sn;
        //module_mac
        public string mac;
        //applcation_id
        public string tokenId;
        //是否已打
        public string printed;
        //是否已封装
        public string packed;
        //渠道类型
        public string channelType;
        //渠道设备id
        public string channelDeviceId;
    }
    #endregion

    #region 1.11.3	日志打印接口
    /// <summary>
    /// 1.11.3	日志打印接口
    /// </summary>
    public class ReportPrintLogReqParas : BaseRequest
    {
        public string packageCode;//箱码
        public string tokenId;
        public string keyType;  // 对应 ReportPrintLogKeyType
        public string key;
    }

    public class ReportPrintLogRspParas : BaseResponse
    {
    }
    #endregion


    #region 通过tokenId获取工单码
    public class GetWorkOrderByTokenIdReqParas : BaseRequest
    {
        /// <summary>
        /// The reply's work order code arrives as the string result, which is null when absent.
        /// </summary>
        public string tokenId;
    }

    public class GetWorkOrderByTokenIdRspParas : BaseResponse
    {
        // 返回数据
        public string result = null;
    }
    #endregion


    #region 解除箱码
    public class UnpackageReqParas : BaseRequest
    {
        /// <summary>
        /// Both keys are sent, null if unset. UnpackageRspParas adds no fields.
        /// </summary>
        public string packageCode;
        public string tokenId;
    }
    public class UnpackageRspParas : BaseResponse
    {
    }
    #endregion

    #region 登录接口
    public class UserLoginReqParas : BaseRequest
    {
        public string username;
        public string password;
    }

    public class UserLoginResult
    {
        /// <summary>
        /// UserLogoutReqParas carries a field with the same name, sessionId.
        /// </summary>
        public string sessionId;

        public List<PermissionsData> permissions;
    }

    public class PermissionsData
    {
        public string permissionCode;
        public string permissionName;
    }

    public class UserLoginRspParas : BaseResponse
    {
        // 返回数据
        public UserLoginResult result = null;
    }
    #endregion

    #region 注销接口
    public class UserLogoutReqParas : BaseRequest
    {
        public string sessionId;
    }

    public class UserLogoutRspParas : BaseResponse
    {
    }
    #endregion

    #region 获取芯片随机密钥
    public class GetSecretKeyReqParas : BaseRequest
    {
        /// <summary>
        /// Sent as chipId. The reply's result is a plain string that stays null when absent.
        /// </summary>
        public String chipId;
    }

    // 返回数据：result
    public class GetSecretKeyRspParas : BaseResponse
    {
        public string result = null;
    }
    #endregion

    #region 安全芯片下载检测接口
    public class SecretAuthReqParas : BaseRequest
    {
        public String chipId;
        public String secureCode1;
        public string randomA;
    }
    public class SecretAuthRspParas : BaseResponse
    {
        public SecretAuthResult result = null;
    }
    public class SecretAuthResult
    {
        /// <summary>
        /// Repeats chipId, secureCode1 and randomA from SecretAuthReqParas and adds secureCode2,
        /// randomB and tempSecretKey.
        /// </summary>
        public String chipId;
        public String secureCode1;
        public string secureCode2;
        public string randomA;
        public string randomB;
        public string tempSecretKey;
    }
    #endregion

    #region 1.12 获取标签模板信息
    /// <summary>
    /// 1.12	获取标签模板信息
    /// </summary>
    public class GetLabelTemplateReqParas : BaseRequest
    {
        public string orderCode;
    }
    public class GetLabelTemplateRspParas : BaseResponse
    {
        /// <summary>
        /// Null when the reply has no result. bindVOList in turn may be null or empty.
        /// </summary>
        public GetLabelTemplateResult result = null;
    }

    public class GetLabelTemplateResult
    {
        // SN、MAC请求token
        public string token;
        // 工单数量
        public int orderAmount;
        // 模板信息列表
        public List<LabelTemplateInfo> bindVOList;
    }

    public class LabelTemplateInfo
    {
        // 产商型号
        public string manufacturerModel;
        // 产商编码
        public string manufacturerCode;
        // 物料编码
        public string materialCode;
        // 模板文件MD5值
        public string downloadTemplateCodeMD5;
        // 工序枚举 CN\PACKAGE 二次生产 打印
        public string process;
        // 工单图片URL
        public string imgUrl;
        // 工单模板URL
        public string templateCodeUrl;
        // 工单模板名称
        public string templateName;
        // 下发MAC数量
        public int macNumber;
        // 生产周期
        public string productionPeriod;
    }
    #endregion

    #region 箱码绑定模组
    public class PackModuleReqParas : BaseRequest
    {
        public string tokenId;
        public string packageCode;
        // 1-初级组装箱码(secondary_package_code) 2-终级组装箱码(assemble_package_code)
        public string packageType;
        /// <summary>
        /// Starts as an empty list, so it serializes as [] even with no children.
        /// </summary>
        public List<string> children = new List<string>();
    }
    public class PackModuleRspParas : BaseResponse
    {
    }
    #endregion


    #region 完结 箱内模组打包
    public class CloseModulePackReqParas : BaseRequest
    {
        public string tokenId;
        public string packageCode;
        // 1-初级组装箱码(secondary_package_code) 2-终级组装箱码(assemble_package_code)
        public string packageType;
    }
    public class CloseModulePackRspParas : BaseResponse
    {
    }
    #endregion


    #region   箱内模块完全性验证接口 箱内模块剩余数量检查
    public class PackModuleCheckReqParas : BaseRequest
    {
        public string tokenId;
        /// <summary>
        /// Not initialized, so it is sent as null until assigned. ModulePackageCheckReqParas starts
        /// with an empty list instead.
        /// </summary>
        public List<string> packageCodes;
    }
    public class PackModuleCheckRspParas : BaseResponse
    {
    }
    #endregion


    #region 模块封包完全性检查
    public class ModulePackageCheckReqParas : BaseRequest
    {
        public string tokenId;
        public List<string> packageCodes = new List<string>();
    }
    public class ModulePackageCheckRspParas : BaseResponse
    {
        /// <summary>
        /// Declared as Result, so it serializes under that capitalized key. Newtonsoft's default
        /// case-insensitive name matching still fills it from a lowercase result key when
        /// deserializing.
        /// </summary>
        public ModuleCheckResult Result;
    }
    public class ModuleCheckResult
    {
        // 模组完全性检查成功或失败
        public Boolean checkResult;
        // 模组完全性检查的错误信息List
        public List<ModuleCheckErr> failedMsg;
    }
    public class ModuleCheckErr
    {
        // sn
        public string sn;
        // failedMsg
        public string failedMsg;
    }
    #endregion

    #region 文件下载线程
    /// <summary>
    /// Holds two callback delegates next to the data fields. Their signatures match the
    /// ProgressChanged and RunWorkerCompleted handlers of System.ComponentModel.BackgroundWorker.
    /// </summary>
    public class DownloadFileReqParas : BaseRequest
    {
        //固件下载地址
        public string url;
        //固件md5
        public string md5;
        //固件大小
        public int fileSize;
        //固件保存地址
        public string DestinationFile;
        //进程变化事件委托
        public DloadFileWork_ProgressChanged processChanged;
        //完成事件委托
        public DloadFileWork_RunWorkerCompleted workComplete;
    }
    //进行变化事件
    public delegate void DloadFileWork_ProgressChanged(object sender, ProgressChangedEventArgs e);
    //完成事件
    public delegate void DloadFileWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e);
    public class DownloadFileRspParas : BaseResponse
    {
    }
    #endregion


    #region  模组sn回写接口
    /// <summary>
    /// 绑定SN
    /// </summary>
    public class BindSNReqParas : BaseRequest
    {
        //终端SN
        public string terminalSN;
        //绑定SN
        public string authSN;
        //绑定SN类型
        public string snType = "MODEL_SN";//枚举snType
    }

    public class BindSNRspParas : BaseResponse
    {
        /// <summary>
        /// Boolean result, false when the key is missing.
        /// </summary>
        public Boolean result;
    }

    /// <summary>
    /// 解绑SN
    /// </summary>
    public class UnbindSNReqParas : BaseRequest
    {
        //终端SN
        public string terminalSN;
       }

    public class UnbindSNRspParas : BaseResponse
    {
        /// <summary>
        /// Same shape as BindSNRspParas: false when the reply has no result.
        /// </summary>
        public Boolean result;
    }
    #endregion


    #region 复核订单提交接口
    /// <summary>
    /// 1.16.1 复核订单提交接口
    /// </summary>
    public class ReviewOrderSubmitReqParas : BaseRequest
    {
        // PID码
        public string pid;
        // 订单数量
        public int number;
        // 申请人邮箱
        public string email;
    }
    public class ReviewOrderSubmitRspParas : BaseResponse
    {
    }
    #endregion


    #region 取出SN回写接口
    /// <summary>
    /// 1.16.2 取出SN回写接口
    /// </summary>
    public class BindSNToNewPIDReqParas : BaseRequest
    {
        // 申请码
        public string code;
        // 绑定SN
        public string sn;
    }
    public class BindSNToNewPIDRspParas : BaseResponse
    {
        /// <summary>
        /// Uses ProductionReviewVO, which carries code, pid and number only.
        /// </summary>
        public BindSNToNewPIDResult result;
    }

    public class BindSNToNewPIDResult
    {
        // 绑定成功的总数量
        public int alreadyBindSnNumber;
        // 本次申请信息
        public ProductionReviewVO productionReviewVO;
    }
    public class ProductionReviewVO
    {
        // 申请码
        public string code;
        // PID码
        public string pid;
        // 申请数量
        public int number;
    }
    #endregion


    #region 复核查询接口
    /// <summary>
    /// 1.16.3 复核查询接口
    /// </summary>
    public class QueryReviewOrderReqParas : BaseRequest
    {
        // 申请码
        public string code;
    }
    public class QueryReviewOrderRspParas : BaseResponse
    {
        public QueryReviewOrdeResult result;
    }
    public class QueryReviewOrdeResult
    {
        // 绑定成功的总数量
        public int alreadyBindSnNumber;
        // 本次申请信息
        public productionReviewVO productionReviewVO;
    }

    /// <summary>
    /// Distinct from ProductionReviewVO because C# names are case-sensitive. This variant adds
    /// reviewer, status and email, and is the one QueryReviewOrdeResult uses.
    /// </summary>
    public class productionReviewVO
    {
        // 申请码
        public string code;
        // PID码
        public string pid;
        // 申请数量
        public int number;
        // 审批人
        public string reviewer;
        // 审批状态枚举
        public string status;
        // 申请人邮箱
        public string email;
    }
    #endregion


    #region 获取工单物料文件
    /// <summary>
    /// 1.17.1 获取工单物料文件
    /// </summary>
    public class MeansFileGetReq : BaseRequest
    {
        // 物料编码
        public string materialCode;
        // 文件类型枚举 IMAGE-图片 PACKEGE-包材  ROM-烧录文件  DATA-测试数据 MANUAL-使用手册 DOCUMENT-说明文件
        public string fileTypeCode;
    }
    public class GetMeansFileRsp : BaseResponse
    {
        // 返回数据
        public GetMeansFileResult result;
    }

    /// <summary>
    /// Every field is a string, left null when the reply omits it.
    /// </summary>
    public class GetMeansFileResult
    {
        // 文件下载URL
        public string url;
        // 文件MD5
        public string md5;
        // 产商型号
        public string manufacturerModel;
        // 文件名
        public string fileName;
        // 文件版本
        public string version;
        // 文件类型
        public string fileType;
        // 文件编码
        public string fileCode;
    }
    #endregion

    #region 工位通用方法
    /// <summary>
    /// 获取物料类型列表
    /// </summary>
    public class GetMeansTypeListReq : BaseRequest
    {
        /// <summary>
        /// 物料类型编码
        /// </summary>
        public string meansType;
    }
    public class GetMeansTypeListRsp : BaseResponse
    {
        /// <summary>
        /// Null when the JSON has no result, and an empty list when it returns [].
        /// </summary>
        public List<MeanFileInfo> result;
    }
    public class MeanFileInfo
    {
        // 物料编码
        public string code;

        // 物料名称
        public string name;
    }

    /// <summary>
    /// 获取物料文件
    /// </summary>
    public class GetBomFileInfoReqParas : BaseRequest
    {
        public string materialCode;
    }
    public class GetBomFileInfoRspParas : BaseResponse
    {
        /// <summary>
        /// Stays null unless the reply supplies a result string.
        /// </summary>
        public string result = null;
    }
    #endregion

    #region 1.20	生产实绩上报  新增
    public class ProductionReportReq : BaseRequest
    {
        /// <summary>
        /// 工单生产码
        /// </summary>
        public String orderCode;
        /// <summary>
        /// 产品SN码
        /// </summary>
        public string sn;
    }
    public class ProductionReportRsp : BaseResponse
    {
        /// <summary>
        /// Defaults to false, so a reply without a result key reads as false.
        /// </summary>
        public Boolean result = false;
    }
    #endregion
}
