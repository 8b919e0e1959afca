// Stand-in for the LANRIDOR cloud sheet service: a book is a folder of CSV sheets, <dir>/<bookId>/<sheet>.csv,
// first row naming the fields, <dir> from LANRIDOR_CLOUD_DIR (default ./cloud).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic.FileIO;

public static class LANRIDORCloud {
    static readonly Dictionary<string, Dictionary<string, List<string[]>>> books = new Dictionary<string, Dictionary<string, List<string[]>>>();

    public static void FetchBook(string bookId, Action<string, bool> callback) {
        string dir = Path.Combine(Environment.GetEnvironmentVariable("LANRIDOR_CLOUD_DIR") ?? "cloud", bookId);
        bool found = Directory.Exists(dir);
        if (found) {
            books[bookId] = Directory.GetFiles(dir, "*.csv").ToDictionary(Path.GetFileNameWithoutExtension, ReadCsv);
        } else {
            books.Remove(bookId);
        }
        callback(bookId, found);
    }

    public static T[] ReadSheet<T>(string bookId, string sheet) where T : new() {
        if (!books.TryGetValue(bookId, out var sheets) || !sheets.TryGetValue(sheet, out var rows)) {
            return new T[0];
        }
        string[] header = rows.FirstOrDefault();
        return rows.Skip(1).Select(row => {
            object item = new T();
            for (int i = 0; i < Math.Min(header.Length, row.Length); i++) {
                FieldInfo field = typeof(T).GetField(header[i]);
                if (field != null) {
                    field.SetValue(item, Convert.ChangeType(row[i], field.FieldType, CultureInfo.InvariantCulture));
                }
            }
            return (T)item;
        }).ToArray();
    }

    // Comma-separated; double-quoted fields may hold commas and doubled quotes.
    static List<string[]> ReadCsv(string path) {
        var rows = new List<string[]>();
        using (var parser = new TextFieldParser(path)) {
            parser.SetDelimiters(",");
            while (!parser.EndOfData) {
                rows.Add(parser.ReadFields());
            }
        }
        return rows;
    }
}
