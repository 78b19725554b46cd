/*
 * Holds the settings for getting the time over NTP: names, tick spans, the reply length, a query
 * byte, timestamp constants, an error format and static values. The static constructor sets those
 * values once, before any member of the class is used. It fills seven server strings, a fallback
 * date and a lock object from the resource tables. It then passes macroTime by ref to xs.glj, as
 * HttpTimeQuery does, but it has no URL or buffer settings.
 */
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
    /// At 10,000,000 ticks per second, an hour is 3,600 × 10,000,000 = 36,000,000,000 ticks and a
    /// minute is 600,000,000 ticks.
    /// </summary>
    private const long TicksPerHour = 36000000000;
    private const long TicksPerMinute = 600000000;

    ///////////////////////////////////////////////////////////////////////

    private const int NtpReplyLength = 48;
    /// <summary>
    /// 48 bytes is the size of an NTP message header without extension fields.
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
        // The array length and each slot index come from the resource store. An index that is not
        // below the length throws IndexOutOfRangeException and fails the type initializer.
        string[] servers = ArrayFactory.CreateStringArray(BasicResourceStore.GetInt32(732));
        servers[BasicResourceStore.GetInt32(736)] = BasicResourceIndex.GetString(2098);
        servers[BasicResourceStore.GetInt32(740)] = BasicResourceIndex.GetString(2137);
        servers[BasicResourceStore.GetInt32(744)] = BasicResourceIndex.GetString(2166);
        servers[BasicResourceStore.GetInt32(748)] = BasicResourceIndex.GetString(2195);
        servers[BasicResourceStore.GetInt32(752)] = BasicResourceIndex.GetString(2224);
        servers[BasicResourceStore.GetInt32(756)] = BasicResourceIndex.GetString(2253);
        servers[BasicResourceStore.GetInt32(760)] = BasicResourceIndex.GetString(2280);
        // Servers is assigned only after all seven slots are filled, and being readonly it cannot
        // be replaced later.
        Servers = servers;

        // Six stored integers give year, month, day, hour, minute and second, and a seventh gives
        // the DateTimeKind. Any part out of range makes the constructor throw.
        DefaultDateTime = new DateTime(
            BasicResourceStore.GetInt32(764), BasicResourceStore.GetInt32(768),
            BasicResourceStore.GetInt32(772), BasicResourceStore.GetInt32(776),
            BasicResourceStore.GetInt32(780), BasicResourceStore.GetInt32(784),
            (DateTimeKind)BasicResourceStore.GetInt32(788));

        syncRoot = InstanceHolder136.CreateSyncRoot();
        xs.glj(ref macroTime);
    }
    #endregion
  }
  #endregion
}
