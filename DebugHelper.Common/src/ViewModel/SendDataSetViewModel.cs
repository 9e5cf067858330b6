/*
 * Edits the data-sending settings, loading them from the settings file when it exists and writing
 * them back on save. Save normalizes the WiFi-specific fields and the run duration, stores the
 * model as XML, broadcasts it on MessengerCmd.SendDataSetModelInfo, and then sends the
 * SendDataSetModelClose message. Cancel sends only the close message.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;

namespace DebugHelper.Common.ViewModel
{
    public class SendDataSetViewModel : ViewModelBase
    {
        private SendDataSetModel _sendDataSet;
        public SendDataSetModel SendDataSet
        {
            get
            {
                return _sendDataSet;
            }
            set
            {
                _sendDataSet = value;
                RaisePropertyChanged(() => SendDataSet);
            }
        }

        #region 构造

        public SendDataSetViewModel()
        {
            SendDataSet = new SendDataSetModel();
            // Without a settings file, the defaults of a new SendDataSetModel stay in use.
            if (File.Exists(FileHelp.SettingPath()))
            {
                SendDataSet = Function.ReadConfig<SendDataSetModel>(FileHelp.SettingPath());
            }

        }
        #endregion

        private RelayCommand<object> saveCommand;
        public RelayCommand<object> SaveCommand
        {
            get
            {
                return saveCommand
                  ?? new RelayCommand<object>(Save);
            }
            set
            {
                saveCommand = value;
            }
        }

        private RelayCommand cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return cancelCommand
                  ?? new RelayCommand(Cancel);
            }
            set
            {
                cancelCommand = value;
            }
        }
        private void Save(object toolType)
        {
            // The command parameter must be null or a boxed ToolType, since any other type makes
            // the cast throw; only WiFi gets the derived fields.
            if (toolType != null && (ToolType)toolType == ToolType.WiFi)
            {
                // Combination maps to combine and every other format to subsection; any nonzero
                // send mode sets TimeFlag to true.
                SendDataSet.WiFiDataFormat = SendDataSet.Dataformat == DataFormat.Combination ? "combine" : "subsection";
                SendDataSet.TimeFlag = SendDataSet.DataSendmode == 0 ? false : true;
                // Empty or non-numeric timing or interval text means 100.
                int delayTimes, intervalTimes;
                SendDataSet.DelayTimes = int.TryParse(SendDataSet.TimingTime, out delayTimes) ? delayTimes : 100;
                SendDataSet.IntervalTimes = int.TryParse(SendDataSet.IntervalTime, out intervalTimes) ? intervalTimes : 100;
                SendDataSet.DataType = Convert.ToInt32(SendDataSet.DataCurrentType);
            }

            //定时时间限制                 
            if (SendDataSet.Duration == DurationType.Specified)
            {
                // Only a Specified duration is clamped. Negative hours become 0; if there is no
                // positive time at all, the minutes become 10; with hours set, non-positive
                // minutes become 0. For example, hours -2 and minutes 0 end as 0 hours 10 minutes,
                // and hours 1 and minutes -5 end as 1 hour 0 minutes.
                if (SendDataSet.ContinueHours < 0)
                {
                    SendDataSet.ContinueHours = 0;
                }
                if (SendDataSet.ContinueMinutes <= 0 && SendDataSet.ContinueHours <= 0)
                {
                    SendDataSet.ContinueMinutes = 10;
                }
                else
                {
                    if (SendDataSet.ContinueMinutes <= 0 && SendDataSet.ContinueHours > 0)
                    {
                        SendDataSet.ContinueMinutes = 0;
                    }
                }
            }

            // The file is saved before the broadcast, so receivers and the file hold the same
            // values; the model object itself is sent, not a copy.
            FileHelp.SaveSettingFile(Function.XmlSerialize(SendDataSet));
            Messenger.Default.Send(SendDataSet, MessengerCmd.SendDataSetModelInfo);
            Messenger.Default.Send("", "SendDataSetModelClose");
        }

        private void Cancel()
        {
            // Closes without writing to the settings file.
            Messenger.Default.Send("", "SendDataSetModelClose");
        }
    }
}
