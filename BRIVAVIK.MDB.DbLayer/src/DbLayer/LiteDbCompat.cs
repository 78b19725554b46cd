using System;
using System.Linq.Expressions;
using LiteDB;

namespace BRIVAVIK.DbLayer
{
    internal static class LiteDbCompat
    {
        /// <summary>
        /// The store calls LiteDB 4's Delete(predicate); the served LiteDB 5 names it DeleteMany.
        /// </summary>
        internal static int Delete<T>(this ILiteCollection<T> collection, Expression<Func<T, bool>> predicate)
        {
            return collection.DeleteMany(predicate);
        }
    }
}
