/*
 * Points CalrebexLoger at a temporary file and writes two lines through its static WriteLine. Each
 * line must end with its text after a bracketed prefix, with bytes written as upper-case hex, each
 * followed by a space.
 */
using System.IO;
using ElleLin;
using Xunit;

namespace DebugHelper.Tests.ElleLin
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, since the logger's file is static.
    /// </summary>
    [Collection("CalrebexLoger")]
    public class CalrebexLogerTests
    {
        [Fact]
        public void WritesTheGivenLinesToItsFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                new CalrebexLoger(file);
                CalrebexLoger.WriteLine("first line");
                CalrebexLoger.WriteLine(new byte[] { 0x0A, 0xFF }, 2);

                string[] lines = File.ReadAllLines(file);
                Assert.Equal(2, lines.Length);
                Assert.EndsWith("] first line", lines[0]);
                Assert.EndsWith("] 0A FF ", lines[1]);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
