// Stands in for the Parse SDK and its cloud server: the client calls the game makes, answered from the
// server's rows and users, kept in one file that every start on this machine shares. The signed-in user
// is kept on the device (the data folder), as the SDK keeps it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse;

public class ParseException : Exception
{
    /// <summary>
    /// Carries only a message here; the SDK's ParseException also has a Code giving the kind of
    /// error.
    /// </summary>
    public ParseException(string message) : base(message) { }
}

// Not Parse's API: the server's file, and the host's switches for tests.
public static class ParseServer
{
    public static bool Reachable = true;
    public static string DataFile = Path.Combine(AppContext.BaseDirectory, "ParseServer.json");
    internal static List<ParseObject> rows = new List<ParseObject>();
    internal static Dictionary<string, string> users = new Dictionary<string, string>();

    class Stored
    {
        public List<StoredRow> Rows { get; set; }
        public Dictionary<string, string> Users { get; set; }
    }

    class StoredRow
    {
        public string ClassName { get; set; }
        public string ObjectId { get; set; }
        public Dictionary<string, JsonElement> Data { get; set; }
    }

    public static void Clear()
    {
        File.Delete(DataFile);
        ParseUser.CurrentUser = null;
    }

    static object Value(JsonElement e)
    {
        switch (e.ValueKind) {
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    static void Load()
    {
        Stored stored = File.Exists(DataFile) ? JsonSerializer.Deserialize<Stored>(File.ReadAllText(DataFile)) : new Stored();
        rows = (stored.Rows ?? new List<StoredRow>()).Select(r => new ParseObject(r.ClassName) {
            objectId = r.ObjectId,
            data = r.Data.ToDictionary(d => d.Key, d => Value(d.Value)),
        }).ToList();
        users = stored.Users ?? new Dictionary<string, string>();
    }

    internal static void Save()
    {
        var rowsToStore = rows.Select(r => new StoredRow {
            ClassName = r.className,
            ObjectId = r.objectId,
            Data = r.data.ToDictionary(d => d.Key, d => JsonSerializer.SerializeToElement(d.Value)),
        }).ToList();
        File.WriteAllText(DataFile, JsonSerializer.Serialize(new Stored { Rows = rowsToStore, Users = users }));
    }

    // Every call completes at once, on the rows read from the file; faulted when the server is unreachable
    // or refuses. A call that changes the rows writes them back.
    internal static Task<T> Call<T>(Func<T> work)
    {
        if (!Reachable) {
            return Task.FromException<T>(new ParseException("The server cannot be reached"));
        }
        try {
            Load();
            return Task.FromResult(work());
        } catch (Exception e) {
            return Task.FromException<T>(e);
        }
    }

    static bool IsNumber(object o)
    {
        return o != null && Type.GetTypeCode(o.GetType()) >= TypeCode.SByte && Type.GetTypeCode(o.GetType()) <= TypeCode.Decimal;
    }

    internal static int Compare(object a, object b)
    {
        return IsNumber(a) && IsNumber(b) ? Convert.ToDouble(a).CompareTo(Convert.ToDouble(b)) : Comparer<object>.Default.Compare(a, b);
    }

    internal static bool Same(object a, object b)
    {
        return IsNumber(a) && IsNumber(b) ? Compare(a, b) == 0 : Equals(a, b);
    }
}

public class ParseObject
{
    internal string className, objectId;
    internal Dictionary<string, object> data = new Dictionary<string, object>();

    public ParseObject(string className)
    {
        this.className = className;
    }

    public object this[string key] {
        get { return data[key]; }
        set { data[key] = value; }
    }

    public T Get<T>(string key)
    {
        return data[key] is T ? (T)data[key] : (T)Convert.ChangeType(data[key], typeof(T));
    }

    internal object Value(string key)
    {
        object value;
        data.TryGetValue(key, out value);
        return value;
    }

    internal ParseObject Copy()
    {
        return new ParseObject(className) { objectId = objectId, data = new Dictionary<string, object>(data) };
    }

    // Inserts the row, or updates it once saved.
    public Task SaveAsync()
    {
        return ParseServer.Call(() => {
            objectId = objectId ?? Guid.NewGuid().ToString("N");
            ParseServer.rows.RemoveAll(r => r.objectId == objectId);
            ParseServer.rows.Add(Copy());
            ParseServer.Save();
            return true;
        });
    }

    public static ParseQuery<ParseObject> GetQuery(string className)
    {
        return new ParseQuery<ParseObject>(className);
    }
}

public class ParseQuery<T> where T : ParseObject
{
    string className, orderKey;
    List<Func<ParseObject, bool>> conditions = new List<Func<ParseObject, bool>>();
    /// <summary>
    /// With no Limit call every match is returned here, unlike Parse, whose server returns at most
    /// 100 rows by default.
    /// </summary>
    int limit = int.MaxValue;

    internal ParseQuery(string className)
    {
        this.className = className;
    }

    ParseQuery<T> Where(Func<ParseObject, bool> condition)
    {
        conditions.Add(condition);
        return this;
    }

    public ParseQuery<T> WhereEqualTo(string key, object value)
    {
        return Where(r => ParseServer.Same(r.Value(key), value));
    }

    public ParseQuery<T> WhereNotEqualTo(string key, object value)
    {
        return Where(r => !ParseServer.Same(r.Value(key), value));
    }

    public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value)
    {
        return Where(r => r.Value(key) != null && ParseServer.Compare(r.Value(key), value) >= 0);
    }

    public ParseQuery<T> OrderByDescending(string key)
    {
        orderKey = key;
        return this;
    }

    public ParseQuery<T> Limit(int count)
    {
        limit = count;
        return this;
    }

    IEnumerable<ParseObject> Matches()
    {
        return ParseServer.rows.Where(r => r.className == className && conditions.All(c => c(r)));
    }

    public Task<IEnumerable<T>> FindAsync()
    {
        return ParseServer.Call(() => {
            IEnumerable<ParseObject> found = Matches();
            if (orderKey != null) {
                found = found.OrderByDescending(r => r.Value(orderKey), Comparer<object>.Create(ParseServer.Compare));
            }
            return (IEnumerable<T>)found.Take(limit).Select(r => (T)r.Copy()).ToList();
        });
    }

    public Task<int> CountAsync()
    {
        return ParseServer.Call(() => Matches().Count());
    }
}

public class ParseUser : ParseObject
{
    public string Username { get; set; }
    public string Password { get; set; }
    static string DeviceFile { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "ParseCurrentUser"); } }

    public static ParseUser CurrentUser {
        // Each read builds a new user holding only the name, so two reads never give the same
        // object; the Parse SDK returns its one cached user.
        get { return File.Exists(DeviceFile) ? new ParseUser() { Username = File.ReadAllText(DeviceFile) } : null; }
        internal set {
            if (value == null) { File.Delete(DeviceFile); } else { File.WriteAllText(DeviceFile, value.Username); }
        }
    }

    public ParseUser() : base("_User") { }

    // Refused when the name is taken; else the new user is signed in.
    public Task SignUpAsync()
    {
        return ParseServer.Call(() => {
            // An empty name or password is accepted here, unlike the Parse SDK, which refuses to
            // sign up when either is empty.
            if (ParseServer.users.ContainsKey(Username)) {
                throw new ParseException("Account already exists for this username.");
            }
            ParseServer.users[Username] = Password;
            ParseServer.Save();
            CurrentUser = this;
            return true;
        });
    }

    public static Task<ParseUser> LogInAsync(string username, string password)
    {
        return ParseServer.Call(() => {
            string stored;
            if (!ParseServer.users.TryGetValue(username, out stored) || stored != password) {
                throw new ParseException("Invalid login parameters.");
            }
            CurrentUser = new ParseUser() { Username = username };
            return CurrentUser;
        });
    }
}
