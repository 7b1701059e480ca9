/*
 * What the game learns about the device: the country it is set to, told once it is asked for
 * (RequestProductLocale, when the player's record has no country yet), and its language.
 */
using System;
using System.Globalization;

namespace Core.Utils
{
    public class DeviceSettings
    {
        public static event Action<string> RecievedCountryCode;

        /// <summary>Asks for the locale the store prices the product in; the device's region answers.</summary>
        public void RequestProductLocale(string productCode)
        {
            string country = CultureInfo.CurrentCulture.Name.Length == 0 ? null : new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
            if (!string.IsNullOrEmpty(country))
                RecievedCountryCode?.Invoke(country);
        }

        /// <summary>The device's language, as a language tag ("en-GB").</summary>
        public string GetLanguageCode()
        {
            return CultureInfo.CurrentUICulture.Name;
        }
    }
}
