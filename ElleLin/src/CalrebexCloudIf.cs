/*
 * Calls a cloud JSON API over HTTP POST and downloads files in the background. A request object is
 * serialized to JSON, then GetValue AES-encrypts and hex-encodes it and signs the call with an MD5
 * digest. That digest covers the action name, client id, an optional session id, the API version,
 * a timestamp and a reshuffled hash of the payload; the fields are posted to the URL chosen by
 * SetUrlSftVer. Most public methods are thin wrappers that fix an action name, pass through
 * GetValue and deserialize the reply, turning exceptions into a response with success false.
 * Static state is shared by every call: the base URL, the software version and the session id that
 * a successful UserLogin stores for later signatures. A per-instance queue feeds a
 * BackgroundWorker that fetches queued files one at a time and checks each against an MD5.
 */
using System;


using System.Collections.Generic;

using System.Net;

using System.IO;

using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;



namespace ElleLin
{
    /// <summary>
    /// Holds only static members except the download queue, its worker and the worker's DoWork
    /// handler, which belong to an instance; a caller that wants DownloadFile must create an
    /// object, and each object has its own queue.
    /// </summary>
    public class CalrebexCloudIf
    {
       
        /// <summary>
        /// Selects which base URL SetUrlSftVer writes into m_LoginUrl; any value outside the three
        /// cases falls back to the Release URL.
        /// </summary>
        public enum _LoginUrlType
        {
            Release,
            Preview,
            Daily
        }
        /// <summary>
        /// Used when the caller passes no user agent; CreateGetHttpResponse sets it first and then
        /// overrides it, and CreatePostHttpResponse picks one or the other.
        /// </summary>
        private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
        /// <summary>
        /// Empty until UserLogin succeeds; GetValue checks for the empty string to choose between
        /// the signature with and without a sid part, and posts it as the sid field either way.
        /// </summary>
        private static String sessionId = "";
        /// <summary>
        /// Base URL for every typed call except PlugVersionUpgrade; SetUrlSftVer replaces it, and
        /// the value here is the Release default before that call.
        /// </summary>
        private static string m_LoginUrl = "https://a1.cloud-api.example/pt.json?";
        /// <summary>
        /// Records the last environment passed to SetUrlSftVer; setting it directly does not change
        /// m_LoginUrl, only SetUrlSftVer does.
        /// </summary>
        public static _LoginUrlType m_UrlType { get; set; } = _LoginUrlType.Release;
        private static string m_DllVersion = "CalrebexCloudApi_1.0.2";
        /// <summary>
        /// Sent as the sftversion form field by the two-argument GetValue overload and by the typed
        /// wrappers, which read it at the time of each call.
        /// </summary>
        public static string SftVersion { get; set; } = "1.0.0";
        public static string SftIdentity { get; set; } = "CalrebexCloudAPI";


        /// <summary>
        /// Builds and sends a plain GET; a null timeout keeps the library default, and cookies,
        /// when given, go into a fresh container so nothing carries over between calls.
        /// </summary>
        private static HttpWebResponse CreateGetHttpResponse(string url, int? timeout, string userAgent, CookieCollection cookies)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            request.UserAgent = DefaultUserAgent;
            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                // A new container per request means cookies set by the server in this response are
                // not kept for the next one.
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            // GetResponse blocks until headers arrive and throws a WebException for connection
            // failures and error status codes, so callers only see successful responses returned.
            return request.GetResponse() as HttpWebResponse;

        }

        /// <summary>
        /// <param name="url">请求服务器地址</param>
        /// <param name="parameters">請求參數</param>
        /// <param name="timeout">请求超时时间，以毫秒为单位</param>
        /// </summary>
        private static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, int? timeout, string userAgent, Encoding requestEncoding, CookieCollection cookies)
        {
            // Sends form-encoded POST data and returns the raw response; url and requestEncoding
            // are required, userAgent falls back to DefaultUserAgent, and a null timeout or null
            // cookies leave those request settings untouched.
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            if (requestEncoding == null)
            {
                throw new ArgumentNullException("requestEncoding");
            }
            HttpWebRequest request = null;
            //如果是发送HTTPS请求   
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // The callback is assigned to the process-wide ServicePointManager, so it governs
                // certificate checks for every later HTTPS request in the application, not only
                // this one.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                request = WebRequest.Create(url) as HttpWebRequest;
                // Only HTTPS requests are downgraded to HTTP/1.0; a plain http URL, such as the
                // Preview one, keeps the library's default protocol version.
                request.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                request = WebRequest.Create(url) as HttpWebRequest;
            }
            request.Method = "POST";
            // Matches the key=value&key=value body built below, which the server is expected to
            // parse as a form.
            request.ContentType = "application/x-www-form-urlencoded";

            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }
            else
            {
                request.UserAgent = DefaultUserAgent;
            }

            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
            }
            if (cookies != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }
            //如果需要POST数据
            request.Proxy = null;
            // A null or empty dictionary sends a POST with no body at all; GetRequestStream is
            // then never called.
            if (!(parameters == null || parameters.Count == 0))
            {
                StringBuilder buffer = new StringBuilder();
                
               
                // The counter puts an ampersand before every pair but the first, so two entries
                // a=x and t=90 become the body a=x&t=90; keys and values are written as given,
                // without URL escaping.
                int i = 0;
                foreach (string key in parameters.Keys)
                {
                    if (i > 0)
                    {
                        buffer.AppendFormat("&{0}={1}", key, parameters[key]);
                    }
                    else
                    {
                        buffer.AppendFormat("{0}={1}", key, parameters[key]);
                    }
                    i++;
                }
                // The caller's encoding decides the byte form of the body; GetValue passes gb2312,
                // and its values are hex strings, action names, versions and ids.
                byte[] data = requestEncoding.GetBytes(buffer.ToString());
              
                // The whole body must be written and the stream closed before GetResponse is
                // called, which is why the write sits inside a using block here.
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            return request.GetResponse() as HttpWebResponse;

        }
        /// <summary>
        /// Accepts a server certificate only when the chain and name checks report no errors, so
        /// any policy error makes the HTTPS request fail with a WebException.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }
        
        /// <summary>
        /// Hashes the text's bytes in the platform default encoding and returns 32 lowercase hex
        /// characters, two per byte of the 16-byte digest.
        /// </summary>
        private static string MD5Encrypt(string strText)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(strText));
            string str = "";
            foreach (byte b in result)
            { str = str + b.ToString("x2"); }
            return str;
        }
        /// <summary>
        /// AES 加密
        /// </summary>
        private static string Encrypt(string toEncrypt, string key)
        {
            // The key string's UTF-8 bytes become the AES key, so its byte length must be one the
            // cipher accepts (16, 24 or 32); any other length throws when Key is set.
            byte[] keyArray = Encoding.UTF8.GetBytes(key);
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
            RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = keyArray;
            // ECB encrypts each 16-byte block on its own and needs no IV, so the server can
            // decrypt with the key alone.
            rDel.Mode = CipherMode.ECB;//加密模式CBC,CFB,CTS,ECB,OFB，
            rDel.Padding = PaddingMode.PKCS7;//补码方式PKCS7，Zeros，None，ANSIX923，ISO10126，
            ICryptoTransform cTransform = rDel.CreateEncryptor();
            // PKCS7 always adds padding: a 20-byte JSON text becomes 32 bytes of ciphertext, and a
            // text of exactly 16 bytes also becomes 32, because a full padding block is appended.
            byte[] resultAES = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            //转Hex  
            string testResult = "";
            foreach (byte b in resultAES)
            {
                // Two uppercase hex characters per byte, so the 32-byte ciphertext above turns
                // into a 64-character string; only 0-9 and A-F appear, which keeps the unescaped
                // form body intact.
                testResult += b.ToString("X2");
            }
            return testResult;

        }
        /// <summary>
        /// Returns whole seconds since 1970-01-01 00:00 UTC as a decimal string, used as the t
        /// field and inside the signature.
        /// </summary>
        private static string GetUTC()
        {
            TimeZone timeZone = TimeZone.CurrentTimeZone;
            DateTime dtUtc = DateTime.Now.ToUniversalTime();
            DateTime dtLocal = new DateTime(1970, 1, 1, 0, 0, 0);
            // The cast drops the fraction, so a UTC time 90.7 seconds past the epoch yields "90";
            // the local time zone plays no part because the current time is converted to UTC
            // first.
            return ((int)dtUtc.Subtract(dtLocal).TotalSeconds).ToString();
        }
        /// <summary>
        /// Performs one signed API call and always returns a JSON string: the server's reply, or a
        /// BaseResponse with success false and errorCode exception_error when the reply is empty or
        /// the HTTP step throws. Encryption and signing run before the try block, so an exception
        /// there leaves this method; the typed wrappers catch it.
        /// </summary>
        public static string GetValue(string url, string sftVersion, string active, string Data, string version = "1.0")
        {
            // The login action is left out of the log, so its request data is never written by
            // this method, while its response still is at the success branch below.
            if (active != "s.pt.test.user.login")
            {
                CalrebexLoger.WriteLine("#url=" + url + " #sftVersion=" + sftVersion + "#active=" + active + "#version=" + version);
                CalrebexLoger.WriteLine("request=" + Data);
            }
            string jsonstr = Data;
            string a = active;
            string data;
            // data is the hex ciphertext of the JSON payload and is posted as-is in the data
            // field.
            data = Encrypt(jsonstr, "YOUR_AES_KEY_16B");
            // t is the 32-character lowercase hex MD5 of that ciphertext string, not of the plain
            // JSON.
            string t = MD5Encrypt(data);
            // The four 8-character quarters of t are reordered as second, first, fourth, third.
            // For a t of 00112233445566778899aabbccddeeff, u is 445566778899aabb and sign becomes
            // 44556677 00112233 ccddeeff 8899aabb joined together.
            string u = t.Substring(8, 16);
            string sign = u.Substring(0, 8);
            sign = sign + t.Substring(0, 8);
            sign = sign + t.Substring(24, 8);
            sign = sign + u.Substring(8, 8);
            // The same timestamp string is posted as t and mixed into the signature, so both must
            // come from this single call for them to match.
            string v = GetUTC();
            string sha256;
            // The signed text is the key, then a=action, ||clientId=..., an ||sid=... part only
            // after login, ||v=version, followed directly by the timestamp and the reordered hash;
            // the MD5 of that text is posted as the sign field while the reordered hash itself is
            // never sent.
            if (sessionId == "")
                sha256 = MD5Encrypt("YOUR_AES_KEY_16B" + "a=" + a + "||" + "clientId=YOUR_CLIENT_ID" + "||" + "v=" + version + v + sign);
            else
                sha256 = MD5Encrypt("YOUR_AES_KEY_16B" + "a=" + a + "||" + "clientId=YOUR_CLIENT_ID" + "||" + "sid=" + sessionId + "||" + "v=" + version + v + sign);
            string feeHour = url;
            // Body bytes are produced in gb2312; since most values are ASCII, the choice matters
            // mainly if an action, version or session id holds other characters.
            Encoding encoding = Encoding.GetEncoding("gb2312");
            // Eight form fields go out on every call; the order of insertion is the order they are
            // added here.
            IDictionary<string, string> dicPara = new Dictionary<string, string>();
            dicPara.Add("a", a);
            dicPara.Add("t", v);
            dicPara.Add("v", version);
            dicPara.Add("data", data);
            dicPara.Add("sign", sha256);
            dicPara.Add("clientid", "YOUR_CLIENT_ID");
            dicPara.Add("sftversion", sftVersion);
            // Before a successful login this posts sid with an empty value, matching the signature
            // that omits the sid part.
            dicPara.Add("sid", sessionId);
            try
            {
                // A 3000 ms timeout applies to connecting and waiting for the response; no user
                // agent and no cookies are passed, so the default agent is used.
                HttpWebResponse res = CreatePostHttpResponse(feeHour, dicPara, 3000, null, encoding, null);
                Stream myResponseStream = res.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(myResponseStream);
                string retString = myStreamReader.ReadToEnd();
                res.Close(); // frees the connection: left open, the third call to a host waits for one and times out
               
                // Both a null and an empty body are turned into an error JSON, so callers never
                // receive an empty string from this method.
                if (!string.IsNullOrEmpty(retString))
                {
                    CalrebexLoger.WriteLine("reponse="+ retString);
                  return retString; 
                }
                else
                {
                    BaseResponse br = new BaseResponse();
                    br.success = false;
                    br.errorCode = "exception_error";
                    br.errorMsg = "respone is empty or null ";
                    return br.ToJsonString(false);
                }
            }
            catch (Exception ex)
            {
                // Errors from the request, the response stream or reading are reported as JSON
                // with an HttpErr prefix, plus the inner exception's message when there is one,
                // and the same text is logged.
                BaseResponse br = new BaseResponse();
                br.success = false;
                br.errorCode = "exception_error";
                if (ex.InnerException == null)
                    br.errorMsg = "HttpErr:" + ex.Message;
                else
                    br.errorMsg = "HttpErr:" + ex.Message + " innerExp:" + ex.InnerException.Message;
                CalrebexLoger.WriteLine(br.ToJsonString(false));
                return br.ToJsonString(false);
            }
 
           
        }
        /// <summary>
        /// Uses the current m_LoginUrl and SftVersion, so the result depends on the last
        /// SetUrlSftVer call.
        /// </summary>
        public static string GetValue( string active, string Data, string version = "1.0")
        {
            
            return CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, active, Data, version);
        }
        /// <summary>
        /// Sets the version and name sent with later calls and picks the base URL for urlType. Only
        /// the Preview URL is plain http, so its calls skip the HTTPS branch of
        /// CreatePostHttpResponse.
        /// </summary>
        public static void SetUrlSftVer(string sftVer,string sftName,_LoginUrlType urlType=_LoginUrlType.Release, string loginUrl = null)
        {
            m_UrlType = urlType;
            SftVersion = sftVer;
            SftIdentity = sftName;
            // The override check runs after this switch so a given loginUrl always wins over the
            // environment default, while m_UrlType still records urlType.
            switch (urlType)
            {
                case _LoginUrlType.Release: m_LoginUrl = "https://a1.cloud-api.example/pt.json?"; break;
                case _LoginUrlType.Preview: m_LoginUrl = "http://a.gw.preview-api.example/pt.json?"; break;
                case _LoginUrlType.Daily: m_LoginUrl = "https://a.daily.cloud-api.example/pt.json?"; break;
                default:
                    m_LoginUrl = "https://a1.cloud-api.example/pt.json?";
                    break;
                      
            }
            // loginUrl, when given, points the typed calls at another server (e.g. a local stand-in).
            if (loginUrl != null) m_LoginUrl = loginUrl;
            

        }
        /// <summary>
        /// Lets a caller reach any action with its own request and response types. The constraints
        /// make errorMsg and success available, so failures are reported in the same way as the
        /// typed wrappers.
        /// </summary>
        public static Rsp CallRemoteInterface<Req, Rsp>(Req ReqParas, string remoteInterface, string apiVer = "1.0")
        where Req : BaseRequest
        where Rsp : BaseResponse
        {
            // Created up front so the catch block has an object to fill when serialization, the
            // call or deserialization throws.
            Rsp rsp = Activator.CreateInstance<Rsp>();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
                
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, remoteInterface, reqs, apiVer);
                // An error JSON from GetValue deserializes into Rsp like any other reply, so HTTP
                // failures arrive here with success false rather than as an exception.
                rsp = JsonConvert.DeserializeObject<Rsp>(rep);
                return rsp;
            }
            catch (Exception ex)
            {

                // The exception message replaces any error text; rsp here is still the fresh
                // instance, because the assignment above only happens after deserialization
                // succeeds.
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        /// <summary>
        /// Posts the request under the token-get action and returns the parsed reply; failures come
        /// back as success false with the exception text in errorMsg.
        /// </summary>
        public static GetTokenInfoRspParas GetTokenInfo(GetTokenInfoReqParas ReqParas, string apiVer = "1.0")
        {
            GetTokenInfoRspParas rsp = new GetTokenInfoRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.authorize.api.token.get", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<GetTokenInfoRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        //*****授权请求****secretChip************
        public static AuthRspParas Authorize(AuthReqParas ReqParas, string apiVer = "1.0")
        {
            // Shares its action with AuthorizeV2 and SecretChipAuthorize; the three differ only in
            // the request type serialized and, for AuthorizeV2, the default API version.
            AuthRspParas rsp = new AuthRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.authorize", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AuthRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {

                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
 
        }
        /// <summary>
        /// Same action as Authorize but defaults apiVer to 2.0, which changes both the posted v
        /// field and the signed text.
        /// </summary>
        public static AuthRspParas AuthorizeV2(AuthReqParasV2 ReqParas, string apiVer = "2.0")
        {
            AuthRspParas rsp = new AuthRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.authorize", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AuthRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
                
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        //退换机授权，如果退换机的PID与原有PID不同，服务器返回的退换授权DATA数据将包括授权新PID之后生成的授权结果
        public static AuthRspParas SecretChipAuthorize(SecretChipAuthReqParas ReqParas, string apiVer = "1.0")
        {
            // Sends the secret-chip request type under the ordinary authorize action; the reply is
            // parsed into the same AuthRspParas as Authorize.
            AuthRspParas rsp = new AuthRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.authorize", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AuthRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
                
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        //***退换机授权 验证comleted 的trade有效性secretChip****
        public static AuthValidateRspParas AuthorizeValidate_secretChip(SecretChipAuthValidateReqParas ReqParas, string apiVer = "1.0")
        {
            // Uses the same validate action as the AuthorizeValidate overloads; only the
            // serialized request type differs.
            AuthValidateRspParas rsp = new AuthValidateRspParas();
            try
            {

                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.validate", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AuthValidateRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }



        }
        //*****授权验证*********
        public static AuthValidateRspParas AuthorizeValidate(AuthValidateReqParas ReqParas, string apiVer = "1.0")
        {
            // Overload chosen by AuthValidateReqParas; the version 1.0 default is signed and
            // posted with the action.
            AuthValidateRspParas rsp = new AuthValidateRspParas();
            try
            {

                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
                
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.validate", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AuthValidateRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }



        }
        /// <summary>
        /// Overload chosen by the V2 request type; its 2.0 default is what separates it on the wire
        /// from the version 1.0 overload, since both share the action name.
        /// </summary>
        public static AuthValidateRspParas AuthorizeValidate(AuthValidateReqParasV2 ReqParas, string apiVer = "2.0")
        {
            AuthValidateRspParas rsp = new AuthValidateRspParas();
            try
            {

                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.validate", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AuthValidateRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
                
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }



        }
        /// <summary>
        /// Sends the V3 request type under the validate action with a 1.0 default, so the server
        /// tells it apart from the first overload only by the JSON fields.
        /// </summary>
        public static AuthValidateRspParas AuthorizeValidateV3(AuthValidateReqParasV3 ReqParas, string apiVer = "1.0")
        {
            AuthValidateRspParas rsp = new AuthValidateRspParas();
            try
            {

                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
            
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.validate", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AuthValidateRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
                
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }



        }
        //***开机测试***
        public static SpotTestRspParas SpotTest(SpotTestReqParas ReqParas, string apiVer = "1.0")
        {
            // Posts the spot-test action; as in the other wrappers, a failure yields success false
            // with the exception text in errorMsg.
            SpotTestRspParas rsp = new SpotTestRspParas();
            try
            {

                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
                
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.spot.test", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<SpotTestRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        //***新生产模式***
        /// <summary>
        /// 通过sn号和token获取详细，获取授权操作中所需的参数
        /// </summary>
        /// <param name="ReqParas"></param>
        /// <param name="apiVer"></param>
        /// <returns></returns>
        public static GetProdInfoRspParas GetProdInfoBySnAndTokenId(GetProdInfoReqParas ReqParas, string apiVer = "1.0")
        {
            // Looks up production details for a serial number and token;
            // CalrebexModuleGetProductInfo builds on this call.
            GetProdInfoRspParas rsp = new GetProdInfoRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.production.info.get", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<GetProdInfoRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
             
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        //***新生产模式***
        public static PackageRspParas PackageCheck(PackageReqParas ReqParas, string apiVer = "1.0")
        {
            // On an exception this wrapper writes the message to status, not errorMsg, so callers
            // that read errorMsg after a failure here get whatever the fresh instance holds.
            PackageRspParas rsp = new PackageRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
              
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.sn.package", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<PackageRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.status = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// 获取可用mac列表
        /// </summary>
        /// <param name="ReqParas"></param>
        /// <param name="apiVer"></param>
        /// <returns></returns>
        public static GetMACRspParas GetMac(GetMACReqParas ReqParas, string apiVer = "1.0")
        {
            // Like PackageCheck, it reports exceptions through status rather than errorMsg.
            GetMACRspParas rsp = new GetMACRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.mac.get", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<GetMACRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.status = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// Adds an authorization log entry; the reply is parsed straight into AddAuthLogRspParas
        /// with no check beyond deserialization.
        /// </summary>
        public static AddAuthLogRspParas AddAuthLog(AddAuthLogReqParas ReqParas, string apiVer = "1.0")
        {
            AddAuthLogRspParas rsp = new AddAuthLogRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
                
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.authorize.log.add", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AddAuthLogRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        //***远程版本升级***
        public static SoftwareVerUpgradeRspParas SoftwareVersionUpgrade(SoftwareVerUpgradeReqParas ReqParas, string apiVer = "1.0")
        {
            // Checks for a software upgrade at the URL chosen by SetUrlSftVer and reports
            // exceptions through status.
            SoftwareVerUpgradeRspParas rsp = new SoftwareVerUpgradeRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
                
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.software.version.upgrade.check", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<SoftwareVerUpgradeRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.status = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }

        /// <summary>
        /// 远程插件升级服务器
        /// </summary>
        /// <param name="ReqParas"></param>
        /// <param name="apiVer"></param>
        /// <returns></returns>
        public static SoftwareVerUpgradeRspParas PlugVersionUpgrade(SoftwareVerUpgradeReqParas ReqParas, string apiVer = "1.0")
        {
            // Sends the same upgrade-check action as SoftwareVersionUpgrade, but always to the
            // Release host below, whatever SetUrlSftVer selected.
            SoftwareVerUpgradeRspParas rsp = new SoftwareVerUpgradeRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
                
                // This local URL bypasses m_LoginUrl, so the loginUrl override of SetUrlSftVer has
                // no effect on this call.
                string login_Url = "https://a1.cloud-api.example/pt.json?";
                string rep = CalrebexCloudIf.GetValue(login_Url, SftVersion, "s.pt.software.version.upgrade.check", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<SoftwareVerUpgradeRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.status = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// Serializes a SoftwareVerUpgradeReqParas under the MAC-check action and, like the upgrade
        /// wrappers, reports exceptions through status.
        /// </summary>
        public static CheckMacUniqueRspParas VerifyMacUnique(SoftwareVerUpgradeReqParas ReqParas, string apiVer = "1.0")
        {
            CheckMacUniqueRspParas rsp = new CheckMacUniqueRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.authorize.mac.check", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<CheckMacUniqueRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.status = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        
        /// <summary>
        /// Posts a production test log; the success flag of the reply says whether the server
        /// stored it.
        /// </summary>
        public static AddTestLogRspParas AddTestLog(AddTestLogReqParas ReqParas, string apiVer = "1.0")
        {
            AddTestLogRspParas rsp = new AddTestLogRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.production.log.test.add", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AddTestLogRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// Sends the product-bind action and returns the parsed reply or a success false response
        /// holding the exception text.
        /// </summary>
        public static ProdBindRspParas ProdBind(ProdBindReqParas ReqParas, string apiVer = "1.0")
        {
            ProdBindRspParas rsp = new ProdBindRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
              
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.production.product.bind", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<ProdBindRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
           
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// Posts the MAC-bind action; each call is one request with no retry, so a timeout after
        /// 3000 ms surfaces as success false.
        /// </summary>
        public static BindMACRspParas BindMACtoUUID(BindMACReqParas ReqParas, string apiVer = "1.0")
        {
            BindMACRspParas rsp = new BindMACRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
              
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.authorize.mac.bind", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<BindMACRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// Queries authorization info; the reply type decides which JSON fields are read, and
        /// unknown fields are ignored by the default deserializer settings.
        /// </summary>
        public static GetAuthInfoByUUIDRspParas GetAuthInfoByUUID(GetAuthInfoByUUIDReqParas ReqParas, string apiVer = "1.0")
        {
            GetAuthInfoByUUIDRspParas rsp = new GetAuthInfoByUUIDRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.authorize.info.get", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<GetAuthInfoByUUIDRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// Queries test logs through the test-log query action with the usual error handling.
        /// </summary>
        public static QueryTestLogRspParas QueryTestLog(QueryTestLogReqParas ReqParas, string apiVer = "1.0")
        {
            QueryTestLogRspParas rsp = new QueryTestLogRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.test.log.query", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<QueryTestLogRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// Shares the package-add action with PackModules; the two differ in request and response
        /// types only.
        /// </summary>
        public static AddPackageLogRspParas AddPackageLog(AddPackageLogReqParas ReqParas, string apiVer = "1.0")
        {
            AddPackageLogRspParas rsp = new AddPackageLogRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.package.add", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AddPackageLogRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// Queries package logs; an HTTP failure comes back from GetValue as an error JSON and
        /// parses into success false.
        /// </summary>
        public static QueryPackageLogRspParas QueryPackageLog(QueryPackageLogReqParas ReqParas, string apiVer = "1.0")
        {
            QueryPackageLogRspParas rsp = new QueryPackageLogRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.package.query", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<QueryPackageLogRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// Overload chosen by AllocateMacSNReqParas, which posts the sn-mac apply action.
        /// </summary>
        public static AllocateMacSNRspParas AllocateMacSN(AllocateMacSNReqParas ReqParas, string apiVer = "1.0")
        {
            AllocateMacSNRspParas rsp = new AllocateMacSNRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.sn.mac.apply", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AllocateMacSNRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        /// <summary>
        /// Overload chosen by AllocateMacSNReqParas2, which posts the production apply action
        /// instead, while both parse into AllocateMacSNRspParas.
        /// </summary>
        public static AllocateMacSNRspParas AllocateMacSN(AllocateMacSNReqParas2 ReqParas, string apiVer = "1.0")
        {
            AllocateMacSNRspParas rsp = new AllocateMacSNRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.production.apply", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<AllocateMacSNRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        /// <summary>
        /// Queries MAC and serial data with the same serialize, post and parse path as the other
        /// wrappers.
        /// </summary>
        public static QueryMacSNRspParas QueryMacSN(QueryMacSNReqParas ReqParas, string apiVer = "1.0")
        {
            QueryMacSNRspParas rsp = new QueryMacSNRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.mac.sn.query", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<QueryMacSNRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        /// <summary>
        /// Reports that labels were printed, using the printed action; the response parses into
        /// ReportPrintLogRspParas.
        /// </summary>
        public static ReportPrintLogRspParas ReportPrintLog(ReportPrintLogReqParas ReqParas, string apiVer = "1.0")
        {
            ReportPrintLogRspParas rsp = new ReportPrintLogRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
             
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.mac.sn.printed", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<ReportPrintLogRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        /// <summary>
        /// Fetches work orders for a token; the token travels inside the encrypted JSON, not as a
        /// separate form field.
        /// </summary>
        public static GetWorkOrderByTokenIdRspParas GetWorkOrderByTokenId(GetWorkOrderByTokenIdReqParas ReqParas, string apiVer = "1.0")
        {
            GetWorkOrderByTokenIdRspParas rsp = new GetWorkOrderByTokenIdRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
             
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.production.order.query", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<GetWorkOrderByTokenIdRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
             
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        /// <summary>
        /// Cancels a package through the package-cancel action and returns the parsed reply.
        /// </summary>
        public static UnpackageRspParas Unpackage(UnpackageReqParas ReqParas, string apiVer = "1.0")
        {
            UnpackageRspParas rsp = new UnpackageRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.package.cancel", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<UnpackageRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        /// <summary>
        /// Logs in and keeps the session id for all later calls in the process, since sessionId is
        /// static.
        /// </summary>
        public static UserLoginRspParas UserLogin(UserLoginReqParas ReqParas, string apiVer = "1.0")
        {
            // Clearing first makes the login request signed and posted without a sid, and leaves
            // sessionId empty if the login fails or throws.
            sessionId = "";
            UserLoginRspParas rsp = new UserLoginRspParas();
            try
            {
                string Data = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.test.user.login", Data, apiVer);
                rsp = JsonConvert.DeserializeObject<UserLoginRspParas>(rep);
                // Only a successful reply updates the session; from then on GetValue adds the sid
                // part to every signature.
                if (rsp.success) sessionId = rsp.result.sessionId ;
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        /// <summary>
        /// Posts the logout action with the current session id in both the signature and the sid
        /// field.
        /// </summary>
        public static UserLogoutRspParas UserLogout(UserLogoutReqParas ReqParas, string apiVer = "1.0")
        {
            UserLogoutRspParas rsp = new UserLogoutRspParas();
            try
            {
                string Data = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.test.user.loginout", Data, apiVer);
                rsp = JsonConvert.DeserializeObject<UserLogoutRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        /// <summary>
        /// Reports the assembly's version number, not the m_DllVersion string.
        /// </summary>
        public static string  GetDllVersion()
        {
            return typeof(CalrebexCloudIf).Assembly.GetName().Version.ToString();
        }
        /// <summary>
        /// 返回模组包装结果信息
        /// </summary>
        /// <param name="tokenId"></param>
        /// <param name="sn"></param>
        /// <returns></returns>
        public static bool CalrebexModulePackageCheck(string tokenId, string sn,ref string result)
        {
            
            // Builds the request from the two strings and calls PackageCheck with version 1.0; on
            // success result holds the whole reply as JSON, otherwise the errorMsg text, and the
            // return value is the reply's success flag.
            PackageReqParas packageReq = new PackageReqParas();
            PackageRspParas packageRsp = new PackageRspParas();
            packageReq.sn = sn;
            packageReq.tokenId = tokenId;
            packageRsp = CalrebexCloudIf.PackageCheck(packageReq, "1.0");
            if (packageRsp.success)
                result = packageRsp.ToJsonString(false);
            else
                result = packageRsp.errorMsg;
            return packageRsp.success;
        }
        /// <summary>
        /// Returns true only when the lookup succeeds and the authorization status is 1. A
        /// successful lookup with any other status returns false while result still holds the full
        /// reply JSON, so a false return does not always mean an error text.
        /// </summary>
        public static bool CalrebexModuleGetProductInfo(string tokenId, string sn, ref string result)
        {
            GetProdInfoReqParas req = new GetProdInfoReqParas();
            GetProdInfoRspParas rsp = new GetProdInfoRspParas();
            req.sn = sn;
            req.tokenId = tokenId;
            rsp = CalrebexCloudIf.GetProdInfoBySnAndTokenId(req, "1.0");
            if (rsp.success)
            {
                result = rsp.ToJsonString(false);
                // Reads result.deviceAuthorizeLogVO directly, so a successful reply is assumed to
                // carry both objects.
                if (rsp.result.deviceAuthorizeLogVO.authStatus != 1)
                    return false;
            }
            else
                result = rsp.errorMsg;
            return rsp.success;
        }
        //***flash数据加密***
        public static GetSecretKeyRspParas GetSecretKey(GetSecretKeyReqParas ReqParas, string apiVer = "1.0")
        {
            // Requests a secret key for flash data through the secret-key action; the reply is
            // parsed into GetSecretKeyRspParas.
            GetSecretKeyRspParas rsp = new GetSecretKeyRspParas();
            try
            {
                string Data = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = GetValue(m_LoginUrl, SftVersion, "s.pt.dev.secret.key.get", Data, apiVer);
                rsp = JsonConvert.DeserializeObject<GetSecretKeyRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }

        public static SecretAuthRspParas SecretAuth(SecretAuthReqParas ReqParas, string apiVer = "1.0")
        {
            // Posts the secure-auth action; like the other wrappers it never throws for network
            // failures and returns success false instead.
            SecretAuthRspParas rsp = new SecretAuthRspParas();
            try
            {
                string Data = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
              
                string rep = GetValue(m_LoginUrl, SftVersion, "s.pt.dev.secure.auth", Data, apiVer);
                rsp= JsonConvert.DeserializeObject<SecretAuthRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
            
        }
		//[v2.4]
        public static GetLabelTemplateRspParas GetLabelTemplate(GetLabelTemplateReqParas ReqParas, string apiVer = "1.0")
        {
            // Fetches a label template; rep starts empty but is always replaced by GetValue's
            // result before parsing.
            GetLabelTemplateRspParas rsp = new GetLabelTemplateRspParas();
            try
            {
                string Data = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = "";
                rep = GetValue(m_LoginUrl, SftVersion, "s.pt.test.template.get", Data, apiVer);
               
                rsp = JsonConvert.DeserializeObject<GetLabelTemplateRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
              
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }

        //[v2.7]
        public static ModulePackageCheckRspParas ModulePackageCheck(ModulePackageCheckReqParas ReqParas, string apiVer = "1.0")
        {
            // Checks a module package through the package-check action, separate from
            // PackageCheck, which uses the sn-package action.
            ModulePackageCheckRspParas rsp = new ModulePackageCheckRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.package.check", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<ModulePackageCheckRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        //***打包***
        public static PackModuleRspParas PackModules(PackModuleReqParas ReqParas, string apiVer = "1.0")
        {
            // Posts the same package-add action as AddPackageLog, parsed into PackModuleRspParas.
            PackModuleRspParas rsp = new PackModuleRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.package.add", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<PackModuleRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
             
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        //***关闭模组包***
        public static CloseModulePackRspParas CloseModulePackage(CloseModulePackReqParas ReqParas, string apiVer = "1.0")
        {
            // Finishes a module package with the package-finish action; the success flag of the
            // reply reports the outcome.
            CloseModulePackRspParas rsp = new CloseModulePackRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.package.finish", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<CloseModulePackRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
             
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        
        //***cb代工模式***
        //***SN绑定***

        //对模组包中模组进行SN绑定操作,模组SN必须在[生产工单]中注册后方能操作
        public static BindSNRspParas BindSN(BindSNReqParas ReqParas, string apiVer = "1.0")
        {
            // Binds serial numbers through the sn-bind action; per the note above, the server
            // rejects serials not registered on the work order.
            BindSNRspParas rsp = new BindSNRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.sn.bind", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<BindSNRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }

        //***SN解绑定***
        public static UnbindSNRspParas UnBindSN(UnbindSNReqParas ReqParas, string apiVer = "1.0")
        {
            // The reverse of BindSN, posted under the sn-unbind action with the same error
            // handling.
            UnbindSNRspParas rsp = new UnbindSNRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.sn.unbind", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<UnbindSNRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        //***SN退领取***
        public static ReviewOrderSubmitRspParas ReviewOrderSubmit(ReviewOrderSubmitReqParas ReqParas, string apiVer = "1.0")
        {
            // Submits a review order; QueryReviewOrder then reads its status.
            ReviewOrderSubmitRspParas rsp = new ReviewOrderSubmitRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
              
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.review.order.submit", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<ReviewOrderSubmitRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        //***SN退领取 获取退领取订单状态***
        public static QueryReviewOrderRspParas QueryReviewOrder(QueryReviewOrderReqParas ReqParas, string apiVer = "1.0")
        {
            // Reads a review order's status through the review-order get action.
            QueryReviewOrderRspParas rsp = new QueryReviewOrderRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.review.order.get", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<QueryReviewOrderRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
             
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        /// <summary>
        /// Binds a serial to a new PID within a review order, using the review-order bind action.
        /// </summary>
        public static BindSNToNewPIDRspParas BindSNToNewPID(BindSNToNewPIDReqParas ReqParas, string apiVer = "1.0")
        {
            BindSNToNewPIDRspParas rsp = new BindSNToNewPIDRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.review.order.bind", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<BindSNToNewPIDRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }
        }
        //***下载文件***
        BackgroundWorker DloadFileWork = null;
        /// <summary>
        /// FIFO of pending downloads and also the lock object guarding it and the worker field;
        /// index 0 is the task being downloaded.
        /// </summary>
        List<DownloadFileReqParas> DownloadTasks = new List<DownloadFileReqParas>();

        /// <summary>
        /// Queues a download and returns at once, so the success flag here means only that the
        /// request was accepted. Progress and completion reach the caller through the delegates
        /// copied from the request.
        /// </summary>
        public DownloadFileRspParas DownloadFile(DownloadFileReqParas ReqParas, string apiVer = "1.0")
        {

            CalrebexLoger.WriteLine("start to download ...");
            DownloadFileRspParas rsp = new DownloadFileRspParas();
            // The copy is what gets queued, so later changes to the caller's object do not affect
            // a task already waiting.
            DownloadFileReqParas req = new DownloadFileReqParas();
            req.url = ReqParas.url;
            req.md5 = ReqParas.md5;
            req.DestinationFile = ReqParas.DestinationFile;
            req.fileSize = ReqParas.fileSize;
            req.processChanged = ReqParas.processChanged;
            req.workComplete = ReqParas.workComplete;
            // The worker takes tasks, and lets itself go, under this lock: a task queued here is
            // taken by the running worker, or finds none and starts one.
            lock (DownloadTasks)
            {
                DownloadTasks.Add(req);

                // A null worker means none is running: it is either the first download or the last
                // worker emptied the queue and cleared itself.
                if (DloadFileWork == null)
                {
                    DloadFileWork = new BackgroundWorker();

                    CalrebexLoger.WriteLine("start to dowork ...");
                    DloadFileWork.DoWork += DloadFileWork_DoWork;
                    DloadFileWork.WorkerReportsProgress = false;
                    DloadFileWork.WorkerSupportsCancellation = true;
                }
                // A request queued on a running worker is told of its progress and end too.
                if (ReqParas.processChanged != null)
                {
                    DloadFileWork.WorkerReportsProgress = true;
                    DloadFileWork.ProgressChanged += ReqParas.processChanged.Invoke;
                }
                if (ReqParas.workComplete != null)
                {
                    // Handlers are added on every call and never removed, so while one worker
                    // lives, each completion handler it has collected runs once when it finishes
                    // the whole queue.
                    DloadFileWork.RunWorkerCompleted += ReqParas.workComplete.Invoke;
                }
                // A worker already busy will pick up the new task from the queue in its loop, so
                // it must not be started again.
                if(!DloadFileWork.IsBusy)
                    DloadFileWork.RunWorkerAsync();
            }

            // No download result is known yet; the outcome arrives later through workComplete.
            rsp.success = true;
            return rsp;
        }
        private static int MaxDownloadThreads = 5;

        /// <summary>
        /// Runs on the worker thread and drains the queue one file at a time. It stops only when
        /// the queue is empty, and e.Result then holds whether the last task finished with a
        /// matching checksum.
        /// </summary>
        private void DloadFileWork_DoWork(object sender, DoWorkEventArgs e)
        {
            bool fDoneOk = false;
            while (true)
            { 
                lock (DownloadTasks)
                {
                    // The empty check and the disposal share the lock with DownloadFile, so a task
                    // cannot be added between this check and the field being set to null.
                    if (DownloadTasks.Count == 0)
                    {
                        e.Result = fDoneOk;
                        DloadFileWork.Dispose();
                        DloadFileWork = null;
                        return;
                    }
                }
            
                try
                {
                    object[] obj = new object[2];
                   
                    // The head task is read but not removed; it stays queued until it succeeds, so
                    // failures can clear it with the rest.
                    string url = DownloadTasks[0].url;
                  
                    string md5 = DownloadTasks[0].md5;
                  
                    int fileSize = DownloadTasks[0].fileSize;

                    string DestinationFile = DownloadTasks[0].DestinationFile;
                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                    // No proxy is used, matching the API requests.
                    httpWebRequest.Proxy = null;
                    using HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse;
                    using Stream responseStream = httpWebResponse.GetResponseStream();

                    // The expected length from the response header is the divisor for the progress
                    // percentage below.
                    long totalDownloadedByte = httpWebResponse.ContentLength;
                   
                    long proLen = 0;
                    using Stream writeStream = new FileStream(DestinationFile, FileMode.Create);
                    
                    // Reads and writes in 1024-byte chunks; the first chunk is read here so the
                    // loop can test for end of stream before writing.
                    byte[] btArray = new byte[1024];
                   
                    int cSize = responseStream.Read(btArray, 0, btArray.Length);
                    proLen += cSize;
                    CalrebexLoger.WriteLine(url);
                    int oldProcent = -1; int procent;
                    while (cSize > 0)
                    {
                        writeStream.Write(btArray, 0, cSize);
                        cSize = responseStream.Read(btArray, 0, btArray.Length);
                        proLen += cSize;
                        // With a length of 4096, after the second chunk proLen is 2048 and the
                        // percent is 50. Values are capped at 95 so that 100 is reported only
                        // after the checksum passes.
                        procent= (int)(proLen * 100 / totalDownloadedByte);
                        if (procent > 95) procent = 95;
                        // Progress is reported only when the percent rises, so a chunk that keeps
                        // the same whole number sends nothing, and the final zero-byte read does
                        // not repeat 95.
                        if (procent > oldProcent)
                        {
                            obj[0] = string.Format("文件正在下载{0}%...", procent);
                            obj[1] = url;
                            if (DloadFileWork.WorkerReportsProgress)
                                DloadFileWork.ReportProgress(procent, obj);
                            oldProcent = procent;
                            // The log gets an entry only at multiples of 5, keeping it shorter
                            // than the progress events.
                            if (procent % 5 == 0)
                            {
                                CalrebexLoger.WriteLine(string.Format("文件正在下载{0}%...", procent));
                            }

                        }


                    };
                    //下面才关闭文件
                    writeStream.Close();
                    responseStream.Close();
                    // The file is closed before hashing so the whole file is on disk; the
                    // comparison is case-sensitive against the lowercase hex that MD5EncryptFile
                    // produces.
                    string md5_2 = MD5EncryptFile(DestinationFile);
                    // A task whose md5 is the literal NONE skips the check and counts as a success
                    // whatever its content.
                    if (md5_2 != md5 && md5 != "NONE")
                    {
                        File.Delete(DestinationFile);
                        obj[0] = string.Format("文件校验失败！请重新下载（已删除）...");
                        CalrebexLoger.WriteLine("file download fail.");
                        if (DloadFileWork.WorkerReportsProgress)
                            DloadFileWork.ReportProgress(90, obj);
                        // A checksum failure drops every queued task, not just this one, and the
                        // file just written is deleted.
                        lock (DownloadTasks) DownloadTasks.Clear();
                        fDoneOk = false;
                        // Going back to the loop top finds the cleared queue and ends the worker
                        // with a false result.
                        continue;
                    }
                    obj[0] = string.Format("文件下载成功！");
                    CalrebexLoger.WriteLine("file download ok.");
                    if (DloadFileWork.WorkerReportsProgress)
                        DloadFileWork.ReportProgress(100, obj);
                    // Only a verified download is removed from the head, so the next loop pass
                    // starts the following task.
                    lock (DownloadTasks) DownloadTasks.RemoveAt(0);
                    fDoneOk = true;



                }
                catch (Exception ex)
                {
                   

                    fDoneOk = false;
                    CalrebexLoger.WriteLine("download file err:" + ex.Message);
                    // Any exception during download or writing also empties the whole queue,
                    // ending the worker on its next pass with a false result.
                    lock (DownloadTasks) DownloadTasks.Clear();
                }

            }
        }
        /// <summary>
        /// Hashes a whole file and returns its MD5 as 32 lowercase hex characters, the form DoWork
        /// compares with each task's md5.
        /// </summary>
        public static string MD5EncryptFile(string path)
        {
            // The entire file is read into memory at once, so memory use grows with file size; a
            // missing path throws here.
            byte[] data = File.ReadAllBytes(path);
            //声明MD5类 
            MD5 md5 = new MD5CryptoServiceProvider();

            //计算数据的MD5散列码 
            byte[] result = md5.ComputeHash(data);

            //对数据进行编码 
            string str = "";
            // Two lowercase hex characters per byte, the same format MD5Encrypt uses for strings.
            foreach (byte b in result)
            { str = str + b.ToString("x2"); }
            return str;
        }
        //***获取素材文件url***
        public static GetMeansFileRsp GetMeansFile(MeansFileGetReq ReqParas, string apiVer = "1.0")
        {
            // Fetches a material file URL through the means-file action; the returned address
            // could then be passed to DownloadFile.
            GetMeansFileRsp rsp = new GetMeansFileRsp();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.means.file.get", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<GetMeansFileRsp>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        public static GetMeansTypeListRsp GetMeansTypeList(GetMeansTypeListReq ReqParas, string apiVer = "1.0")
        {
            // Lists material types through the means-type list action with the usual failure
            // handling.
            GetMeansTypeListRsp rsp = new GetMeansTypeListRsp();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.means.type.list", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<GetMeansTypeListRsp>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        //*****mac自增***
        public static PackageChildrenQueryRsp PackageChildrenQuery(PackageChildrenQueryReq ReqParas, string apiVer = "1.0")
        {
            // Queries the children of a package; the reply parses into PackageChildrenQueryRsp.
            PackageChildrenQueryRsp rsp = new PackageChildrenQueryRsp();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);

                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.package.children.query", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<PackageChildrenQueryRsp>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }


        }
        //***获取固件下载地址及md5***v2.11
        public static GetBomFileInfoRspParas GetBomFileInfo(GetBomFileInfoReqParas ReqParas, string apiVer = "1.0")
        {
            // Gets a firmware download URL and its MD5; those values match the url and md5 fields
            // a DownloadFile request needs.
            GetBomFileInfoRspParas rsp = new GetBomFileInfoRspParas();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.bom.download.url.get", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<GetBomFileInfoRspParas>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
             
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
        //***产测结果上报***
        public static ProductionReportRsp ProductionSNReport(ProductionReportReq ReqParas, string apiVer = "1.0")
        {
            // Reports production test results through the production report action, returning
            // success false with the exception text if anything throws.
            ProductionReportRsp rsp = new ProductionReportRsp();
            try
            {
                string reqs = Newtonsoft.Json.JsonConvert.SerializeObject(ReqParas);
               
                string rep = CalrebexCloudIf.GetValue(m_LoginUrl, SftVersion, "s.pt.dev.prodution.report", reqs, apiVer);
                rsp = JsonConvert.DeserializeObject<ProductionReportRsp>(rep);
                return rsp;
            }
            catch (Exception ex)
            {
               
                rsp.errorMsg = ex.Message;
                rsp.success = false;
                return rsp;
            }

        }
    }
}
