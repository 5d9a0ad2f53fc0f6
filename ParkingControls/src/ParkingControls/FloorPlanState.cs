/*
 * Groups an active flag, a row index and a caption label.
 */
using System.Windows.Forms;

namespace ParkingControls
{
  internal class FloorPlanState
  {
    public bool isActive;
    public int rowIndex;
    public Label captionLabel;
  }
}
