/*
 * Dialog that edits the time slots of one recurring temporary password. The constructor builds new
 * slot models from the password's slots, pads the list to at least five, and binds it; the
 * password object is not changed. OK sets DialogResult to true, which ends a ShowDialog call. The
 * caller then reads ScheduleList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;

namespace DebugHelper.Common.View.Windows
{
    /// <summary>
    /// 编辑一个循环临时密码的时间段；确定后由调用方取ScheduleList
    /// </summary>
    public partial class TempPwdScheduleWin : Window
    {
        /// <summary>
        /// 时间段个数的下限
        /// </summary>
        private const int MinScheduleNum = 5;

        /// <summary>
        /// 编辑中的时间段（副本），取消时原密码的时间段不变
        /// </summary>
        public ObservableCollection<CloudTempPwdScheduleModel> ScheduleList { get; } = new ObservableCollection<CloudTempPwdScheduleModel>();

        public TempPwdScheduleWin(CloudTempPwdInfoModel pwd)
        {
            InitializeComponent();
            var old = pwd.ScheduleList ?? new List<CloudTempPwdScheduleModel>();
            // The row count is the larger of five and the old count: two old slots give five rows
            // and seven give seven. Rows beyond the old slots start from defaults.
            for (int i = 0; i < Math.Max(MinScheduleNum, old.Count); i++)
            {
                ScheduleList.Add(NewSchedule(i < old.Count ? old[i] : null));
            }
            ScheduleItems.ItemsSource = ScheduleList;
        }

        /// <summary>
        /// Copies an old slot or, when old is null, applies defaults: unchecked, not all day, 00:00
        /// to 23:59, no weekday ticked. Each slot gets its own option lists, so a selection is
        /// always an item of that slot's lists.
        /// </summary>
        private static CloudTempPwdScheduleModel NewSchedule(CloudTempPwdScheduleModel old)
        {
            var m = new CloudTempPwdScheduleModel
            {
                IsChecked = old?.IsChecked ?? false,
                IsAllDayList = new ObservableCollection<ComboBoxInfoModel<int>>
                {
                    new ComboBoxInfoModel<int> { Key = 0, DisplayName = SingletonInfo.GetInstance().globalresdic["NO"]?.ToString() },
                    new ComboBoxInfoModel<int> { Key = 1, DisplayName = SingletonInfo.GetInstance().globalresdic["YES"]?.ToString() }
                },
                StartHourList = Numbers(24),
                StartMinuteList = Numbers(60),
                EndHourList = Numbers(24),
                EndMinuteList = Numbers(60),
                IsCheckedMonday = old?.IsCheckedMonday ?? false,
                IsCheckedTuesday = old?.IsCheckedTuesday ?? false,
                IsCheckedWednesday = old?.IsCheckedWednesday ?? false,
                IsCheckedThursday = old?.IsCheckedThursday ?? false,
                IsCheckedFriday = old?.IsCheckedFriday ?? false,
                IsCheckedSaturday = old?.IsCheckedSaturday ?? false,
                IsCheckedSunday = old?.IsCheckedSunday ?? false
            };
            // First throws if the stored all-day key is neither 0 nor 1. The hour and minute lines
            // below index by key, so a stored key outside 0–23 or 0–59 also throws.
            m.IsAllDay = m.IsAllDayList.First(p => p.Key == (old?.IsAllDay?.Key ?? 0));
            m.StartHour = m.StartHourList[old?.StartHour?.Key ?? 0];
            m.StartMinute = m.StartMinuteList[old?.StartMinute?.Key ?? 0];
            m.EndHour = m.EndHourList[old?.EndHour?.Key ?? 23];
            m.EndMinute = m.EndMinuteList[old?.EndMinute?.Key ?? 59];
            return m;
        }

        private static ObservableCollection<ComboBoxInfoModel<int>> Numbers(int count)
        {
            // Each key equals its number and each label has two digits (7 shows as "07"), so a
            // list can be indexed by key.
            return new ObservableCollection<ComboBoxInfoModel<int>>(Enumerable.Range(0, count).Select(i => new ComboBoxInfoModel<int> { Key = i, DisplayName = i.ToString("d2") }));
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
