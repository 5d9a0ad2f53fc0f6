using LorvaTro.LocalDatabase.DAOs;

namespace LorvaTro.Logic
{
    /// <summary>
    /// Reads the vehicle detection loop of an ACU.
    /// </summary>
    public interface I_LoopHandling
    {
        /// <summary>
        /// Checks whether the loop at the ACU is occupied
        /// </summary>
        /// <param name="serial">The serial of the ACU</param>
        /// <param name="isEntrance">It's an entrance</param>
        bool IsLoopOccupied(int serial, bool isEntrance);
    }
}
