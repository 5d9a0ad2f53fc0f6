// Stand-in for the access-control system's client library: an I/O board (a controller with inputs and outputs) as the
// access-control server lists it, and the base of the add-on's own board records.
using System.Collections.Generic;

namespace A
{
    public class AcuEntry
    {
        private readonly List<bool> m_inputs = new List<bool>();
        private readonly List<bool> m_outputs = new List<bool>();

        public AcuEntry()
        {
        }

        public AcuEntry(int serialNumber, int address, string friendlyName, string detectedMacAddress)
        {
            SerialNumber = serialNumber;
            Address = address;
            FriendlyName = friendlyName;
            DetectedMacAddress = detectedMacAddress;
        }

        public int SerialNumber { get; set; }

        /// <summary>The board's address for output commands.</summary>
        public int Address { get; set; }

        public string FriendlyName { get; set; }

        public string DetectedMacAddress { get; set; }

        public int NrOfInputs
        {
            get { return m_inputs.Count; }
        }

        public int A()
        {
            return SerialNumber;
        }

        public int a()
        {
            return Address;
        }

        /// <summary>Stores the state of input <paramref name="index"/> as the server reported it.</summary>
        public void A(int id, string name, bool enabled, int index)
        {
            Set(m_inputs, index, enabled);
        }

        /// <summary>Stores the state of output <paramref name="index"/> as the server reported it.</summary>
        public void a(int id, string name, bool enabled, int index)
        {
            Set(m_outputs, index, enabled);
        }

        public bool GetInput(int index)
        {
            return index >= 0 && index < m_inputs.Count && m_inputs[index];
        }

        public void SetOutput(int index, bool value)
        {
            Set(m_outputs, index, value);
        }

        /// <summary>Copies the board fields and its input and output states.</summary>
        public void CopyFromNet2IOBoard(AcuEntry source)
        {
            SerialNumber = source.SerialNumber;
            Address = source.Address;
            FriendlyName = source.FriendlyName;
            DetectedMacAddress = source.DetectedMacAddress;
            m_inputs.Clear();
            m_inputs.AddRange(source.m_inputs);
            m_outputs.Clear();
            m_outputs.AddRange(source.m_outputs);
        }

        public override string ToString()
        {
            return string.Format("IOBoard '{0}' serial: {1}, MAC: {2}, inputs: {3}", FriendlyName, SerialNumber, DetectedMacAddress, NrOfInputs);
        }

        private static void Set(List<bool> states, int index, bool value)
        {
            while (states.Count <= index)
                states.Add(false);
            states[index] = value;
        }
    }

    /// <summary>Base of the add-on's board records (access and loop boards).</summary>
    public class IoBoardBase : AcuEntry
    {
        /// <summary>A log line for input <paramref name="index"/>.</summary>
        public string a(int index)
        {
            return string.Format("{0}, input {1}: {2}", base.ToString(), index, GetInput(index) ? "HIGH" : "LOW");
        }
    }
}
