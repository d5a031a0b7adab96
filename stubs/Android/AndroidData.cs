// Stand-in for Mono.Android's Android.Content.Res, Android.Database, Android.Net, Android.Provider
// and Android.Webkit's MimeTypeMap: only the members the Android head calls. Cursors are plain rows;
// the contacts provider reads the phone's contacts file (one "name;number" a line).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Host;

namespace Android.Content.Res
{
    static class StringResources
    {
        /// <summary>The string named by the app's Resource.String id, from Resources/values/strings.xml beside the app.</summary>
        public static string Get(int resId)
        {
            var names = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
                .Where(t => t.Name == "String" && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .Where(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == resId)
                .Select(f => f.Name);
            var strings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml")).Root.Elements("string");
            // When no string matches, First throws InvalidOperationException, where Android throws
            // Resources.NotFoundException.
            return strings.First(s => names.Contains((string)s.Attribute("name"))).Value;
        }
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        int GetColumnIndex(string columnName);
        bool MoveToFirst();
        bool MoveToNext();
        long GetLong(int columnIndex);
        string GetString(int columnIndex);
        bool IsClosed { get; }
        void Close();
    }

    public class ListCursor : Java.Lang.Object, ICursor
    {
        readonly string[] Columns;
        readonly List<object[]> Rows;
        int Position = -1;

        public ListCursor(string[] columns, List<object[]> rows)
        {
            Columns = columns;
            Rows = rows;
        }

        public int GetColumnIndex(string columnName) => Array.IndexOf(Columns, columnName);
        public bool MoveToFirst() => (Position = 0) < Rows.Count;
        public bool MoveToNext() => ++Position < Rows.Count;
        public long GetLong(int columnIndex) => Convert.ToInt64(Rows[Position][columnIndex]);
        public string GetString(int columnIndex) => Rows[Position][columnIndex]?.ToString();
        public bool IsClosed { get; private set; }
        public void Close() => IsClosed = true;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string Text;

        Uri(string text) => Text = text;

        public string Path => new System.Uri(Text).LocalPath;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(string path) => new Uri(new System.Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri);

        public override bool Equals(object obj) => obj is Uri other && other.Text == Text;

        public override int GetHashCode() => Text.GetHashCode();

        public override string ToString() => Text;
    }
}

namespace Android.Provider
{
    public static class OpenableColumns
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }

    public static class ContactsContract
    {
        public static class CommonDataKinds
        {
            public static class Phone
            {
                public static Net.Uri ContentUri { get; } = Net.Uri.Parse("content://com.android.contacts/data/phones");

                public const string NormalizedNumber = "data4";

                public static class InterfaceConsts
                {
                    public const string HasPhoneNumber = "has_phone_number";
                }
            }
        }

        public static class Data
        {
            public static class InterfaceConsts
            {
                public const string DisplayName = "display_name";
            }
        }

        public static class Contacts
        {
            public static class InterfaceConsts
            {
                public const string LookupKey = "lookup";
            }
        }

        /// <summary>The phone's contacts, one "name;number" a line in its contacts file; every one has a number.</summary>
        internal static Database.ICursor QueryPhones(string[] projection, string selection, string sortOrder)
        {
            string file = Host.Phone.PathOf("contacts.txt");
            // The selection is ignored. Every projection column must be one of the four keys, and
            // a null projection throws, where Android returns all columns. sortOrder must be one
            // column name, not an SQL clause such as "display_name ASC".
            var rows = (File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                .Select(l => l.Split(';')).Where(p => p.Length == 2)
                .Select((p, i) => new Dictionary<string, object>
                {
                    [CommonDataKinds.Phone.InterfaceConsts.HasPhoneNumber] = 1,
                    [Data.InterfaceConsts.DisplayName] = p[0].Trim(),
                    [CommonDataKinds.Phone.NormalizedNumber] = p[1].Trim(),
                    [Contacts.InterfaceConsts.LookupKey] = i.ToString("D6")
                })
                .OrderBy(r => r[sortOrder ?? Contacts.InterfaceConsts.LookupKey])
                .Select(r => projection.Select(c => r[c]).ToArray()).ToList();
            return new Database.ListCursor(projection, rows);
        }
    }
}
