using System;
using Eagle._Attributes;

namespace App.Licensing
{
  #region Internal Static Class
  [ObjectId("0d72ee57-fb0c-4be5-88ba-42f689ad61b4")]
  internal static class HttpTimeQuery
  {
    ///////////////////////////////////////////////////////////////////////

    private const string Name = "primaryHttp";
    private const string AltName = "manualHttp";
    private const string InterpreterName = "interpreterHttp";
    private const string DefaultName = "defaultHttp";

    ///////////////////////////////////////////////////////////////////////

    private const long TicksPerTenSeconds = 100000000;
    /// <summary>
    /// 24 h x 3600 s x 10,000,000 ticks per second = 864,000,000,000.
    /// </summary>
    private const long TicksPerDay = 864000000000;
    /// <summary>
    /// 60 s x 10,000,000 ticks per second = 600,000,000.
    /// </summary>
    private const long TicksPerMinute = 600000000;

    ///////////////////////////////////////////////////////////////////////

    private const string TicksNode = "ticks";
    private const string TimeStampNode = "timeStamp";

    ///////////////////////////////////////////////////////////////////////

    private const string HttpQueryFormat = "unable to query time via HTTP: {0}";

    ///////////////////////////////////////////////////////////////////////

    private static string Url;

    ///////////////////////////////////////////////////////////////////////

    private static string[] Urls;

    ///////////////////////////////////////////////////////////////////////

    private static readonly DateTime DefaultDateTime;

    ///////////////////////////////////////////////////////////////////////

    private static int MaximumBufferSize;

    ///////////////////////////////////////////////////////////////////////

    private static readonly object syncRoot;

    ///////////////////////////////////////////////////////////////////////

    private static Nullable<DateTime> macroTime;

    #region Static Constructor
    static HttpTimeQuery()
    {
        // The single URL and the URL list are separate fields; the list is filled slot by slot
        // below, so each index must fall inside the array created first.
        Url = BasicResourceIndex.crz(1218);

        // The array length and every index come from the same resource store; a mismatch would
        // throw IndexOutOfRangeException in the static constructor and make the type unusable.
        string[] urls = ArrayFactory.hkm(BasicResourceStore.crw(392));
        urls[BasicResourceStore.crw(396)] = BasicResourceIndex.crz(1229);
        urls[BasicResourceStore.crw(400)] = BasicResourceIndex.crz(1286);
        urls[BasicResourceStore.crw(404)] = BasicResourceIndex.crz(1343);
        urls[BasicResourceStore.crw(408)] = BasicResourceIndex.crz(1400);
        urls[BasicResourceStore.crw(412)] = BasicResourceIndex.crz(1457);
        urls[BasicResourceStore.crw(416)] = BasicResourceIndex.crz(1514);
        urls[BasicResourceStore.crw(420)] = BasicResourceIndex.crz(1571);
        Urls = urls;

        // A fixed fallback time, built from stored year, month, day, hour, minute, second and kind
        // values.
        DefaultDateTime = new DateTime(
            BasicResourceStore.crw(424), BasicResourceStore.crw(428),
            BasicResourceStore.crw(432), BasicResourceStore.crw(436),
            BasicResourceStore.crw(440), BasicResourceStore.crw(444),
            (DateTimeKind)BasicResourceStore.crw(448));

        MaximumBufferSize = BasicResourceStore.crw(452);
        // The lock object is set before macroTime is prepared, so any later code that locks on it
        // finds it ready.
        syncRoot = InstanceHolder136.hzu();
        xs.glj(ref macroTime);
    }
    #endregion
  }
  #endregion
}
