/*
 * One entry sent to the LED screen. Equality covers id, name, max and current, and LedScreenClient
 * relies on it to decide whether a new list differs; the hash uses the same four fields.
 */
using System.Collections.Generic;

namespace LorvaTro.DAO
{
    public class LedScreenDataEntryType
	{
		public int id { get; set; }

		public string name { get; set; }

		public int max { get; set; }

		public int current { get; set; }

		public override bool Equals(object obj)
		{
			if (obj is LedScreenDataEntryType other && id == other.id && name == other.name && max == other.max)
			{
				return current == other.current;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return ((((unchecked(-1549352191 * -1521134295) + id.GetHashCode()) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(name)) * -1521134295 + max.GetHashCode()) * -1521134295) + current.GetHashCode();
		}
	}
}
