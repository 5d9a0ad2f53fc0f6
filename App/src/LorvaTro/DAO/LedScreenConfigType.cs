/*
 * Holds the LED screen endpoint settings read by LedScreenClient and gives them value equality.
 * Equals compares all six properties, password included, and GetHashCode folds the same six into
 * one number, so two configs that are equal also hash the same.
 */
using System.Collections.Generic;

namespace LorvaTro.DAO
{
    public class LedScreenConfigType
	{
		public bool Enabled { get; set; }

		public string URL { get; set; }

		public bool AllowSelfSignedCert { get; set; }

		public string UserName { get; set; }

		public string Password { get; set; }

		public int AliveInterval { get; set; }

		public override bool Equals(object obj)
		{
			if (obj is LedScreenConfigType other && Enabled == other.Enabled && URL == other.URL && AllowSelfSignedCert == other.AllowSelfSignedCert && UserName == other.UserName && Password == other.Password)
			{
				return AliveInterval == other.AliveInterval;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return (((((((unchecked(812650398 * -1521134295) + Enabled.GetHashCode()) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(URL)) * -1521134295 + AllowSelfSignedCert.GetHashCode()) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(UserName)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Password)) * -1521134295) + AliveInterval.GetHashCode());
		}
	}
}
