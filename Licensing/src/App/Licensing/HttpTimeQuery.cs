/*
 * Holds the settings for getting the time over HTTP: names, tick spans, node names, an error
 * format and static values. The static constructor sets those values once, before any member of
 * the class is used. It reads one string for Url, seven strings for Urls, a fallback date, a
 * buffer size limit and a lock object from the resource tables. It then passes macroTime by ref to
 * xs.glj.
 */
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
    /// One tick is 100 ns, so a day is 86,400 s × 10,000,000 = 864,000,000,000 ticks.
    /// TicksPerTenSeconds (10 s) and TicksPerMinute (60 s) follow the same rule.
    /// </summary>
    private const long TicksPerDay = 864000000000;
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
        Url = BasicResourceIndex.GetString(1218);

        // The array length comes from the resource store, and so does each index below. Every
        // index must be less than that length, or the assignment throws IndexOutOfRangeException
        // and the type fails to initialize. If the length is above seven, the slots not assigned
        // keep whatever CreateStringArray put in them.
        string[] urls = ArrayFactory.CreateStringArray(BasicResourceStore.GetInt32(392));
        urls[BasicResourceStore.GetInt32(396)] = BasicResourceIndex.GetString(1229);
        urls[BasicResourceStore.GetInt32(400)] = BasicResourceIndex.GetString(1286);
        urls[BasicResourceStore.GetInt32(404)] = BasicResourceIndex.GetString(1343);
        urls[BasicResourceStore.GetInt32(408)] = BasicResourceIndex.GetString(1400);
        urls[BasicResourceStore.GetInt32(412)] = BasicResourceIndex.GetString(1457);
        urls[BasicResourceStore.GetInt32(416)] = BasicResourceIndex.GetString(1514);
        urls[BasicResourceStore.GetInt32(420)] = BasicResourceIndex.GetString(1571);
        // Urls is assigned only after all seven slots are filled, so it never refers to a partly
        // built array.
        Urls = urls;

        // Built from six stored integers in year, month, day, hour, minute, second order, plus a
        // DateTimeKind. Any part out of range makes the DateTime constructor throw.
        DefaultDateTime = new DateTime(
            BasicResourceStore.GetInt32(424), BasicResourceStore.GetInt32(428),
            BasicResourceStore.GetInt32(432), BasicResourceStore.GetInt32(436),
            BasicResourceStore.GetInt32(440), BasicResourceStore.GetInt32(444),
            (DateTimeKind)BasicResourceStore.GetInt32(448));

        MaximumBufferSize = BasicResourceStore.GetInt32(452);
        syncRoot = InstanceHolder136.CreateSyncRoot();
        xs.glj(ref macroTime);
    }
    #endregion
  }
  #endregion
}
