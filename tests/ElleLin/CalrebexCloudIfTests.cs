/*
 * Tests CalrebexCloudIf's login, signed calls, file download and generic call against a local
 * CloudServer stub. Each test gets a fresh temporary folder holding the logger's file and any
 * served or downloaded files, and Dispose deletes it. Before any call, PointAt writes the stub's
 * URL into CalrebexCloudIf's static settings, so a test must call it again whenever it starts a
 * new stub. Downloads report through a workComplete callback, which the Download helper turns into
 * an awaited bool with a ten-second limit.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CloudStub;
using ElleLin;
using Xunit;

namespace DebugHelper.Tests.ElleLin
{
    // CalrebexCloudIf and CalrebexLoger keep static state: these run one at a time with the logger's tests.
    [Collection("CalrebexLoger")]
    public class CalrebexCloudIfTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public CalrebexCloudIfTests()
        {
            Directory.CreateDirectory(dir);
            // The instance is not kept; it is built only for its effect, with its log file inside
            // dir so that Dispose removes it too.
            new CalrebexLoger(Path.Combine(dir, "cloud.log"));
        }

        public void Dispose()
        {
            // Recursive, because the folder still holds the log and any served or downloaded
            // files.
            Directory.Delete(dir, true);
        }

        private static SoftwareVerUpgradeRspParas CheckUpgrade()
        {
            return CalrebexCloudIf.SoftwareVersionUpgrade(new SoftwareVerUpgradeReqParas { softwareIdentity = "DebugHelper", softwareVersion = "1.0.0" });
        }

        private static void PointAt(string url)
        {
            // Every test uses the Release URL type; the settings are static, so each test sets
            // them again for its own stub.
            CalrebexCloudIf.SetUrlSftVer("1.0.0", "DebugHelper", CalrebexCloudIf._LoginUrlType.Release, url);
        }

        [Fact]
        public void TypedCallsComeBackWithTheCloudsAnswer()
        {
            string file = Path.Combine(dir, "DebugHelper.zip");
            // The content only has to exist so that its MD5 can be compared with the one the stub
            // lists.
            File.WriteAllText(file, "version 1.2.0");
            using (var cloud = new CloudServer { FilePath = file, FileVersion = "1.2.0" })
            {
                PointAt(cloud.Url);
                UserLoginRspParas login = CalrebexCloudIf.UserLogin(new UserLoginReqParas { username = "tester", password = "secret" });
                Assert.True(login.success, login.errorMsg);
                Assert.NotEmpty(login.result.sessionId);

                // Signed with the session from here on.
                SoftwareVerUpgradeRspParas rsp = CheckUpgrade();
                Assert.True(rsp.success, rsp.errorMsg);
                Assert.True(rsp.result.hasNewVersion);
                Assert.Equal("1.2.0", rsp.result.productionSoftwareVersionVO.version);
                // The stub must list the MD5 of the very file it serves, computed the same way the
                // library computes it.
                Assert.Equal(CalrebexCloudIf.MD5EncryptFile(file), rsp.result.fileList.Single().md5);

                // A third call to the same host: each answer must free its connection.
                rsp = CalrebexCloudIf.SoftwareVersionUpgrade(new SoftwareVerUpgradeReqParas { softwareIdentity = "DebugHelper", softwareVersion = "1.2.0" });
                Assert.True(rsp.success, rsp.errorMsg);
                // Asking from version 1.2.0 against a served 1.2.0 gives no new version.
                Assert.False(rsp.result.hasNewVersion);
            }
        }

        [Fact]
        public void ACloudThatRefusesTheSignGivesItsError()
        {
            // A stub built with a different key answers the library's signature with sign_invalid,
            // and the library leaves result null.
            using (var cloud = new CloudServer(0, "another-key-16b!"))
            {
                PointAt(cloud.Url);
                SoftwareVerUpgradeRspParas rsp = CheckUpgrade();
                Assert.False(rsp.success);
                Assert.Equal("sign_invalid", rsp.errorCode);
                Assert.Null(rsp.result);
            }
        }

        [Fact]
        public void NoCloudGivesTheLibrarysOwnError()
        {
            string url;
            using (var cloud = new CloudServer())
                url = cloud.Url;
            PointAt(url);
            SoftwareVerUpgradeRspParas rsp = CheckUpgrade();
            Assert.False(rsp.success);
            Assert.Equal("exception_error", rsp.errorCode);
            Assert.StartsWith("HttpErr:", rsp.errorMsg);
        }

        [Fact]
        public async Task DownloadFileWritesTheFileAndChecksItsMd5()
        {
            string file = Path.Combine(dir, "firmware.bin");
            // 5000 bytes counting 0 to 255 and wrapping, so byte 256 is 0 again and byte 4999 is
            // 135.
            File.WriteAllBytes(file, Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());
            string dest = Path.Combine(dir, "downloaded.bin");
            using (var cloud = new CloudServer { FilePath = file })
            {
                Assert.True(await Download(cloud.FileUrl, CalrebexCloudIf.MD5EncryptFile(file), dest));
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(dest));

                // A wrong MD5 fails the download and leaves no file behind at dest.
                Assert.False(await Download(cloud.FileUrl, "0123456789abcdef0123456789abcdef", dest));
                Assert.False(File.Exists(dest));

                // Downloads that fail on writing free their connection, or the next one waits for it.
                string nowhere = Path.Combine(dir, "missing", "downloaded.bin");
                // The folder "missing" is never created, so writing fails; md5 "NONE" is accepted
                // for any content, as the last call shows.
                Assert.False(await Download(cloud.FileUrl, "NONE", nowhere));
                Assert.False(await Download(cloud.FileUrl, "NONE", nowhere));
                Assert.True(await Download(cloud.FileUrl, "NONE", dest));
            }
        }

        [Fact]
        public async Task ADownloadQueuedOnARunningOneIsToldOfTheQueuesFailure()
        {
            string file = Path.Combine(dir, "firmware.bin");
            File.WriteAllText(file, "firmware");
            using (var cloud = new CloudServer { FilePath = file })
            {
                // Continuations run asynchronously, so the test does not carry on inside the
                // library's callback thread.
                var second = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
                var client = new CalrebexCloudIf();
                // This first download has no callback; the second is queued on the same client
                // behind it.
                client.DownloadFile(new DownloadFileReqParas { url = cloud.FileUrl, md5 = "NONE", DestinationFile = Path.Combine(dir, "a.bin") });
                // The URL names no file the stub has, so this queued download fails and its
                // callback must still be called.
                client.DownloadFile(new DownloadFileReqParas { url = cloud.Url + "no-such-file", md5 = "NONE", DestinationFile = Path.Combine(dir, "b.bin"), workComplete = (s, e) => second.TrySetResult(e.Result) });
                // Fails the test instead of hanging when the callback never comes within ten
                // seconds.
                Assert.Same(second.Task, await Task.WhenAny(second.Task, Task.Delay(10000)));
                Assert.False((bool)second.Task.Result);
            }
        }

        [Fact]
        public void AnAnswerThatDoesNotFitTheGenericCallGivesAnError()
        {
            string file = Path.Combine(dir, "bom.bin");
            File.WriteAllText(file, "bom");
            using (var cloud = new CloudServer { FilePath = file })
            {
                PointAt(cloud.Url);
                // This call's result is a URL, not an upgrade result.
                var rsp = CalrebexCloudIf.CallRemoteInterface<SoftwareVerUpgradeReqParas, SoftwareVerUpgradeRspParas>(
                    new SoftwareVerUpgradeReqParas { softwareIdentity = "DebugHelper", softwareVersion = "1.0.0" }, "s.pt.dev.bom.download.url.get");
                // The URL result cannot be read as an upgrade result, so the call reports failure
                // with a message rather than throwing.
                Assert.False(rsp.success);
                Assert.NotEmpty(rsp.errorMsg);
            }
        }

        /// <summary>
        /// Uses a new client per call and returns the bool from workComplete, failing if no answer
        /// comes within ten seconds.
        /// </summary>
        private static async Task<bool> Download(string url, string md5, string dest)
        {
            var done = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            new CalrebexCloudIf().DownloadFile(new DownloadFileReqParas { url = url, md5 = md5, DestinationFile = dest, workComplete = (s, e) => done.TrySetResult(e.Result) });
            Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(10000)));
            return (bool)done.Task.Result;
        }
    }
}
