/*
 * Checks DataPointBLL against the schema file in Common/Data, both ways: DP bytes in and display
 * text out, and DP values encoded to bytes and parsed back. Each DP is id, type, a two-byte length
 * and the value. GetDpShowText walks the DPs in turn, sets isCorrect, and writes each parsed value
 * back into the schema item's CurrentVal. The English language file is loaded first so the error
 * texts can be matched.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using Xunit;

namespace DebugHelper.Tests.Common
{
    /// <summary>
    /// The DP schema file a user imports, and the DP bytes shown as lines against it.
    /// </summary>
    public class DataPointTests
    {
        private readonly DataPointBLL bll = new DataPointBLL();

        /// <summary>
        /// Loading also fills the program's global language dictionary; the expected error texts
        /// are taken from the same table.
        /// </summary>
        private readonly IDictionary language = TestLanguage.Load();

        private static DpModel ImportSchema()
        {
            return Function.JsonDiserialData<DpModel>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Common", "Data", "dp_schema.json"));
        }

        [Fact]
        public void ReportedDpsAreShownAsLinesOfTheImportedSchema()
        {
            DpModel schema = ImportSchema();
            bool isCorrect = false;
            // bool DP 1 on, value DP 2 = 300, enum DP 3 = index 2
            byte[] dp = { 1, 1, 0, 1, 1, 2, 2, 0, 4, 0, 0, 1, 0x2C, 3, 4, 0, 1, 2 };

            string text = bll.GetDpShowText(dp, schema, ref isCorrect);

            Assert.True(isCorrect);
            Assert.Equal("dpid: 1\r\nname: Switch\r\ntype: bool\r\nvalue: On\r\n\r\n"
                + "dpid: 2\r\nname: Temperature\r\ntype: value\r\nvalue: 300\r\n\r\n"
                + "dpid: 3\r\nname: Mode\r\ntype: enum\r\nvalue: heat", text);
            // Parsing stores the shown value back into the schema item, as a string.
            Assert.Equal("300", schema.Dp_Data.Single(p => p.Id == 2).CurrentVal);
        }

        [Fact]
        public void DpWhoseBytesDoNotFitItsTypeIsReportedInsteadOfShown()
        {
            DpModel schema = ImportSchema();
            bool isCorrect = true;

            // a value DP carries 4 bytes; this one has 1
            string text = bll.GetDpShowText(new byte[] { 2, 2, 0, 1, 5 }, schema, ref isCorrect);
            // A length that does not fit the type clears isCorrect, which starts true here, and
            // the text begins with the analysis-exception message.
            Assert.False(isCorrect);
            Assert.StartsWith(language["DpDataAnalysisException"].ToString(), text);

            // type byte 9 is no DP type
            text = bll.GetDpShowText(new byte[] { 1, 9, 0, 1, 1 }, schema, ref isCorrect);
            Assert.False(isCorrect);
            Assert.Equal(language["DpDataError"] + ": 0", text);
        }

        [Fact]
        public void DpValuesAreEncodedHighByteFirstAndReadBackTheSame()
        {
            DpModel schema = ImportSchema();
            DpDataItem value = schema.Dp_Data.Single(p => p.Id == 2);
            DpDataItem label = schema.Dp_Data.Single(p => p.Id == 4);
            value.CurrentVal = "-2";
            label.CurrentVal = "h\u00e9";

            byte[] valueBytes = bll.GetObjDpValue(value);
            byte[] labelBytes = bll.GetObjDpValue(label);
            // -2 is written as a four-byte two's-complement value, high byte first: FF FF FF FE
            // after the header 2, 2, 0, 4.
            Assert.Equal(new byte[] { 2, 2, 0, 4, 0xFF, 0xFF, 0xFF, 0xFE }, valueBytes);
            // the length counts UTF-8 bytes: 'é' takes two
            Assert.Equal(new byte[] { 4, 3, 0, 3, 0x68, 0xC3, 0xA9 }, labelBytes);

            bool isCorrect = false;
            // The two encoded DPs joined in one buffer parse back in order, the second starting
            // right after the first one's value bytes.
            string text = bll.GetDpShowText(valueBytes.Concat(labelBytes).ToArray(), schema, ref isCorrect);
            Assert.True(isCorrect);
            Assert.EndsWith("value: -2\r\n\r\ndpid: 4\r\nname: Label\r\ntype: string\r\nvalue: h\u00e9", text);
        }
    }
}
