/*
 * Holds a plate string with its controller, sub-address and timestamp.
 */
using System;

namespace LorvaTro.DAO
{
    public class LicencePlateInfo
	{
		public string LicencePlate { get; set; }

		public int AcuController { get; set; }

		public int SubAddress { get; set; }

		public DateTime Timestamp { get; set; }
	}
}
