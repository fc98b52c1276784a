// Stand-in for the unavailable Sage.VELNENIX.RefreshManager (refresh messages) and Sage.VELNENIX.Refresh.RefreshManager
// (their monitors) libraries, which notify other programs of saved records. Notifications are not rebuilt here: the
// monitors take the messages and send nothing.
using System;
using Sage.VELNENIX.RefreshManager;

namespace Sage.VELNENIX.RefreshManager
{
  public enum DispatchBoardRefreshArea
  {
    WorkOrder
  }

  public enum NotificationCause
  {
    ObjectAdded,
    ObjectDeleted
  }

  public enum RestrictedEmployeeNotificationCause
  {
    AdministratorSettingAdded,
    AdministratorSettingRemoved
  }

  public class RefreshMessage
  {
    public RefreshMessage(string databaseName, DispatchBoardRefreshArea area, NotificationCause cause)
    {
    }

    public string WorkOrderNumber { get; set; }
  }

  public class RestrictedEmployeeRefreshMessage
  {
    public string DatabaseName { get; set; }

    public string Employee { get; set; }

    public DateTime DateTime { get; set; }

    public RestrictedEmployeeNotificationCause Cause { get; set; }
  }
}

namespace Sage.VELNENIX.Refresh.RefreshManager
{
  public class DispatchBoardRefreshMonitor
  {
    public void Update(RefreshMessage message)
    {
    }
  }

  public class RestrictedEmployeeRefreshMonitor
  {
    public void Update(RestrictedEmployeeRefreshMessage message)
    {
    }
  }
}
