/*
 * Result.cs --
 *
 * Stand-in for the script engine's result and argument values (Eagle._Components.Public), written from the
 * add-on's use of them: a command's result is set from strings, flags, lists and exceptions, and read back as a
 * string. Not the engine itself.
 */

using System;
using Eagle._Containers.Public;

namespace Eagle._Components.Public
{
    public sealed class Result
    {
        #region Private Data
        private readonly object value;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Private Constructors
        private Result(object value)
        {
            this.value = value;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Constructors
        public Result(AnyTriplet<string, bool, bool> value)
            : this((object)value)
        {
            // do nothing.
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Properties
        public object Value
        {
            get { return value; }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Conversion Operators
        private static Result FromObject(object value)
        {
            return (value != null) ? new Result(value) : null;
        }

        ///////////////////////////////////////////////////////////////////////

        public static implicit operator Result(string value) { return FromObject(value); }
        public static implicit operator Result(bool value) { return FromObject(value); }
        public static implicit operator Result(int value) { return FromObject(value); }
        public static implicit operator Result(long value) { return FromObject(value); }
        public static implicit operator Result(Guid value) { return FromObject(value); }
        public static implicit operator Result(Exception value) { return FromObject(value); }
        public static implicit operator Result(Argument value) { return FromObject(value); }
        public static implicit operator Result(StringList value) { return FromObject(value); }
        public static implicit operator Result(StringPairList value) { return FromObject(value); }
        public static implicit operator Result(ResultList value) { return FromObject(value); }

        ///////////////////////////////////////////////////////////////////////

        public static implicit operator string(Result value)
        {
            return (value != null) ? value.ToString() : null;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region System.Object Overrides
        public override string ToString()
        {
            Exception exception = value as Exception;

            if (exception != null)
                return exception.Message;

            return EncodeOps.ToString(value) ?? String.Empty;
        }
        #endregion
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class Argument
    {
        #region Private Data
        private readonly string value;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Constructors
        public Argument(string value)
        {
            this.value = value;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Properties
        public string String
        {
            get { return value; }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Conversion Operators
        public static implicit operator string(Argument value)
        {
            return (value != null) ? value.value : null;
        }

        ///////////////////////////////////////////////////////////////////////

        public static implicit operator Argument(string value)
        {
            return (value != null) ? new Argument(value) : null;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region System.Object Overrides
        public override string ToString()
        {
            return value;
        }
        #endregion
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class AnyTriplet<T1, T2, T3>
    {
        public AnyTriplet(T1 x, T2 y, T3 z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public T1 X { get; private set; }
        public T2 Y { get; private set; }
        public T3 Z { get; private set; }

        public override string ToString()
        {
            return StringList.MakeList(X, Y, Z);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class Pair<T>
    {
        public Pair(T x, T y)
        {
            X = x;
            Y = y;
        }

        public T X { get; private set; }
        public T Y { get; private set; }

        public override string ToString()
        {
            return StringList.MakeList(X, Y);
        }
    }
}
