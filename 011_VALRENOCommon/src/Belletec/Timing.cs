/*
 * Obtains the current time from the network. GetNetworkTime asks NTP servers in random order over
 * UDP. When none answers, it falls back to GetInternetDate, which reads the Date header from HTTP
 * HEAD responses of a shuffled list of web hosts.
 */
using System;
 using ThirdParty.Logger;
using System.Net;
using System.Net.Sockets;
using System.Linq;

namespace VALRENO.Common.Belletec
{
    public class Timing
    {
        static private string[] hosts = new string[] { 
            "http://www.nist.gov", "http://www.google.com", "http://www.bing.com" , "http://wikipedia.org"
        };
        public static DateTime GetInternetDate(int defaultTake = 6)
        {
            var Date=DateTime.MaxValue;
            var rand = new Random();

            // With the default of 6 and only four hosts, Take keeps every host. The loop stops at
            // the first response whose Date header parses.
            foreach (var host in hosts.OrderBy(item => rand.Next()).Take(defaultTake))
            {
                try
                {
                    var webRequest = (HttpWebRequest)WebRequest.Create(host);
                    webRequest.Method = "HEAD";
                    
                    webRequest.ReadWriteTimeout = 300;
                    webRequest.Timeout = 300;
                    using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
                    {
                        webResponse.Close();
                        // TryParse sets Date to DateTime.MinValue on failure, so DateTime.MaxValue
                        // comes back only if no attempt ever reached this parse.
                        if (DateTime.TryParse(webResponse.Headers["Date"], out Date))
                        {
                            break;
                        }

                    }
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
                
            }
           
            return Date;
        }
        //http://www.codeproject.com/Articles/237501/Windows-Phone-7-NTP-Client
        static private string[] ntpServer= new string[] { 
            "time.windows.com" , "0.pool.ntp.org" ,  "1.pool.ntp.org" ,  "2.pool.ntp.org" , "3.pool.ntp.org", "nettime01.corp.example", "nettime02.corp.example"};
        public static DateTime GetNetworkTime()
        {
            var rand = new Random();
            DateTime Date;
           
            try
            {
                // Host names are resolved lazily as the loop runs, so a DNS failure escapes to the
                // outer catch and ends all NTP attempts, not just the one for the current server.
                foreach (var item in ntpServer.OrderBy(item => rand.Next()).Select(item => Dns.GetHostEntry(item).AddressList))
                {
                    try
                    {
                        byte[] data = new byte[48];
                        // The 48-byte packet's first byte, 0x1B, marks an NTP version 3 client
                        // request; the server's reply overwrites the same buffer.
                        data[0] = 0x1B;
                        IPEndPoint ep = new IPEndPoint(item[0], 123);
                        Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                        s.Connect(ep);
                        s.ReceiveTimeout=200;
                        s.Send(data);
                        s.Receive(data);
                        s.Close();

                        // Bytes 40 to 47 of the reply hold the transmit timestamp: whole seconds
                        // since 1900 followed by a 32-bit fraction, both big-endian.
                        ulong intpart = BitConverter.ToUInt32(data, 40);
                        ulong fractpart = BitConverter.ToUInt32(data, 44);

                        intpart = SwapEndianness(intpart);
                        fractpart = SwapEndianness(fractpart);

                        // The fraction is scaled by 2^32; for example, 0x80000000 adds 500 ms.
                        var milliseconds = (intpart * 1000) + ((fractpart * 1000) / 0x100000000L);

                        var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc));


                        Date = networkDateTime.AddMilliseconds((long)milliseconds).ToLocalTime();
                        return Date;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Debug(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Debug(ex);
            }
            
            // Only three web hosts are tried on this fallback path.
            return GetInternetDate(3);
        }

        private static uint SwapEndianness(ulong x)
        {
            // Reverses the byte order of the low 32 bits; for example, 0x11223344 becomes
            // 0x44332211.
            return (uint)(((x & 0x000000ff) << 24) +
                          ((x & 0x0000ff00) << 8) +
                          ((x & 0x00ff0000) >> 8) +
                          ((x & 0xff000000) >> 24));
        }
    }
}
