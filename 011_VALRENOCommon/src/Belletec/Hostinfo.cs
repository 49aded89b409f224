/*
 * Builds a machine identifier from the MAC address of the first usable network adapter and the
 * machine name, and looks up the user's country from the Windows registry. getHostId depends on
 * getPrimaryMac; CountryName works on its own.
 */
using System;
using System.Management;
using System.Linq;
using System.Text;
using System.Globalization;
using Microsoft.Win32;

namespace VALRENO.Common.Belletec
{
    public class HostInfo
    {
       
        //These macs will automatically be ingnored by getPrimaryMac().  Modify as needed.
        static private string[] MacsToIgnore = new string[] { "02:00:4C:4F:4F:50", "F2:B1:0B:20:46:1E", "20:41:53:59:4E:FF", "50:50:54:50:30:30", "33:50:6F:45:30:30" };
        
        public static string getPrimaryMac() 
        {

            // WMI is queried for adapter configurations. The first adapter in enumeration order
            // that is IP-enabled, has a MAC and is not in MacsToIgnore wins, so the result can
            // change if adapters are added or reordered.
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                if ((bool)mo["IPEnabled"] == true)
                {
                    if(mo["MACAddress"]!=null){
                         string mac = mo["MACAddress"].ToString();
                         // Matching is an exact, case-sensitive comparison against the
                         // colon-separated string WMI returns.
                         if (Array.IndexOf(MacsToIgnore, mac) < 0)
                         {
                            return mac;
                         }
                    }
                }
            }
        
            // Null means no adapter qualified; getHostId turns that into an empty string.
            return null;
        }

     
        public static string getHostId()
        {
            String mac = getPrimaryMac();

            if (mac == null)
            {
                return "";
            }

            mac = mac.Replace(":","");


            //Serial number is a base64'd concatenation of the mac and the machine name.
            String name = Environment.MachineName.ToLower() + "@"+mac;
            String b64 = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(name));
            b64 = b64.TrimEnd(new char[] { '=' });

            //Put a dash in every 4 characters
            String formatted = "";
            // A dash goes before every fourth character after the first; for example, "abcdefghij"
            // becomes "abcd-efgh-ij".
            for (int i = 0; i < b64.Length; i++)
            {
                if (i % 4 == 0 && i != 0)
                {
                    formatted = formatted +  "-"+ b64[i];
                }
                else
                {
                    formatted += b64[i];
                }
            }
            return formatted;
        }

        public static string CountryName()
        {
            //http://stackoverflow.com/questions/6089820/c-sharp-how-to-get-country-information-name-of-country-through-gps-coordinate
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\International\Geo");
            string geoID = (string)key.GetValue("Nation");
            // The registry Nation value is a Windows GeoId. The first specific culture whose
            // region has that GeoId supplies the three-letter ISO region code.
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                              .Select(x => new RegionInfo(x.ToString()))
                              .FirstOrDefault(r => r.GeoId == int.Parse(geoID))
                              .ThreeLetterISORegionName;
        }
    }
}
