using System;
using System.Linq.Expressions;

namespace SQLite
{
    public class SQLiteException : Exception
    {
        public SQLite3.Result Result { get; private set; }

        protected SQLiteException(SQLite3.Result r, string message) : base(message)
        {
            this.Result = r;
        }

        /// <summary>
        /// This lets callers create the exception without the protected constructor.
        /// </summary>
        public static SQLiteException New(SQLite3.Result r, string message)
        {
            return new SQLiteException(r, message);
        }
    }

    /// <summary>
    /// Attribute added to a class field to make it the primary key.
    /// </summary>
    public class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>
    /// These marker attributes carry no data, so only their presence on a member can matter.
    /// </summary>
    public class AutoIncrementAttribute : Attribute
    {
    }

    public class IndexedAttribute : Attribute
    {
    }

    public class IgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// Attribute added to a class field to indicate that it has a maximum length.
    /// </summary>
    public class MaxLengthAttribute : Attribute
    {
        /// <summary>
        /// The length is stored as given; zero or negative values are not rejected here.
        /// </summary>
        public int Value { get; private set; }

        public MaxLengthAttribute(int length)
        {
            this.Value = length;
        }
    }

    /// <summary>
    /// Attribute added to a class field to indicate its collation.
    /// </summary>
    public class CollationAttribute : Attribute
    {
        /// <summary>
        /// The collation name is stored as passed, including null.
        /// </summary>
        public string Value { get; private set; }

        public CollationAttribute(string collation)
        {
            this.Value = collation;
        }
    }
}
