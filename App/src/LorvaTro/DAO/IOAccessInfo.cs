/*
 * IOAccessInfo carries one slot's controller, reader, department, parking index and entrance flag,
 * and AccessIOBoard keeps four such slots on top of A.IoBoardBase. Slots are filled by
 * SetIOAccessInfo and read through accessors that treat a slot as set only when its controller is
 * above 0. A fresh board therefore reports every slot empty.
 */
using System;

namespace LorvaTro.DAO
{
    public class IOAccessInfo
    {
        public int DepartmentId { get; set; }
        public int ReaderId { get; set; }
        public int ParkingIdx { get; set; }
        public bool IsEntranceSignal { get; set; }
        public int Controller { get; set; }

        public override string ToString()
        {
            return string.Format("-IOAccessInfo => DepartmentId: {0}, ReaderId: {1}, ParkingIdx: {2}, IsEntrance: {3}, Controller: {4}. ", DepartmentId, ReaderId, ParkingIdx, IsEntranceSignal, Controller);
        }
    }

    public class AccessIOBoard : A.IoBoardBase
    {
        private IOAccessInfo[] m_IndexIOAccess;

        public AccessIOBoard()
        {
            // All four slots are created up front, so slot objects are never null and stay the
            // same objects for the board's life.
            m_IndexIOAccess = new IOAccessInfo[4];
            for (int i = 0; i < 4; i++)
            {
                m_IndexIOAccess[i] = new IOAccessInfo();
            }
        }

        /// <summary>
        /// An idx outside 0 to 3 is ignored without error. Example: SetIOAccessInfo(1, 2, 7, 3, 5,
        /// true) fills slot 2, after which HasValueAtIndex(2) is true and DepartmentAtIndex(2)
        /// returns 5.
        /// </summary>
        public void SetIOAccessInfo(int parkingIdx, int idx, int controller, int readerId, int departmentId, bool isEntranceSignal)
        {
            if (idx < m_IndexIOAccess.Length && idx >= 0)
            {
                m_IndexIOAccess[idx].Controller = controller;
                m_IndexIOAccess[idx].ReaderId = readerId;
                m_IndexIOAccess[idx].DepartmentId = departmentId;
                m_IndexIOAccess[idx].IsEntranceSignal = isEntranceSignal;
                m_IndexIOAccess[idx].ParkingIdx = parkingIdx;
            }
        }

        /// <summary>
        /// Copies the base part first, then slot values field by field, so the two boards never
        /// share slot objects.
        /// </summary>
        public void CopyFromAccessIOBoard(AccessIOBoard sourceAib)
        {
            base.CopyFromNet2IOBoard(sourceAib);
            for (int i = 0; i < m_IndexIOAccess.Length; i++)
            {
                IOAccessInfo actualIOAccessInfo = sourceAib.m_IndexIOAccess[i];
                SetIOAccessInfo(actualIOAccessInfo.ParkingIdx, i, actualIOAccessInfo.Controller, actualIOAccessInfo.ReaderId
                    , actualIOAccessInfo.DepartmentId, actualIOAccessInfo.IsEntranceSignal);
            }
        }

        public override string ToString()
        {
            string text = string.Format("{0}\nAccessIOBoard => ", base.ToString());
            for (int i = 0; i < 4; i++)
            {
                text += string.Format("\nIndex: {0} -> {1}. ", i, m_IndexIOAccess[i]);
            }
            return text;
        }

        public string IndexedLogString(int index)
        {
            // Adds slot detail only for indices below 4.
            string text = string.Format("{0}\nAccessIOBoard => ", base.a(index));
            if (index < 4)
            {
                text += string.Format("Index: {0} -> {1}. ", index, m_IndexIOAccess[index]);
            }
            return text;
        }

        /// <summary>
        /// A slot with controller 0 or less counts as empty; an idx outside 0 to 3 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public bool HasValueAtIndex(int idx)
        { 
            return m_IndexIOAccess[idx].Controller > 0;
        }

        public int DepartmentAtIndex(int idx)
        {
            if (HasValueAtIndex(idx))
            {
                return m_IndexIOAccess[idx].DepartmentId;
            }
            throw new Exception($"Illegal index: {idx} at DepartmentAtIndex().");
        }

        /// <summary>
        /// Unlike the other accessors, an empty slot gives 0 instead of throwing.
        /// </summary>
        public int ControllerAtIndex(int idx)
        {
            if (HasValueAtIndex(idx))
            {
                return m_IndexIOAccess[idx].Controller;
            }
            return 0;
        }

        public int ReaderIdAtIndex(int idx)
        {
            if (HasValueAtIndex(idx))
            {
                return m_IndexIOAccess[idx].ReaderId;
            }
            throw new Exception($"Illegal index: {idx} at ReaderIdAtIndex().");
        }

        public bool IsEntranceAtIndex(int idx)
        {
            if (HasValueAtIndex(idx))
            {
                return m_IndexIOAccess[idx].IsEntranceSignal;
            }
            throw new Exception($"Illegal index: {idx} at IsEntranceAtIndex().");
        }
    }
}
