/*
 * Builds a byte frame from up to two hex command strings held in a DebugModel and broadcasts it
 * through the MVVM Light messenger under the token in TokenName. When the send command runs, each
 * enabled text field is either stripped of whitespace or passed through changeCmd. changeCmd edits
 * the whitespace-separated hex tokens according to the model's exceptionModel, producing a
 * modified frame. The resulting hex strings are converted to bytes and concatenated, the first
 * field's bytes before the second's. The model is created in the constructor, so debugModel is set
 * before any command can run.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DebugHelper.Common.ViewModel
{
    public class DebugViewModel : ViewModelBase
    {
        /// <summary>
        /// _name is static, so every DebugViewModel instance reads and writes the same token.
        /// Setting it on one instance changes the messenger token used by all of them.
        /// </summary>
        private static string _name;
        public string TokenName
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged(() => TokenName);
            }
        }

        private DebugModel _debugModel;
        public DebugModel debugModel
        {
            get { return _debugModel; }
            set
            {
                _debugModel = value;
                RaisePropertyChanged(() => debugModel);
            }
        }

        private RelayCommand _sendData;
        public RelayCommand sendData
        {
            get
            {
                // While no command has been assigned through the setter, each read builds a fresh
                // RelayCommand bound to SendCommanData. A command stored through the setter is
                // returned as is.
                return _sendData == null ? new RelayCommand(() => SendCommanData()) : _sendData;
            }
            set { _sendData = value; }
        }

        /// <summary>
        /// If an enabled field is null or empty, the method returns before sending, so bytes
        /// already collected from the first field are dropped too. If neither field is enabled, an
        /// empty array is sent.
        /// </summary>
        private void SendCommanData()
        {
            string strSendCmd = "";
            List<byte> data = new List<byte>();
            if (debugModel.sendFirst)
            {
                if (debugModel.txtCmdFirst == null || debugModel.txtCmdFirst == "")
                    return;
                if (debugModel.changeFirst)
                    strSendCmd = changeCmd(debugModel.txtCmdFirst);
                else
                    strSendCmd = Regex.Replace(debugModel.txtCmdFirst, @"\s", "");

                byte[] bytes = Function.HexStringToBytes(strSendCmd);
                for (int i = 0; i < bytes.Length; i++)
                {
                    data.Add(bytes[i]);
                }
            }
            if (debugModel.sendSecond)
            {
                if (debugModel.txtCmdSecond == null || debugModel.txtCmdSecond == "")
                    return;
                if (debugModel.changeSecond)
                    strSendCmd = changeCmd(debugModel.txtCmdSecond);
                else
                    strSendCmd = Regex.Replace(debugModel.txtCmdSecond, @"\s", "");
                byte[] bytes = Function.HexStringToBytes(strSendCmd);
                for (int i = 0; i < bytes.Length; i++)
                {
                    data.Add(bytes[i]);
                }
            }
            // Only recipients registered for byte[] messages with this same token receive the
            // frame.
            Messenger.Default.Send<byte[]>(data.ToArray(), TokenName);
        }
        /// <summary>
        /// Works on tokens rather than characters, so each token is expected to be a two-digit hex
        /// byte; a non-hex token makes Convert.ToInt32 throw. Most modes edit the array in place
        /// and fall through to the final join, while the insert and Data255 modes build and return
        /// a longer array.
        /// </summary>
        private string changeCmd(string txt)
        {
            string[] cmds = Regex.Split(txt.Trim(), @"\s+", RegexOptions.IgnoreCase);
            // Frames shorter than nine tokens are returned with only whitespace removed. This
            // check also keeps indices 0 to 8 in range for the fixed-position edits below.
            if (cmds.Length < 9) return string.Join("", cmds);

            if (debugModel.exceptionModel == ExceptionModel.ex_CheckSum)//校验和异常
            {
                int num_sum = Convert.ToInt32("0x" + cmds[cmds.Length - 1], 16);
                // The byte moves by one, and downward only at the top, so it stays within two hex
                // digits: "10" becomes "11" and "FF" becomes "FE".
                if (num_sum >= 255)
                    cmds[cmds.Length - 1] = (num_sum - 1).ToString("X2");
                else
                    cmds[cmds.Length - 1] = (num_sum + 1).ToString("X2");
            }
            else if (debugModel.exceptionModel == ExceptionModel.ex_Header)//修改帧头异常处理
            {
                cmds[0] = "77";
            }
            else if (debugModel.exceptionModel == ExceptionModel.ex_Version)//修改版本异常处理
            {
                int num_sum = Convert.ToInt32("0x" + cmds[2], 16);
                if (num_sum >= 255)
                    cmds[2] = (num_sum - 1).ToString("X2");
                else
                    cmds[2] = (num_sum + 1).ToString("X2");
            }
            else if (debugModel.exceptionModel == ExceptionModel.ex_Cmd)//修改命令处理
            {
                int num_sum = Convert.ToInt32("0x" + cmds[5], 16);
                if (num_sum >= 255)
                    cmds[5] = (num_sum - 1).ToString("X2");
                else
                    cmds[5] = (num_sum + 1).ToString("X2");
            }
            else if (debugModel.exceptionModel == ExceptionModel.ex_Insert)
            {
                // Random.Next excludes its upper bound, so the "00" lands at an index from 2 to
                // Length-3. With nine tokens it goes somewhere from index 2 to 6, and the tokens
                // after it shift right by one.
                int num_sum = new Random().Next(2, cmds.Length - 2);
                string[] newCmds = new string[cmds.Length + 1];
                for (int i = 0; i < num_sum; i++)
                {
                    newCmds[i] = cmds[i];
                }
                newCmds[num_sum] = "00";
                for (int i = num_sum + 1; i < cmds.Length + 1; i++)
                {
                    newCmds[i] = cmds[i - 1];
                }
                return string.Join("", newCmds);
            }else if(debugModel.exceptionModel == ExceptionModel.ex_InsertEnd)
            {
                string[] newCmds = new string[cmds.Length + 1];
                for (int i = 0; i < cmds.Length; i++)
                {
                    newCmds[i] = cmds[i];
                }
                newCmds[cmds.Length] = "00";
                return string.Join("", newCmds);
            }
            else if (debugModel.exceptionModel == ExceptionModel.ex_InsertFront)
            {
                string[] newCmds = new string[cmds.Length + 1];
                newCmds[0] = "00";
                for (int i = 1; i < cmds.Length + 1; i++)
                {
                    newCmds[i] = cmds[i - 1];
                }
                return string.Join("", newCmds);
            }
            else if (debugModel.exceptionModel == ExceptionModel.ex_DataLen)
            {
                int num_sum = Convert.ToInt32("0x" + cmds[7], 16);
                if (num_sum >= 255)
                    cmds[7] = (num_sum - 1).ToString("X2");
                else
                    cmds[7] = (num_sum + 1).ToString("X2");
            }
            else if (debugModel.exceptionModel == ExceptionModel.ex_DataType)
            {
                // Index 9 is edited only when there are more than 13 tokens. Here the turning
                // point is 5 rather than 255, so "04" becomes "05" and "05" becomes "04".
                if (cmds.Length > 13)
                {
                    int num_sum = Convert.ToInt32("0x" + cmds[9], 16);
                    if (num_sum >= 5)
                        cmds[9] = (num_sum - 1).ToString("X2");
                    else
                        cmds[9] = (num_sum + 1).ToString("X2");
                }
            }
            else if (debugModel.exceptionModel == ExceptionModel.ex_CmdChild)
            {
                int num_sum = Convert.ToInt32("0x" + cmds[8], 16);
                if (num_sum >= 255)
                    cmds[8] = (num_sum - 1).ToString("X2");
                else
                    cmds[8] = (num_sum + 1).ToString("X2");
            }
            else if (debugModel.exceptionModel == ExceptionModel.ex_NoChange)
            {

            }
            else if (debugModel.exceptionModel == ExceptionModel.ex_Data255)
            {
                Random r = new Random();
                // The array has room for the original tokens, 255 random bytes and one trailing
                // sum. With nine tokens, indices 0 to 8 are copied, 9 to 263 are random and 264
                // holds the sum.
                string[] newCmd = new string[256 + cmds.Length];
                int sum = 0;
                for (int i = 0; i < cmds.Length; i++)
                {
                    sum += Convert.ToInt32("0x" + cmds[i], 16);
                    newCmd[i] = cmds[i];
                }
                for (int i = cmds.Length; i < 255 + cmds.Length; i++)
                {
                    // Next(0, 255) yields 0 to 254, so FF never appears among the random bytes.
                    int value = r.Next(0, 255);
                    sum += value;
                    newCmd[i] = value.ToString("X2");
                }
                // The last byte is the sum of every original and random byte modulo 256; a total
                // of 0x1234, for example, gives "34".
                newCmd[255 + cmds.Length] = (sum % 256).ToString("X2");
                return string.Join("", newCmd);
            }

            // Tokens are joined without separators, giving the same compact hex form as the
            // whitespace-stripped path.
            return string.Join("", cmds);
        }

        public DebugViewModel()
        {
            debugModel = new DebugModel();
        }
    }
}
