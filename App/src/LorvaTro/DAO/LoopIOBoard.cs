/*
 * Adds controller, reader, loop side and coil index to A.IoBoardBase, with a copy method that
 * copies the base part and then the four properties.
 */
namespace LorvaTro.DAO
{
    public class LoopIOBoard : A.IoBoardBase
	{
		public int ConnectedACU { get; set; }

		public int ReaderId { get; set; }

		public bool IsInsideLoop { get; set; }

		public int CoilIndex { get; set; }

		public LoopIOBoard()
		{
		}

		public void CopyFromLoopIOBoard(LoopIOBoard libSrc)
		{
			base.CopyFromNet2IOBoard(libSrc);
			ConnectedACU = libSrc.ConnectedACU;
			ReaderId = libSrc.ReaderId;
			IsInsideLoop = libSrc.IsInsideLoop;
			CoilIndex = libSrc.CoilIndex;
		}

		/// <summary>
		/// Example: GetKey(12, true) gives "12-1" and GetKey(12, false) gives "12-0".
		/// </summary>
		public static string GetKey(int controller, bool inSideLoop)
		{
			return $"{controller}-{(inSideLoop ? 1 : 0)}";
		}

		public override string ToString()
		{
			return string.Format("{0}\n-LoopIOBoard => ConnectedACU: {1}, ReaderId: {2}, InsideLoop: {3}, Index: {4}.", base.a(CoilIndex), ConnectedACU, ReaderId, IsInsideLoop, CoilIndex);
		}
	}
}
