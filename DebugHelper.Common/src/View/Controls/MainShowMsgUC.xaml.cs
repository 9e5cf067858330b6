/*
 * Displays protocol frame messages received through the MvvmLight Messenger in a RichTextBox log
 * and keeps the received frames for saving and for a data window. On load, the control's Name
 * prefix picks which single frame type it subscribes to, and the token is the Name itself.
 * Handlers format each frame off the UI thread and then marshal to the Dispatcher to store and
 * show it. The Clear, Save and Show Data buttons work on the shared text list and frame
 * collections, and unloading drops every subscription.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// MainShowMsgUC.xaml 的交互逻辑
    /// </summary>
    public partial class MainShowMsgUC : UserControl
    {
        /// <summary>
        /// Zigbee消息列表
        /// </summary>
        ObservableCollection<ZigbeeFrameMsg> listmsg = null;

        /// <summary>
        /// Ble消息列表
        /// </summary>
        ObservableCollection<BLEFrameMsg> bleListmsg = null;

        /// <summary>
        /// Gateway消息列表
        /// </summary>
        ObservableCollection<GateWayFrameMsg> gatewaylistmsg = null;


        /// <summary>
        /// WiFi消息列表
        /// </summary>
        ObservableCollection<WiFiFrameMsg> wifiFrameMsg = null;


        /// <summary>
        /// NB消息列表
        /// </summary>
        ObservableCollection<NBFrameMsg> nbFrameMsg = null;

        /// <summary>
        /// 信息列表
        /// </summary>
        List<string> msgList;


        /// <summary>
        /// All collections are created here, so the handlers and buttons never see null lists.
        /// </summary>
        public MainShowMsgUC()
        {
            InitializeComponent();
            listmsg = new ObservableCollection<ZigbeeFrameMsg>();
            bleListmsg = new ObservableCollection<BLEFrameMsg>();
            gatewaylistmsg = new ObservableCollection<GateWayFrameMsg>();
            wifiFrameMsg = new ObservableCollection<WiFiFrameMsg>();
            nbFrameMsg = new ObservableCollection<NBFrameMsg>();

            msgList = new List<string>();
        }

        private void MainShowMsgPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Dropping earlier registrations first means that a control loaded, unloaded and
            // loaded again ends up with one subscription, not two.
            Messenger.Default.Unregister(this);
            // The match is a case-insensitive prefix test on Name: a control named "ZigbeeMsgShow"
            // becomes "zigbeemsgshow", starts with "zigbee" and subscribes to ZigbeeFrameMsg. The
            // token passed below is the unchanged Name, so senders must use the exact control
            // name.
            string type = ((MainShowMsgUC)sender).Name.ToLower();
            if (type.IndexOf("zigbee") == 0)
            {
                Messenger.Default.Register<ZigbeeFrameMsg>(this, Name, (msg) =>
                {
                    registerZigbee(msg);
                });
            }
            else if(type.IndexOf("ble") == 0)
            {
                Messenger.Default.Register<BLEFrameMsg>(this, Name, (msg) =>
                {
                    registerBle(msg);
                });
            }
            else if(type.IndexOf("gateway") == 0)
            {
                Messenger.Default.Register<GateWayFrameMsg>(this, Name, (msg) =>
                {
                    registerGateway(msg);
                });
            }
            else if(type.IndexOf("wifi") == 0)
            {
                Messenger.Default.Register<WiFiFrameMsg>(this, Name, (msg) =>
                {
                    registerWiFi(msg);
                });
            }
            else if (type.IndexOf("nb") == 0)
            {
                Messenger.Default.Register<NBFrameMsg>(this, Name, (msg) =>
                {
                    registerNB(msg);
                });
            }
            else
            {
                // A name with none of the known prefixes subscribes to nothing and only logs a
                // warning.
                CommonPara.Log.Warn("公共信息展示订阅发送消息时，对应控件名称没有对应操作：" + type);
            }
        }

        /// <summary>
        /// 左侧区域消息区域打印消息
        /// </summary>
        /// <param name="msg"></param>
        private void ShowMsg(String msg, MsgType msgType = MsgType.Default)
        {
            // msgList keeps every message since the last Clear with a blank-line suffix; it is not
            // trimmed along with the display, so Save writes entries that may already have
            // scrolled out.
            msgList.Add(msg + "\r\n\r\n");
            Run run = new Run(msgList[msgList.Count - 1]);
            // Error is red, Waring yellow, Tooltip blue and Success green; any other type keeps
            // the default foreground.
            if (msgType == MsgType.Error) run.Foreground = new SolidColorBrush(Colors.Red);
            else if (msgType == MsgType.Waring) run.Foreground = new SolidColorBrush(Colors.Yellow);
            else if (msgType == MsgType.Tooltip) run.Foreground = new SolidColorBrush(Colors.Blue);
            else if (msgType == MsgType.Success) run.Foreground = new SolidColorBrush(Colors.Green);

            // BeginChange and EndChange group the removal, the add and the scroll into one change
            // of the document.
            MsgRichTextBox.BeginChange();
            // One paragraph is added per message, so removing only the first block is enough to
            // keep the block count at most CommonPara.MaxShowNum.
            if (MsgRichTextBox.Document.Blocks.Count >= CommonPara.MaxShowNum)
            {
                MsgRichTextBox.Document.Blocks.Remove(MsgRichTextBox.Document.Blocks.FirstBlock);
            }
            Paragraph paragraph = new Paragraph();
            paragraph.Inlines.Add(run);
            MsgRichTextBox.Document.Blocks.Add(paragraph);
            MsgRichTextBox.ScrollToEnd();
            MsgRichTextBox.EndChange();
        }

        /// <summary>
        /// 订阅zigbee收到消息
        /// </summary>
        /// <param name="msgStr"></param>
        private void registerZigbee(ZigbeeFrameMsg msg)
        {
            // The text is "[timestamp]->msg" on one line followed by the hex of the frame: Data is
            // converted to bytes when present, otherwise the raw bareData is used.
            string showMsg = String.Format("[{0}]->{1}\r\n", msg.timestamp, msg.msg);
            showMsg += msg.Data != null ? Function.ByteToHexStr(Tuya.Util.CommunicationHelper.ConvertFrameToBytes(msg.Data)) : Function.ByteToHexStr(msg.bareData);
            // The string is built on the sender's thread, but the collection add and RichTextBox
            // update must run on the UI thread, so they are queued without blocking the sender.
            Dispatcher.InvokeAsync(() =>
            {
                listmsg.Add(msg);
                ShowMsg(showMsg, msg.msgType);
            });
        }

        /// <summary>
        /// Same formatting and UI-thread hand-off as the Zigbee handler, for BLE frames.
        /// </summary>
        private void registerBle(BLEFrameMsg msg)
        {
            string showMsg = String.Format("[{0}]->{1}\r\n", msg.timestamp, msg.msg);
            showMsg += msg.Data != null ? Function.ByteToHexStr(Tuya.Util.CommunicationHelper.ConvertFrameToBytes(msg.Data)) : Function.ByteToHexStr(msg.bareData);
            Dispatcher.InvokeAsync(() =>
            {
                bleListmsg.Add(msg);
                ShowMsg(showMsg, msg.msgType);
            });
        }

        /// <summary>
        /// Same formatting and UI-thread hand-off as the Zigbee handler, for gateway frames.
        /// </summary>
        private void registerGateway(GateWayFrameMsg msg)
        {
            string showMsg = String.Format("[{0}]->{1}\r\n", msg.timestamp, msg.msg);
            showMsg += msg.Data != null ? Function.ByteToHexStr(Tuya.Util.CommunicationHelper.ConvertFrameToBytes(msg.Data)) : Function.ByteToHexStr(msg.bareData);
            Dispatcher.InvokeAsync(() =>
            {
                gatewaylistmsg.Add(msg);
                ShowMsg(showMsg, msg.msgType);
            });
        }

        /// <summary>
        /// Same formatting and UI-thread hand-off as the Zigbee handler, for WiFi frames.
        /// </summary>
        private void registerWiFi(WiFiFrameMsg msg)
        {
            string showMsg = String.Format("[{0}]->{1}\r\n", msg.timestamp, msg.msg);
            showMsg += msg.Data != null ? Function.ByteToHexStr(Tuya.Util.CommunicationHelper.ConvertFrameToBytes(msg.Data)) : Function.ByteToHexStr(msg.bareData);
            Dispatcher.InvokeAsync(() =>
            {
                wifiFrameMsg.Add(msg);
                ShowMsg(showMsg, msg.msgType);
            });
        }

        /// <summary>
        /// Same formatting and UI-thread hand-off as the Zigbee handler, for NB frames.
        /// </summary>
        private void registerNB(NBFrameMsg msg)
        {
            string showMsg = String.Format("[{0}]->{1}\r\n", msg.timestamp, msg.msg);
            showMsg += msg.Data != null ? Function.ByteToHexStr(Tuya.Util.CommunicationHelper.ConvertFrameToBytes(msg.Data)) : Function.ByteToHexStr(msg.bareData);
            Dispatcher.InvokeAsync(() =>
            {
                nbFrameMsg.Add(msg);
                ShowMsg(showMsg, msg.msgType);
            });
        }

        /// <summary>
        /// 点击clear事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // Clears the display, the saved text and all five frame collections so Save and Show
            // Data both start empty again.
            MsgRichTextBox.Document.Blocks.Clear();
            msgList.Clear();
            listmsg.Clear();
            bleListmsg.Clear();
            gatewaylistmsg.Clear();
            wifiFrameMsg.Clear();
            nbFrameMsg.Clear();
        }

        /// <summary>
        /// 点击save事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonSaveClick(object sender, RoutedEventArgs e)
        {
            // With nothing logged, the SaveNull resource text is sent as a common message and no
            // dialog is shown.
            if (msgList == null || msgList.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SaveNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            System.Windows.Forms.SaveFileDialog FileDialog = new System.Windows.Forms.SaveFileDialog()
            {
                Filter = "|*.txt",
            };
            // Cancelling the dialog ends the save without writing anything.
            if (FileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The copy is taken on the UI thread before the background task starts, so messages
            // that arrive while writing neither change the list being enumerated nor get into the
            // file.
            List<string> saveList = new List<string>(msgList);
            Task.Run(() =>
            {
                FileStream fs = null;
                StreamWriter sw = null;
                try
                {
                    // FileMode.Create creates the file or empties an existing one; the writer then
                    // opens it in append mode, so the result holds only this save's entries,
                    // written in arrival order.
                    fs = new FileStream(FileDialog.FileName, FileMode.Create);
                    fs.Close();
                    fs = null;
                    sw = new StreamWriter(FileDialog.FileName, true);
                    saveList.ForEach((p) =>
                    {
                        sw.Write(p);
                    });
                    sw.Close();
                    sw = null;
                    // The result messages are sent from the background task's thread, not the UI
                    // thread.
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SaveSuc"].ToString(), MessengerCmd.SendCommonMessageShow);
                }
                catch (Exception exp)
                {
                    CommonPara.Log.Error("保存左侧展示信息错误：" + exp);
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SaveErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                }
                finally
                {
                    // These close whichever stream an exception left open; on success both are
                    // already null.
                    if (sw != null)
                    {
                        sw.Close();
                        sw = null;
                    }
                    if (fs != null)
                    {
                        fs.Close();
                        fs = null;
                    }
                }
            });

        }

        /// <summary>
        /// 点击展开数据列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonShowData(object sender, RoutedEventArgs e)
        {
            Windows.ShowDataWin win = new Windows.ShowDataWin();
            win.Owner = Window.GetWindow(this);
            // The first non-empty collection is shown, in the order Zigbee, BLE, Gateway, WiFi,
            // NB; since a control subscribes to one type, only its own collection can hold frames.
            // If all are empty the window opens without a list.
            if (listmsg.Count > 0) win.ShowList(listmsg);
            else if (bleListmsg.Count > 0) win.ShowList(bleListmsg);
            else if (gatewaylistmsg.Count > 0) win.ShowList(gatewaylistmsg);
            else if (wifiFrameMsg.Count > 0) win.ShowList(wifiFrameMsg);
            else if (nbFrameMsg.Count > 0) win.ShowList(nbFrameMsg);
            win.Show();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unregistering stops handlers while the control is out of the visual tree; the next
            // Loaded registers again.
            Messenger.Default.Unregister(this);
        }
    }
}
