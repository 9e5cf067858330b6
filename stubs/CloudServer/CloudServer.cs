// Stand-in for the production cloud API (pt.json) that ElleLin's CalrebexCloudIf calls: a plain local HTTP
// server on 127.0.0.1, not the real service. It takes the form post, checks the sign, decrypts "data" and
// answers in the BaseResponse shape, with a result built from the request; a bad sign or an unknown action
// gets success:false. Calls that authorize devices are always refused (it stands in for a licence server).
// It also serves one file, for DownloadFile and the calls that hand out a file URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CloudStub
{
    public class CloudServer : IDisposable
    {
        /// <summary>The key the library signs and encrypts with.</summary>
        private const string DefaultKey = "YOUR_AES_KEY_16B";

        private static readonly string[] Refused = { "s.pt.dev.authorize", "s.pt.dev.validate", "s.pt.dev.secure.auth" };
        private readonly HttpListener listener = new HttpListener();
        private readonly string key;
        private readonly Dictionary<string, Func<JObject, object>> actions;

        private int Port { get; }
        /// <summary>The address to hand to CalrebexCloudIf.SetUrlSftVer(..., loginUrl).</summary>
        public string Url => "http://127.0.0.1:" + Port + "/pt.json?";
        /// <summary>The file served at FileUrl and offered by the upgrade check, as version FileVersion.</summary>
        public string FilePath { get; set; }
        public string FileVersion { get; set; } = "1.0.0";
        public string FileUrl => FilePath == null ? null : "http://127.0.0.1:" + Port + "/files/" + Path.GetFileName(FilePath);

        /// <summary>Listens on 127.0.0.1:port (a free port when 0); key is the secret it checks signs with.</summary>
        public CloudServer(int port = 0, string key = DefaultKey)
        {
            this.key = key;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            actions = new Dictionary<string, Func<JObject, object>>
            {
                // calls whose response carries no result
                ["s.pt.dev.spot.test"] = null, ["s.pt.dev.authorize.log.add"] = null, ["s.pt.production.product.bind"] = null,
                ["s.pt.dev.package.add"] = null, ["s.pt.dev.sn.mac.apply"] = null, ["s.pt.dev.production.apply"] = null,
                ["s.pt.dev.mac.sn.printed"] = null, ["s.pt.dev.package.cancel"] = null, ["s.pt.dev.package.finish"] = null,
                ["s.pt.dev.review.order.submit"] = null, ["s.pt.test.user.loginout"] = null,
                // calls with a result, built from the request
                ["s.pt.test.user.login"] = q => new { sessionId = Md5(q["username"] + "|" + DateTime.Now.Ticks), permissions = new object[0] },
                ["s.pt.software.version.upgrade.check"] = q => UpgradeCheck((string)q["softwareVersion"]),
                ["s.pt.dev.authorize.api.token.get"] = q => new { id = q["tokenId"], type = q["type"] },
                ["s.pt.dev.production.info.get"] = q => new { deviceAuthorizeLogVO = new { sn = q["sn"], tokenId = q["tokenId"] } },
                ["s.pt.dev.authorize.info.get"] = q => q,
                ["s.pt.dev.sn.package"] = q => Has(q, "sn", "tokenId"),
                ["s.pt.dev.mac.get"] = q => new { mac = q["mac"] },
                ["s.pt.dev.authorize.mac.check"] = q => q["mac"],
                ["s.pt.dev.authorize.mac.bind"] = q => q["mac"],
                ["s.pt.production.log.test.add"] = q => string.Join("|", q["content"]?["tokenId"], q["content"]?["sn"], q["content"]?["mac"]),
                ["s.pt.dev.test.log.query"] = q => Page(q, "totalCount", "datas"),
                ["s.pt.dev.package.query"] = q => Page(q, "totalCount", "datas"),
                ["s.pt.dev.mac.sn.query"] = q => Page(q, "totalCount", "datas"),
                ["s.pt.dev.package.children.query"] = q => Page(q, "totoalCount", "data"),
                ["s.pt.dev.production.order.query"] = q => "WO" + Md5((string)q["tokenId"]).Substring(0, 12),
                ["s.pt.dev.secret.key.get"] = q => Guid.NewGuid().ToString("N"),
                ["s.pt.test.template.get"] = q => new { token = Md5((string)q["orderCode"]), bindVOList = new[] { new { templateName = Path.GetFileName(FilePath), templateCodeUrl = FileUrl, downloadTemplateCodeMD5 = FileMd5() } } },
                ["s.pt.dev.package.check"] = q => new { checkResult = q["packageCodes"]?.Any() == true, failedMsg = new object[0] },
                ["s.pt.dev.sn.bind"] = q => Has(q, "terminalSN", "authSN"),
                ["s.pt.dev.sn.unbind"] = q => Has(q, "terminalSN"),
                ["s.pt.dev.review.order.get"] = q => new { productionReviewVO = new { code = q["code"] } },
                ["s.pt.dev.review.order.bind"] = q => new { alreadyBindSnNumber = Has(q, "sn") ? 1 : 0, productionReviewVO = new { code = q["code"] } },
                ["s.pt.dev.means.file.get"] = q => new { url = FileUrl, md5 = FileMd5(), fileName = Path.GetFileName(FilePath), version = FileVersion, fileType = q["fileTypeCode"], fileCode = q["materialCode"] },
                ["s.pt.dev.means.type.list"] = q => new[] { new { code = q["meansType"], name = q["meansType"] } },
                ["s.pt.dev.bom.download.url.get"] = q => FileUrl,
                ["s.pt.dev.prodution.report"] = q => Has(q, "orderCode", "sn"),
            };
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    byte[] body;
                    if (ctx.Request.HttpMethod == "POST")
                    {
                        string form = new StreamReader(ctx.Request.InputStream, Encoding.ASCII).ReadToEnd();
                        body = Encoding.UTF8.GetBytes(Answer(form).ToString(Newtonsoft.Json.Formatting.None));
                        ctx.Response.ContentType = "application/json;charset=UTF-8";
                    }
                    else if (FilePath != null && ctx.Request.Url.AbsolutePath == new Uri(FileUrl).AbsolutePath)
                        body = File.ReadAllBytes(FilePath);
                    else
                    {
                        ctx.Response.StatusCode = 404;
                        body = new byte[0];
                    }
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                    ctx.Response.Abort();
                }
            }
        }

        /// <summary>Checks and answers one form post of the library (a, t, v, data, sign, clientid, sftversion, sid).</summary>
        private JObject Answer(string form)
        {
            // The library writes the values as they are, without URL encoding.
            var f = form.Split('&').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
            string Get(string name) => f.TryGetValue(name, out string value) ? value : "";
            string a = Get("a");
            if (Get("sign") != Sign(a, Get("clientid"), Get("sid"), Get("v"), Get("t"), Get("data")))
                return Fail("sign_invalid", "sign check failed");
            if (Refused.Contains(a))
                return Fail("auth_refused", "device authorization is refused by the local stand-in");
            if (!actions.TryGetValue(a, out var result))
                return Fail("action_unknown", "unknown action " + a);
            JObject rsp;
            try
            {
                JObject q = JObject.Parse(Decrypt(Get("data")));
                rsp = new JObject { ["success"] = true, ["errorCode"] = null, ["errorMsg"] = null, ["t"] = Now() };
                if (result != null)
                    rsp["result"] = JToken.FromObject(result(q) ?? JValue.CreateNull());
            }
            catch (Exception ex)
            {
                return Fail("param_error", ex.Message);
            }
            return rsp;
        }

        private JObject Fail(string code, string msg)
        {
            return new JObject { ["success"] = false, ["errorCode"] = code, ["errorMsg"] = msg, ["t"] = Now() };
        }

        private static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        /// <summary>The sign as the library makes it: MD5 over key, action, client, session, version and time, and a mix of the MD5 of data.</summary>
        private string Sign(string a, string clientId, string sid, string v, string t, string data)
        {
            string m = Md5(data);
            string mix = m.Substring(8, 8) + m.Substring(0, 8) + m.Substring(24, 8) + m.Substring(16, 8);
            return Md5(key + "a=" + a + "||clientId=" + clientId + (sid == "" ? "" : "||sid=" + sid) + "||v=" + v + t + mix);
        }

        /// <summary>AES-128 ECB, PKCS7, of the hex text the library sends.</summary>
        private string Decrypt(string hex)
        {
            byte[] data = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            using (var aes = new RijndaelManaged { Key = Encoding.UTF8.GetBytes(key), Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 })
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }

        private static string Md5(string text)
        {
            return Md5(Encoding.UTF8.GetBytes(text ?? ""));
        }

        private static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
        }

        private string FileMd5()
        {
            return FilePath == null ? null : Md5(File.ReadAllBytes(FilePath));
        }

        private static bool Has(JObject q, params string[] names)
        {
            return names.All(n => !string.IsNullOrEmpty((string)q[n]));
        }

        /// <summary>A page of the one record the query names (its own filters), honouring offset and limit.</summary>
        private static JObject Page(JObject q, string countName, string listName)
        {
            var item = new JObject(q.Properties().Where(p => p.Name != "offset" && p.Name != "limit"));
            bool onPage = (int?)q["offset"] == 0 && (int?)q["limit"] > 0;
            return new JObject { [countName] = 1, [listName] = onPage ? new JArray(item) : new JArray() };
        }

        /// <summary>Offers the served file when FileVersion is newer than the caller's softwareVersion.</summary>
        private object UpgradeCheck(string softwareVersion)
        {
            bool newer = FilePath != null && new Version(FileVersion) > new Version(softwareVersion);
            var files = newer
                ? new object[] { new { name = Path.GetFileName(FilePath), md5 = FileMd5(), size = new System.IO.FileInfo(FilePath).Length.ToString(), url = FileUrl, fullUrl = FileUrl } }
                : new object[0];
            return new { hasNewVersion = newer, productionSoftwareVersionVO = new { version = FileVersion }, fileList = files };
        }
    }
}
