/*
 * Validates a license file. Each non-empty line is parsed into lowercase name=value pairs, and the
 * license lines are checked against the application id, version, expiry date and host id. Their
 * joined text must also carry an RSA signature, taken from the checksum line, that verifies under
 * the public key built into Crypto. Parsefile returns all parsed pairs when both checks pass and
 * an empty collection otherwise, so callers can treat an empty result as unlicensed.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net.NetworkInformation;
using ThirdParty.Logger;
using System.Globalization;

namespace VALRENO.Common.Belletec
{
    public class Parser
    {
        private static bool checkexpiry(string exp)
        {
            if (exp.Equals("never"))
            {
                return true;
            }
            try
            {
                // The license counts as expired only when today is after the expiry date, so the
                // expiry day itself is still valid. Any text that is neither "never" nor a
                // yyyy-MM-dd date is rejected.
                if (DateTime.Today > DateTime.ParseExact(exp, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture))
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }


        private static bool CompareVersion(double license_ver, double app_ver)
        {
            try
            {
                // Both numbers are fixed to two decimals before splitting. For example, license
                // 2.1 gives 2 and 10 while app 2.05 gives 2 and 5, so the license covers that app
                // because 10 >= 5.
                String[] licvervals = license_ver.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture).Split('.');
                String[] appvervals = app_ver.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture).Split('.');
                int licenseMajor = Int32.Parse(licvervals[0]);
                int licenseMinor = Int32.Parse(licvervals[1]);
                int appMajor = Int32.Parse(appvervals[0]);
                int appMinor = Int32.Parse(appvervals[1]);

                if (licenseMajor > appMajor)
                {
                    return true;
                }
                if (licenseMajor == appMajor && licenseMinor >= appMinor)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
                return false;
            }

        }

        public static NameValueCollection Parseline(String line)
        {
           
            NameValueCollection lineval = new NameValueCollection();

            foreach (String data in line.Split(' '))
            {
                
                String d = data.Trim();
                if (!d.Equals(""))
                {
                    String[] nameval;
                    nameval = d.Split('=');
                    // Each token must contain an '='; a token without one throws
                    // IndexOutOfRangeException. Only the text between the first '=' and any second
                    // '=' is kept as the value.
                    lineval.Add(nameval[0].Trim().ToLower(), nameval[1].Trim().ToLower());
                }
            }

            return lineval;
        }

        public static NameValueCollection Parsefile( String filepath, String aid, double ver)
        {

            String lic = string.Empty;
            lic = string.Empty;
            string checksum = "";

            NameValueCollection datas = new NameValueCollection();
            bool is_valid_license = false;
            



            try
            {
                using (FileStream f = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader fs = new StreamReader(f))
                {
                    String line = fs.ReadLine();

                    while (line != null)
                    {

                        if (line.Equals(""))
                        {
                            line = fs.ReadLine();
                            continue;
                        }
                        
                        
                        datas.Add(Parser.Parseline(line));
                        if (datas["checksum"] != null)
                        {
                            // The signature is taken from the raw line rather than the lowercased
                            // parsed value, because Base64 is case-sensitive. Once a checksum key
                            // has been seen, every later line is handled this way too.
                            checksum = line.Replace("checksum=", "");
                        }
                        else
                        {
                            // lic is the exact text passed to VerifySignature, so editing,
                            // reordering or adding license lines changes what is verified.
                            lic += line.Trim();
                            // One matching line is enough to mark the file valid. The aid, ver,
                            // expiry and hostid keys must all be present; "any" acts as a wildcard
                            // for aid, ver and hostid, while expiry uses "never".
                            if ((datas["aid"].Equals("any") || datas["aid"].Equals(aid)) && (datas["ver"].Equals("any") || Parser.CompareVersion(Double.Parse(datas["ver"], CultureInfo.InvariantCulture), ver)) && Parser.checkexpiry(datas["expiry"]) && (datas["hostid"].Equals("any")||HostInfo.getHostId().Trim().ToLower().Equals(datas["hostid"])))
                            {
                                is_valid_license = true;
                            }
                        }


                        line = fs.ReadLine();
                    }
                    f.Close();
                    fs.Close();
                }
            }
            catch(Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            var cryp = new Crypto();
            // The signature check runs even after a read error, and a missing checksum line always
            // invalidates the file.
            if (checksum.Equals(String.Empty)  || !cryp.VerifySignature(lic, checksum))
            {
                is_valid_license = false;
            }

            if (!is_valid_license)
            {
                datas.Clear();
            }

            return datas;
        }
    }
 }
