using System;

namespace BRIVAVIK.MDB.DbLayer
{
    public partial class BrivavikAccessDb : IDisposable
    {
        /// <summary>
        /// Releases the Access store's connection; the embedded store opens its file on each call.
        /// </summary>
        public void Dispose()
        {
            _db.Dispose();
        }
    }
}
