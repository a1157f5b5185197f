// Stands in for SimpleSQL's SimpleSQLManager component: a SQLite file <persistentDataPath>/<workingName> opened through sqlite-net; created from schema.sql when absent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SQLite;
using SQLitePCL;
using UnityEngine;

namespace SimpleSQL
{
    public class SimpleSQLManager : MonoBehaviour
    {
        /// <summary>File name of the working database under Application.persistentDataPath.</summary>
        public string workingName;
        SQLiteConnection db;

        /// <summary>Schema applied to a new database file: schema.sql beside the program.</summary>
        public static string SchemaPath => Path.Combine(AppContext.BaseDirectory, "schema.sql");

        SQLiteConnection Db
        {
            get
            {
                if (db != null) return db;
                if (string.IsNullOrEmpty(workingName)) throw new InvalidOperationException("SimpleSQLManager.workingName is not set");
                string path = Path.Combine(Application.persistentDataPath, workingName);
                bool create = !File.Exists(path);
                if (create) Directory.CreateDirectory(Path.GetDirectoryName(path));
                var conn = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true);
                if (create)
                {
                    try
                    {
                        conn.BeginTransaction();
                        foreach (var stmt in File.ReadAllText(SchemaPath).Split(';'))
                            if (stmt.Trim().Length > 0) conn.Execute(stmt);
                        conn.Commit();
                    }
                    catch { conn.Close(); File.Delete(path); throw; }
                }
                return db = conn;
            }
        }

        /// <summary>Runs a query; each row becomes a new T whose public properties and fields are set by column name (case-insensitive), in column order.</summary>
        public List<T> Query<T>(string sql, params object[] args) where T : new()
        {
            var conn = Db;
            var rows = new List<T>();
            lock (conn)
            {
                Check(conn, raw.sqlite3_prepare_v2(conn.Handle, sql, out sqlite3_stmt stmt));
                try
                {
                    Bind(conn, stmt, args);
                    int n = raw.sqlite3_column_count(stmt);
                    var members = new MemberInfo[n];
                    for (int i = 0; i < n; i++) members[i] = FindMember(typeof(T), raw.sqlite3_column_name(stmt, i).utf8_to_string());
                    int rc;
                    while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                    {
                        object row = new T();
                        for (int i = 0; i < n; i++)
                        {
                            var m = members[i];
                            if (m == null) continue;
                            Type mt = m is PropertyInfo pi ? pi.PropertyType : ((FieldInfo)m).FieldType;
                            object v = Read(stmt, i, mt, out bool isNull);
                            if (isNull) continue; // NULL leaves the object's own default
                            if (m is PropertyInfo p) p.SetValue(row, v); else ((FieldInfo)m).SetValue(row, v);
                        }
                        rows.Add((T)row);
                    }
                    if (rc != raw.SQLITE_DONE) Check(conn, rc);
                }
                finally { raw.sqlite3_finalize(stmt); }
            }
            return rows;
        }

        /// <summary>Runs a statement; returns the number of rows changed.</summary>
        public int Execute(string sql, params object[] args)
        {
            var conn = Db;
            lock (conn)
            {
                Check(conn, raw.sqlite3_prepare_v2(conn.Handle, sql, out sqlite3_stmt stmt));
                try
                {
                    Bind(conn, stmt, args);
                    int rc;
                    while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW) { }
                    if (rc != raw.SQLITE_DONE) Check(conn, rc);
                    return raw.sqlite3_changes(conn.Handle);
                }
                finally { raw.sqlite3_finalize(stmt); }
            }
        }

        public void BeginTransaction() => Db.BeginTransaction();
        public void Commit() => Db.Commit();

        public void Close()
        {
            db?.Close();
            db = null;
        }

        void OnDestroy() => Close();
        void OnApplicationQuit() => Close();

        static MemberInfo FindMember(Type t, string column)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            var p = t.GetProperty(column, flags);
            if (p != null && p.CanWrite && p.SetMethod != null && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0) return p;
            var f = t.GetField(column, flags);
            return f != null && !f.IsInitOnly ? f : null;
        }

        static void Bind(SQLiteConnection conn, sqlite3_stmt stmt, object[] args)
        {
            if (args == null) return;
            for (int i = 0; i < args.Length; i++)
            {
                int idx = i + 1, rc;
                switch (args[i])
                {
                    case null: rc = raw.sqlite3_bind_null(stmt, idx); break;
                    case string s: rc = raw.sqlite3_bind_text(stmt, idx, s); break;
                    case bool b: rc = raw.sqlite3_bind_int64(stmt, idx, b ? 1 : 0); break;
                    case float or double or decimal: rc = raw.sqlite3_bind_double(stmt, idx, Convert.ToDouble(args[i])); break;
                    case byte[] bytes: rc = raw.sqlite3_bind_blob(stmt, idx, bytes); break;
                    case Enum e: rc = raw.sqlite3_bind_int64(stmt, idx, Convert.ToInt64(e)); break;
                    case DateTime d: rc = raw.sqlite3_bind_int64(stmt, idx, d.Ticks); break;
                    case IConvertible c when c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.UInt64:
                        rc = raw.sqlite3_bind_int64(stmt, idx, Convert.ToInt64(c)); break;
                    default: rc = raw.sqlite3_bind_text(stmt, idx, args[i].ToString()); break;
                }
                Check(conn, rc);
            }
        }

        static object Read(sqlite3_stmt stmt, int i, Type type, out bool isNull)
        {
            int ct = raw.sqlite3_column_type(stmt, i);
            isNull = ct == raw.SQLITE_NULL;
            if (isNull) return null;
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string)) return raw.sqlite3_column_text(stmt, i).utf8_to_string();
            if (t == typeof(byte[])) return raw.sqlite3_column_blob(stmt, i).ToArray();
            if (t == typeof(bool)) return ct == raw.SQLITE_TEXT ? ParseBool(raw.sqlite3_column_text(stmt, i).utf8_to_string()) : raw.sqlite3_column_int64(stmt, i) != 0;
            if (t.IsEnum)
                return ct == raw.SQLITE_TEXT && !long.TryParse(raw.sqlite3_column_text(stmt, i).utf8_to_string(), out _)
                    ? Enum.Parse(t, raw.sqlite3_column_text(stmt, i).utf8_to_string(), true)
                    : Enum.ToObject(t, raw.sqlite3_column_int64(stmt, i));
            if (t == typeof(DateTime)) return new DateTime(raw.sqlite3_column_int64(stmt, i));
            if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
                return Convert.ChangeType(raw.sqlite3_column_double(stmt, i), t);
            if (t.IsPrimitive)
                return ct == raw.SQLITE_FLOAT ? Convert.ChangeType(Math.Round(raw.sqlite3_column_double(stmt, i)), t) : Convert.ChangeType(raw.sqlite3_column_int64(stmt, i), t);
            if (t == typeof(object))
                return ct switch {
                    var x when x == raw.SQLITE_INTEGER => raw.sqlite3_column_int64(stmt, i),
                    var x when x == raw.SQLITE_FLOAT => raw.sqlite3_column_double(stmt, i),
                    var x when x == raw.SQLITE_BLOB => raw.sqlite3_column_blob(stmt, i).ToArray(),
                    _ => raw.sqlite3_column_text(stmt, i).utf8_to_string() };
            return null;
        }

        static bool ParseBool(string s) => s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);

        static void Check(SQLiteConnection conn, int rc)
        {
            if (rc != raw.SQLITE_OK) throw SQLiteException.New((SQLite3.Result)rc, raw.sqlite3_errmsg(conn.Handle).utf8_to_string());
        }
    }
}
