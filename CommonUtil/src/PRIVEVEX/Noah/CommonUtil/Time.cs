using System;
using System.Net.Sockets;
using System.Net;
using System.IO;

namespace  PRIVEVEX.Noah.CommonUtil   // NOTE: Assembly is "CommonUtil" because Settings.cs in ClientCommon also uses namespace CommonUtil
{

  /// <summary>
  /// Persists the last SetClock time as UTC ticks in a hidden ProgramData file. The ticks are
  /// AES-encrypted, then DPAPI-protected for the current user.
  /// </summary>
  public class Time
  {
    //ProgramData version. Used to store global settings
    private static string SettingsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"PRIVEVEX\Noah");    
    private static string FilePath = System.IO.Path.Combine(SettingsPath, "cl.bin");

    // Gets time from NTP
    public DateTime GetNetworkTime()
    {
      //public NTP server pool
      const string ntpServer = "pool.ntp.org";

      // NTP message size - 16 bytes of the digest (RFC 2030)
      var ntpData = new byte[48];

      //Setting the Leap Indicator, Version Number and Mode values
      ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

      // Only the first resolved address is tried. The socket is IPv4, so that address must be
      // IPv4.
      var addresses = Dns.GetHostEntry(ntpServer).AddressList;

      //The UDP port number assigned to NTP is 123
      var ipEndPoint = new IPEndPoint(addresses[0], 123);

      //NTP uses UDP

      using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram,
        ProtocolType.Udp))
      {
        // Receive throws SocketException after 3 s without a reply.
        socket.ReceiveTimeout = 3000;
        socket.Connect(ipEndPoint);

        socket.Send(ntpData);
        socket.Receive(ntpData);
        socket.Close();
      }

      //Offset to get to the "Transmit Timestamp" field (time at which the reply 
      //departed the server for the client, in 64-bit timestamp format."
      const byte serverReplyTime = 40;

      //Get the seconds part (big-endian)
      ulong intPart = (ulong)ntpData[serverReplyTime] << 24 | (ulong)ntpData[serverReplyTime + 1] << 16 |
                      (ulong)ntpData[serverReplyTime + 2] << 8 | ntpData[serverReplyTime + 3];

      //Get the seconds fraction (big-endian)
      ulong fractPart = (ulong)ntpData[serverReplyTime + 4] << 24 | (ulong)ntpData[serverReplyTime + 5] << 16 |
                        (ulong)ntpData[serverReplyTime + 6] << 8 | ntpData[serverReplyTime + 7];

      // The fraction is in units of 2^-32 s, so 0x80000000 adds 500 ms.
      var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

      //**UTC** time
      DateTime networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);

      return networkDateTime;
    }

    public System.DateTime GetClock()
    {
      if (!global::CommonUtil.Common.ValidateCaller())
        return DateTime.MinValue;

      // A missing file returns MinValue, the same as a failed caller check.
      if (!System.IO.File.Exists(FilePath))
        return System.DateTime.MinValue;

      var key = "KEY_PLACEHOLDER_0123456789ABCDEF";
      var iv = "IV_PLACEHOLDER__";

      var encryptor = new SimpleAES();
      var txt = System.IO.File.ReadAllText(FilePath);

      // Layers are removed in reverse order of SetClock: DPAPI first, then AES with the same key
      // and IV.
      var np = SimpleAES.UndoESmagic(txt);

      var strt = encryptor.DecryptString(np, System.Text.Encoding.ASCII.GetBytes(key), System.Text.Encoding.ASCII.GetBytes(iv));

      // A file this user cannot unprotect makes the decrypt step above throw rather than return
      // MinValue.
      System.DateTime dtt = new System.DateTime(System.Convert.ToInt64(strt));

      return dtt;
     
    }

    public void SetClock()
    {
      if (!global::CommonUtil.Common.ValidateCaller())
        throw new System.AccessViolationException("Only PRIVEVEX can access this method");

      var key = "KEY_PLACEHOLDER_0123456789ABCDEF";
      var iv = "IV_PLACEHOLDER__";

      var tik = System.DateTime.UtcNow.Ticks;

      var encryptor = new SimpleAES();
      var txt =  encryptor.EncryptToString( tik.ToString(), 
                System.Text.Encoding.ASCII.GetBytes(key), 
                System.Text.Encoding.ASCII.GetBytes(iv));

      var crp = SimpleAES.DoESmagic(txt);

      // Deleted first because writing over an existing hidden file with WriteAllText throws
      // UnauthorizedAccessException.
      if (System.IO.File.Exists(FilePath)) System.IO.File.Delete(FilePath);

      System.IO.File.WriteAllText(FilePath, crp);
      System.IO.File.SetAttributes(FilePath, System.IO.File.GetAttributes(FilePath) | FileAttributes.Hidden);
    }

    public void ResetClock()
    {
      if (System.IO.File.Exists(FilePath)) System.IO.File.Delete(FilePath);
    }
  }
}
