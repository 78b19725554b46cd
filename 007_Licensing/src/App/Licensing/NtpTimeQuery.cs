using System;
using Eagle._Attributes;
using Eagle._Constants;
using Xml = System.Xml;

namespace App.Licensing
{
  ///////////////////////////////////////////////////////////////////////////

  #region Internal Static Class
  [ObjectId("f80eefc0-4ce2-40f2-a4e9-43bcfaa5b93e")]
  internal static class NtpTimeQuery
  {
    ///////////////////////////////////////////////////////////////////////

    private const string Name = "primaryNtp";
    private const string AltName = "manualNtp";
    private const string InterpreterName = "interpreterNtp";
    private const string DefaultName = "defaultNtp";

    ///////////////////////////////////////////////////////////////////////

    private const long TicksPerSecond = 10000000;
    /// <summary>
    /// 3600 s x 10,000,000 ticks per second = 36,000,000,000.
    /// </summary>
    private const long TicksPerHour = 36000000000;
    private const long TicksPerMinute = 600000000;

    ///////////////////////////////////////////////////////////////////////

    private const int NtpReplyLength = 48;
    /// <summary>
    /// 27 is 0x1B, the standard first NTP byte for a client request: leap indicator 0, version 3,
    /// mode 3.
    /// </summary>
    private const byte NtpQueryMode = 27;

    ///////////////////////////////////////////////////////////////////////

    private const ulong TransmitTimestampStartValue = 232;
    private const ulong TransmitTimestampDivisor = 100000;

    ///////////////////////////////////////////////////////////////////////

    private const string NtpQueryFormat = "unable to query time via NTP: {0}";

    ///////////////////////////////////////////////////////////////////////

    private static readonly string[] Servers;

    ///////////////////////////////////////////////////////////////////////

    private static readonly DateTime DefaultDateTime;

    ///////////////////////////////////////////////////////////////////////

    private static readonly object syncRoot;

    ///////////////////////////////////////////////////////////////////////

    private static Nullable<DateTime> macroTime;

    #region Static Constructor
    static NtpTimeQuery()
    {
        // As with the HTTP list, the array size and every slot index come from the resource store,
        // and a bad index throws while the type is initialised.
        string[] servers = ArrayFactory.hkm(BasicResourceStore.crw(732));
        servers[BasicResourceStore.crw(736)] = BasicResourceIndex.crz(2098);
        servers[BasicResourceStore.crw(740)] = BasicResourceIndex.crz(2137);
        servers[BasicResourceStore.crw(744)] = BasicResourceIndex.crz(2166);
        servers[BasicResourceStore.crw(748)] = BasicResourceIndex.crz(2195);
        servers[BasicResourceStore.crw(752)] = BasicResourceIndex.crz(2224);
        servers[BasicResourceStore.crw(756)] = BasicResourceIndex.crz(2253);
        servers[BasicResourceStore.crw(760)] = BasicResourceIndex.crz(2280);
        Servers = servers;

        // The fallback time is kept separate from the HTTP one, so the two sources can differ.
        DefaultDateTime = new DateTime(
            BasicResourceStore.crw(764), BasicResourceStore.crw(768),
            BasicResourceStore.crw(772), BasicResourceStore.crw(776),
            BasicResourceStore.crw(780), BasicResourceStore.crw(784),
            (DateTimeKind)BasicResourceStore.crw(788));

        // The lock is created before macroTime is prepared, matching the HTTP class.
        syncRoot = InstanceHolder136.hzu();
        xs.glj(ref macroTime);
    }
    #endregion
  }
  #endregion
}
