/*
 * Keeps the gateway cloud view's sub-device table in step with messages arriving on the default
 * Messenger. The constructor creates a GateWayCloudViewModel as DataContext and registers this
 * control under eleven string tokens. LoadedControl must run next: it captures the view model in
 * uiModel and passes it the same tokens. Each handler switches to the UI thread with
 * Dispatcher.Invoke and edits SubDevInfoList and SubDevDpList together. When the set of ids
 * changes, a handler rebuilds the id combo list and republishes the data-point list to the
 * data-point control.
 */
using DebugHelper.Common.Help;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using DebugHelper.Common.Model;
using DebugHelper.GateWay.Model;
using DebugHelper.GateWay.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// GateWayCloudUC.xaml 的交互逻辑
    /// </summary>
    public partial class GateWayCloudUC : UserControl
    {
        /// <summary>
        /// Each token is both registered in Register and handed to the view model in LoadedControl,
        /// so renaming one here changes both sides.
        /// </summary>
        private string addSubDevMsgId = "GatewayAddSubDevMsg";
        private string delSubDevMsgId = "GatewayDelSubDevMsg";
        private string addGroupSubDevMsgId = "GatewayAddGroupSubDevMsg";
        private string delGroupSubDevMsgId = "GatewayDelGroupSubDevMsg";
        private string updateHeartbeatMsgId = "GatewayUpdateHeartbeatMsg";
        private string batchAddSubDevMsgId = "GatewayBatchAddSubDevMsg";
        private string restoreFactorySettingsMsgId = "GatewayRestoreFactorySettingsMsg";
        private string localDelSubDevMsgId = "GatewayLocalDelSubDevMsg";
        private string updateSubDevVerMsgId = "GatewayUpdateSubDevVerMsg";
        private string querySubDevListMsgId = "GatewayQuerySubDevListMsg";
        private string updateSubDevNetStatusMsgId = "GatewayUpdateSubDevNetStatusMsg";
        /// <summary>
        /// Set only in LoadedControl; every handler dereferences it, so handlers assume
        /// LoadedControl has already run.
        /// </summary>
        private GateWayCloudViewModel uiModel;
        public GateWayCloudUC()
        {
            InitializeComponent();
            DataContext = new GateWayCloudViewModel();

            Register();
        }

        public void LoadedControl(string mainShowName)
        {
            uiModel = this.DataContext as GateWayCloudViewModel;
            uiModel.SerialPortName = GatewayCloudSerialPortUC.Name;
            uiModel.ToMainShowMsgUCId = mainShowName;
            uiModel.DataPointName = GatewayCloudDataPointUC.Name;
            uiModel.Register();

            uiModel.SetSubDevMsgId(addSubDevMsgId, delSubDevMsgId, batchAddSubDevMsgId, localDelSubDevMsgId);
            uiModel.SetGroupSubDevMsgId(addGroupSubDevMsgId, delGroupSubDevMsgId);
            uiModel.SetHeartbeatMsgId(updateHeartbeatMsgId);
            uiModel.SetRestoreFactorySettingsMsgId(restoreFactorySettingsMsgId);
            uiModel.SetUpdateSubDevVerMsgId(updateSubDevVerMsgId);
            uiModel.SetQuerySubDevListMsgId(querySubDevListMsgId);
            uiModel.SetUpdateSubDevNetStatusMsgId(updateSubDevNetStatusMsgId);
        }

        public void UnloadedControl()
        {
            // Only the view model is unregistered here; this control's own registrations from
            // Register remain.
            Messenger.Default.Unregister(DataContext as GateWayCloudViewModel);
        }

        /// <summary>
        /// Each lambda only forwards to a private handler. The token is what separates messages of
        /// the same payload type, for example the three string messages for restore, local delete
        /// and query.
        /// </summary>
        public void Register()
        {
            Messenger.Default.Register<AddSubDevInfo>(this, addSubDevMsgId, msg =>
            {
                AddSubDev(msg);
            });
            Messenger.Default.Register<List<string>>(this, delSubDevMsgId, msg =>
            {
                DelSubDev(msg);
            });
            Messenger.Default.Register<DevGroupInfo>(this, addGroupSubDevMsgId, msg =>
            {
                AddGroupSubDev(msg);
            });
            Messenger.Default.Register<DevGroupInfo>(this, delGroupSubDevMsgId, msg =>
            {
                DelGroupSubDev(msg);
            });
            Messenger.Default.Register<HeartbeatInfo>(this, updateHeartbeatMsgId, msg =>
            {
                UpdateHeartbeatTime(msg);
            });
            Messenger.Default.Register<BatchAddSubDevInfo>(this, batchAddSubDevMsgId, msg =>
            {
                BatchAddSubDev(msg);
            });
            Messenger.Default.Register<string>(this, restoreFactorySettingsMsgId, msg =>
            {
                RestoreFactorySettings(msg);
            });
            Messenger.Default.Register<string>(this, localDelSubDevMsgId, msg =>
            {
                LocalDelSubDev(msg);
            });
            Messenger.Default.Register<SubDevInfo>(this, updateSubDevVerMsgId, msg =>
            {
                UpdateSubDevVer(msg);
            });
            Messenger.Default.Register<string>(this, querySubDevListMsgId, msg =>
            {
                QuerySubDevList(msg);
            });
            Messenger.Default.Register<SubDevNetStatusInfo>(this, updateSubDevNetStatusMsgId, msg =>
            {
                UpdateSubDevNetStatus(msg);
            });
        }

        /// <summary>
        /// Rebuilds the combo entries from SubDevInfoList in table order and tries to keep the
        /// previous selection. The old key is saved before Clear and matched again afterwards. If
        /// that key is gone, the first entry is selected, and an empty list clears the selection.
        /// Example: ids A, B, C with B selected, then B deleted, leaves A selected.
        /// </summary>
        private void SetSubDevIdList()
        {
            var id = uiModel.DataModel.SubDevId?.Key ?? "";
            uiModel.DataModel.SubDevIdList.Clear();
            // Iterating a ToList copy means the loop does not walk SubDevInfoList itself.
            uiModel.DataModel.SubDevInfoList.Cast<UiSubDevInfo>().ToList().ForEach(p =>
            {
                ComboBoxInfoModel<string> tempModel = new ComboBoxInfoModel<string>();
                tempModel.Key = p.SubId;
                tempModel.DisplayName = p.SubId;
                uiModel.DataModel.SubDevIdList.Add(tempModel);
            });

            if (uiModel.DataModel.SubDevIdList.Count <= 0)
            {
                uiModel.DataModel.SubDevId = null;
            }
            else
            {
                uiModel.DataModel.SubDevId = uiModel.DataModel.SubDevIdList.FirstOrDefault(p => p.Key == id) ?? uiModel.DataModel.SubDevIdList[0];
            }
        }

        /// <summary>
        /// Publishes the whole SubDevDpList to the data-point control, whose token is its Name plus
        /// "_Dev".
        /// </summary>
        private void SetDpShow()
        {
            Messenger.Default.Send(uiModel.DataModel.SubDevDpList, GatewayCloudDataPointUC.Name + "_Dev");
        }

        /// <summary>
        /// A SubId that is already in the table is rejected: failure is reported and nothing
        /// changes. Otherwise the handler appends a row and a matching empty data-point entry,
        /// reports success, then refreshes the id list and the data-point view.
        /// </summary>
        private void AddSubDev(AddSubDevInfo info)
        {
            Dispatcher.Invoke(() =>
            {
                var dev = uiModel.DataModel.SubDevInfoList.FirstOrDefault(p => p.SubId == info.SubId);
                if (dev != null)
                {
                    uiModel.SenAddSubDevResult(info.SubId, false);
                    return;
                }

                // OrderNumber continues from the last row, not from the count: if the last row is
                // 3 the new row gets 4, and an empty table starts at 1.
                UiSubDevInfo model = new UiSubDevInfo
                {
                    PkType = info.PkType,
                    SubId = info.SubId,
                    Pid = info.Pid,
                    Version = info.Ver,
                    OrderNumber = uiModel.DataModel.SubDevInfoList.Count == 0
                    ? 1
                    : uiModel.DataModel.SubDevInfoList[uiModel.DataModel.SubDevInfoList.Count - 1].OrderNumber + 1
                };
                uiModel.DataModel.SubDevInfoList.Add(model);
                uiModel.DataModel.SubDevDpList.Add(new SubDevTempDpModel
                {
                    SubId = info.SubId
                });
                uiModel.SenAddSubDevResult(info.SubId, true);
                SetSubDevIdList();
                SetDpShow();
            });
        }

        /// <summary>
        /// For each requested id, removes every table row with that SubId and the first matching
        /// data-point entry. The backward scan keeps RemoveAt from skipping rows, and ids not
        /// present are ignored. Afterwards the rows are renumbered 1..n, so deleting the middle row
        /// of 1, 2, 3 leaves 1, 2.
        /// </summary>
        private void DelSubDev(List<string> idList)
        {
            Dispatcher.Invoke(() =>
            {
                for (int i = 0; i < idList.Count; i++)
                {
                    for (int j = uiModel.DataModel.SubDevInfoList.Count - 1; j >= 0; j--)
                    {
                        if (idList[i] == uiModel.DataModel.SubDevInfoList[j].SubId)
                        {
                            uiModel.DataModel.SubDevInfoList.RemoveAt(j);
                        }
                    }
                    int num = uiModel.DataModel.SubDevDpList.FindIndex(p => p.SubId == idList[i]);
                    if (num != -1)
                    {
                        uiModel.DataModel.SubDevDpList.RemoveAt(num);
                    }
                }

                int temp = 0;
                uiModel.DataModel.SubDevInfoList.Cast<UiSubDevInfo>().ToList().ForEach(p => p.OrderNumber = ++temp);

                SetSubDevIdList();
                SetDpShow();
            });
        }

        /// <summary>
        /// IdList and RetList are parallel lists: the id at index i joins GroupId only when
        /// RetList[i] is 0. Ids with any other result, or ids not in the table, are left as they
        /// are. The id combo and the data points are not refreshed.
        /// </summary>
        private void AddGroupSubDev(DevGroupInfo info)
        {
            Dispatcher.Invoke(() =>
            {
                for (int i = 0; i < info.IdList.Count; i++)
                {
                    foreach (var item in uiModel.DataModel.SubDevInfoList)
                    {
                        if (item.SubId == info.IdList[i] && info.RetList[i] == 0)
                        {
                            item.GroupId = info.GroupId;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Uses the same index pairing as AddGroupSubDev. A row's GroupId is cleared to empty only
        /// if the row currently belongs to the named group, so a reply for group X leaves a device
        /// in group Y untouched.
        /// </summary>
        private void DelGroupSubDev(DevGroupInfo info)
        {
            Dispatcher.Invoke(() =>
            {
                for (int i = 0; i < info.IdList.Count; i++)
                {
                    foreach (var item in uiModel.DataModel.SubDevInfoList)
                    {
                        if (item.SubId == info.IdList[i] && info.RetList[i] == 0 && item.GroupId == info.GroupId)
                        {
                            item.GroupId = "";
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Every row with a matching SubId gets the heartbeat time as text; an unknown id changes
        /// nothing and sends no reply.
        /// </summary>
        private void UpdateHeartbeatTime(HeartbeatInfo info)
        {
            Dispatcher.Invoke(() =>
            {
                foreach (var item in uiModel.DataModel.SubDevInfoList)
                {
                    if (item.SubId == info.SubId)
                    {
                        item.Heartbeat = info.HeartbeatTime.ToString();
                    }
                }
            });
        }

        /// <summary>
        /// All or nothing: if any id in IdList already has a row, the whole batch is refused and
        /// failure is reported. Otherwise each id gets a row and a data-point entry, numbered on
        /// from the last row; a last row of 5 and ids X, Y give 6 and 7. PkType is left unset, and
        /// an id repeated inside IdList is added once per occurrence.
        /// </summary>
        private void BatchAddSubDev(BatchAddSubDevInfo info)
        {
            Dispatcher.Invoke(() =>
            {
                var dev = uiModel.DataModel.SubDevInfoList.FirstOrDefault(p =>
                {
                    return info.IdList.FindIndex(t => t == p.SubId) != -1;
                });
                if (dev != null)
                {
                    uiModel.SenBatchAddSubDevResult(info.IdList, false);
                    return;
                }
                info.IdList.ForEach((p) =>
                {
                    UiSubDevInfo model = new UiSubDevInfo
                    {
                        SubId = p,
                        Pid = info.Pid,
                        Version = info.Version,
                        OrderNumber = uiModel.DataModel.SubDevInfoList.Count == 0
                        ? 1
                        : uiModel.DataModel.SubDevInfoList[uiModel.DataModel.SubDevInfoList.Count - 1].OrderNumber + 1
                    };
                    uiModel.DataModel.SubDevInfoList.Add(model);
                    uiModel.DataModel.SubDevDpList.Add(new SubDevTempDpModel
                    {
                        SubId = p
                    });
                });

                uiModel.SenBatchAddSubDevResult(info.IdList, true);
                SetSubDevIdList();
                SetDpShow();
            });
        }

        /// <summary>
        /// Empties both lists, which leaves the id combo with no selection, and pushes the empty
        /// data-point list out.
        /// </summary>
        private void RestoreFactorySettings(string msg)
        {
            Dispatcher.Invoke(() =>
            {
                uiModel.DataModel.SubDevInfoList.Clear();
                uiModel.DataModel.SubDevDpList.Clear();
                SetSubDevIdList();
                SetDpShow();
            });
        }

        /// <summary>
        /// Removes every table row and every data-point entry whose SubId equals id, scanning
        /// backwards. The reported result is whether a table row was found; removals from the
        /// data-point list alone do not count. Unlike DelSubDev, the remaining rows keep their
        /// OrderNumber, so deleting 2 from 1, 2, 3 leaves 1, 3.
        /// </summary>
        private void LocalDelSubDev(string id)
        {
            Dispatcher.Invoke(() =>
            {
                bool flag = false;
                for (int i = uiModel.DataModel.SubDevInfoList.Count - 1; i >= 0; i--)
                {
                    if (id == uiModel.DataModel.SubDevInfoList[i].SubId)
                    {
                        uiModel.DataModel.SubDevInfoList.RemoveAt(i);
                        flag = true;
                    }
                }
                for (int j = uiModel.DataModel.SubDevDpList.Count - 1; j >= 0; j--)
                {
                    if (id == uiModel.DataModel.SubDevDpList[j].SubId)
                    {
                        uiModel.DataModel.SubDevDpList.RemoveAt(j);
                    }
                }

                uiModel.SenLocalDelSubDevResult(flag);

                if (flag)
                {
                    SetSubDevIdList();
                    SetDpShow();
                }
            });
        }

        /// <summary>
        /// Sets Version on each row with the matching SubId; no result is sent, and an unknown id
        /// is ignored.
        /// </summary>
        private void UpdateSubDevVer(SubDevInfo info)
        {
            Dispatcher.Invoke(() =>
            {
                uiModel.DataModel.SubDevInfoList.Cast<UiSubDevInfo>().ToList().ForEach(p =>
                {
                    if (p.SubId == info.SubId)
                    {
                        p.Version = info.Ver;
                    }
                });
            });
        }

        /// <summary>
        /// Switches to the UI thread and lets the view model answer the query.
        /// </summary>
        private void QuerySubDevList(string msg)
        {
            Dispatcher.Invoke(() =>
            {
                uiModel.QuerySubDevList();
            });
        }

        /// <summary>
        /// All and State must each be 0 or 1; otherwise failure is reported and nothing changes.
        /// State 0 maps to the Offline text and State 1 to Online. All=1 updates every row and
        /// reports true even on an empty table. Otherwise only rows whose SubId appears in Cids
        /// change, and the result is false when no Cid matched a row.
        /// </summary>
        private void UpdateSubDevNetStatus(SubDevNetStatusInfo info)
        {
            Dispatcher.Invoke(() =>
            {
                bool ret = (info.All == 0 || info.All == 1) && (info.State == 0 || info.State == 1);
                if (!ret)
                {
                    uiModel.SendUpdateSubDevNetStatusResult(false);
                    return;
                }
                ret = false;
                var statusStr = info.State == 0 ? SingletonInfo.GetInstance().globalresdic["Offline"].ToString() :
                SingletonInfo.GetInstance().globalresdic["Online"].ToString();
                if (info.All == 1)
                {
                    uiModel.DataModel.SubDevInfoList.Cast<UiSubDevInfo>().ToList().ForEach(p =>
                    {
                        p.State = statusStr;
                    });
                    ret = true;
                }
                else
                {
                    uiModel.DataModel.SubDevInfoList.Cast<UiSubDevInfo>().ToList().ForEach(p =>
                    {
                        if (info.Cids.FindIndex(t => t == p.SubId) != -1)
                        {
                            p.State = statusStr;
                            ret = true;
                        }
                    });
                }

                uiModel.SendUpdateSubDevNetStatusResult(ret);
            });
        }
    }
}
