// Stand-in for the rest of sqlite-net beside src/SQLite/SQLite.cs: a small replacement, written
// from Database's calls, that hands its SQL to Mono.Data.Sqlite. Every value passes as a parameter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;

namespace SQLite
{
    public static class SQLite3
    {
        /// <summary>
        /// SQLite's primary result codes.
        /// </summary>
        public enum Result
        {
            OK, Error, Internal, Perm, Abort, Busy, Locked, NoMem, ReadOnly, Interrupt, IOError, Corrupt, NotFound,
            Full, CannotOpen, Protocol, Empty, Schema, TooBig, Constraint, Mismatch, Misuse, NoLFS, Auth, Format,
            Range, NotADb, Notice, Warning, Row = 100, Done = 101
        }
    }

    public class SQLiteConnection
    {
        private readonly SqliteConnection _connection;

        public bool Trace { get; set; }
        public bool TimeExecution { get; set; }

        public SQLiteConnection(string databasePath)
        {
            _connection = new SqliteConnection("Data Source=" + databasePath);
            _connection.Open();
        }

        /// <summary>
        /// Creates T's table, named after the class, with a column for each public read/write property.
        /// </summary>
        public int CreateTable<T>()
        {
            // Maps int to integer and every other type to text, unlike sqlite-net, which also has
            // blob, real and other column types; [Table], [Column] and [Ignore] are not read, so
            // each read/write property becomes a column.
            var columns = Columns(typeof(T)).Select(p => Quote(p.Name) + (p.PropertyType == typeof(int) ? " integer" : " text")
                + (IsKey(p) ? " primary key" : "") + (IsAutoIncrement(p) ? " autoincrement" : ""));
            // An existing table is left as it is; sqlite-net would add any missing columns to it.
            return Execute("create table if not exists " + Quote(typeof(T).Name) + " (" + string.Join(", ", columns) + ")");
        }

        public IEnumerable<T> Table<T>() where T : new()
        {
            // Reads all rows into a list at once, unlike sqlite-net's lazily run TableQuery.
            return Run("select * from " + Quote(typeof(T).Name), new object[0], command =>
            {
                var rows = new List<T>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new T();
                        foreach (var p in Columns(typeof(T)))
                        {
                            object value = reader[p.Name];
                            p.SetValue(row, value == DBNull.Value ? null : Convert.ChangeType(value, p.PropertyType), null);
                        }
                        rows.Add(row);
                    }
                }
                return rows;
            });
        }

        /// <summary>
        /// Inserts each object in one transaction, and writes an auto-increment key back into it.
        /// </summary>
        public int InsertAll(IEnumerable objects)
        {
            int count = 0;
            using (var transaction = _connection.BeginTransaction())
            {
                foreach (object obj in objects)
                {
                    var columns = Columns(obj.GetType()).Where(p => !IsAutoIncrement(p)).ToList();
                    count += Execute("insert into " + Quote(obj.GetType().Name) + " (" + string.Join(", ", columns.Select(p => Quote(p.Name)))
                        + ") values (" + string.Join(", ", columns.Select((p, i) => "@p" + i)) + ")", columns.Select(p => p.GetValue(obj, null)).ToArray());
                    foreach (var p in Columns(obj.GetType()).Where(IsAutoIncrement))
                    {
                        p.SetValue(obj, Convert.ChangeType(Run("select last_insert_rowid()", new object[0], c => c.ExecuteScalar()), p.PropertyType), null);
                    }
                }
                transaction.Commit();
            }
            return count;
        }

        /// <summary>
        /// Writes every column of the row that has the object's primary key.
        /// </summary>
        public int Update(object obj)
        {
            // A type with no [PrimaryKey] property makes First throw InvalidOperationException
            // here and in Delete, where sqlite-net throws NotSupportedException.
            var key = Columns(obj.GetType()).First(IsKey);
            var columns = Columns(obj.GetType()).Where(p => p != key).ToList();
            return Execute("update " + Quote(obj.GetType().Name) + " set " + string.Join(", ", columns.Select((p, i) => Quote(p.Name) + " = @p" + i))
                + " where " + Quote(key.Name) + " = @p" + columns.Count, columns.Concat(new[] { key }).Select(p => p.GetValue(obj, null)).ToArray());
        }

        /// <summary>
        /// Deletes the row that has the object's primary key.
        /// </summary>
        public int Delete(object obj)
        {
            var key = Columns(obj.GetType()).First(IsKey);
            return Execute("delete from " + Quote(obj.GetType().Name) + " where " + Quote(key.Name) + " = @p0", key.GetValue(obj, null));
        }

        private int Execute(string sql, params object[] args)
        {
            return Run(sql, args, command => command.ExecuteNonQuery());
        }

        /// <summary>
        /// Runs one statement; a failing one surfaces as SQLiteException.
        /// </summary>
        private TResult Run<TResult>(string sql, object[] args, Func<SqliteCommand, TResult> run)
        {
            if (Trace)
            {
                Console.WriteLine("Executing: " + sql);
            }
            var watch = Stopwatch.StartNew();
            try
            {
                using (var command = _connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < args.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                    }
                    return run(command);
                }
            }
            catch (SqliteException e)
            {
                throw SQLiteException.New((SQLite3.Result)e.ErrorCode, e.Message);
            }
            finally
            {
                if (TimeExecution)
                {
                    Console.WriteLine("Finished in " + watch.ElapsedMilliseconds + " ms");
                }
            }
        }

        private static IEnumerable<PropertyInfo> Columns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite);
        }

        private static bool IsKey(PropertyInfo p)
        {
            return p.IsDefined(typeof(PrimaryKeyAttribute), true);
        }

        private static bool IsAutoIncrement(PropertyInfo p)
        {
            return p.IsDefined(typeof(AutoIncrementAttribute), true);
        }

        private static string Quote(string name)
        {
            return "\"" + name + "\"";
        }
    }
}
