/*
 * Binds one parking device record to a list entry that reads and writes one of four role flags,
 * picked by direction (from or to) and by entrance or exit. The record is held by reference, so
 * role changes land directly on it, and ToString shows the matching reader name.
 */
using LorvaTro;
using Parking_R2_Mgr.DAO;
using System;
using System.Windows.Forms;

namespace ParkingControls {
  internal class CheckListItem {
    public ParkingDeviceRecord DeviceRecord;

    private bool isFromDirection;

    private readonly bool isEntrance;

    private bool enabled;

    public bool IsFromDirection {
      get {
        return isFromDirection;
      }
      set {
        isFromDirection = value;
      }
    }

    /// <summary>
    /// Inverse view of IsFromDirection; setting it flips the same field.
    /// </summary>
    public bool IsToDirection {
      get {
        return !IsFromDirection;
      }
      set {
        IsFromDirection = !value;
      }
    }

    public bool IsEntrance {
      get {
        return isEntrance;
      }
    }

    public bool Enabled {
      get {
        return enabled;
      }
      set {
        enabled = value;
        // Disabling writes false into the selected flag; re-enabling does not restore it.
        if (!value) {
          SetDirectionRole(false);
        }
      }
    }

    public CheckListItem(ParkingDeviceRecord d, bool e, bool f) {
      DeviceRecord = d;
      IsFromDirection = e;
      isEntrance = f;
      // Setting true here never clears a flag.
      Enabled = true;
    }

    /// <summary>
    /// Example: from direction with isEntrance false returns FromDirIsParkingExit.
    /// </summary>
    public bool GetDirectionRole() {
      if (IsFromDirection) {
        if (!IsEntrance) {
          return DeviceRecord.FromDirIsParkingExit;
        }
        return DeviceRecord.FromDirIsParkingEntrance;
      }
      if (!IsEntrance) {
        return DeviceRecord.ToDirIsParkingExit;
      }
      return DeviceRecord.ToDirIsParkingEntrance;
    }

    /// <summary>
    /// Changing IsFromDirection later redirects both methods to another flag.
    /// </summary>
    public void SetDirectionRole(bool d) {
      if (IsFromDirection) {
        if (IsEntrance) {
          DeviceRecord.FromDirIsParkingEntrance = d;
        } else {
          DeviceRecord.FromDirIsParkingExit = d;
        }
      } else if (IsEntrance) {
        DeviceRecord.ToDirIsParkingEntrance = d;
      } else {
        DeviceRecord.ToDirIsParkingExit = d;
      }
    }

    public override String ToString() {
      if (IsFromDirection) {
        return DeviceRecord.FromReaderName;
      }
      return DeviceRecord.ToReaderName;
    }
  }
}
