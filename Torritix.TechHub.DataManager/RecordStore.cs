using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Torritix.Client.Framework.Common;
using Torritix.TechHub.Sdk.Common;
using Torritix.TechHub.Sdk.Common.Identifiers;

namespace Torritix.TechHub.DataManager;

/// <summary>
/// Where the data manager keeps its records across restarts: one SQLite table (DataManager.db in the given folder) of
/// JSON values by kind and key. A value of another type than declared carries its type, so abstract ones (statuses, transmitters,
/// transmission data, items) come back as what they were; a typed item is kept as its untyped twin, as items are read back from
/// storage.
/// </summary>
internal sealed class RecordStore : IDisposable
{
    private static readonly JsonSerializerSettings Settings = new()
    {
        TypeNameHandling = TypeNameHandling.Auto,
        SerializationBinder = new ItemBinder(),
        ContractResolver = new ConstructorResolver(),
        DateParseHandling = DateParseHandling.DateTimeOffset,
        Converters = { new VersionConverter() },
    };

    private readonly SqliteConnection _connection;
    private readonly ILog _log;

    public RecordStore(string folder, ILog log)
    {
        _log = log;
        Directory.CreateDirectory(folder);
        _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(folder, "DataManager.db"), Pooling = false }.ToString());
        _connection.Open();
        Execute("CREATE TABLE IF NOT EXISTS Records (Kind TEXT NOT NULL, Key TEXT NOT NULL, Value TEXT NOT NULL, PRIMARY KEY (Kind, Key))");
    }

    public void Put<T>(string kind, object key, T value) =>
        Execute("INSERT OR REPLACE INTO Records (Kind, Key, Value) VALUES ($kind, $key, $value)", kind, KeyOf(key), JsonConvert.SerializeObject(value, typeof(T), Settings));

    public void Delete(string kind, object key) => Execute("DELETE FROM Records WHERE Kind = $kind AND Key = $key", kind, KeyOf(key));

    /// <summary>
    /// The values of the kind, in the order they were last written; one that can't be read is logged and left out.
    /// </summary>
    public List<T> Read<T>(string kind)
    {
        var values = new List<T>();
        lock (_connection)
        {
            using var command = Command("SELECT Key, Value FROM Records WHERE Kind = $kind ORDER BY rowid", kind);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                try
                {
                    values.Add(JsonConvert.DeserializeObject<T>(reader.GetString(1), Settings));
                }
                catch (Exception e)
                {
                    _log.Warning(e, "Could not read the {0} record {1}", kind, reader.GetString(0));
                }
            }
        }

        return values;
    }

    public void Dispose() => _connection.Dispose();

    /// <summary>
    /// The key as text: the parts of a tuple joined by '|', identifiers in upper case as they compare without case.
    /// </summary>
    private static string KeyOf(object key) => key is ITuple tuple
        ? string.Join("|", Enumerable.Range(0, tuple.Length).Select(i => KeyOf(tuple[i])))
        : key is Identifier id ? id.Value.ToUpperInvariant() : Convert.ToString(key, CultureInfo.InvariantCulture);

    private void Execute(string sql, params string[] values)
    {
        lock (_connection)
        {
            using var command = Command(sql, values);
            command.ExecuteNonQuery();
        }
    }

    private SqliteCommand Command(string sql, params string[] values)
    {
        var command = _connection.CreateCommand();
        command.CommandText = sql;
        string[] names = ["$kind", "$key", "$value"];
        for (int i = 0; i < values.Length; i++)
        {
            command.Parameters.AddWithValue(names[i], values[i]);
        }

        return command;
    }

    /// <summary>
    /// Names a typed item (CollectionDatatypeItem&lt;T&gt;, ...) as its untyped twin, which reads back without the value's type.
    /// </summary>
    private sealed class ItemBinder : ISerializationBinder
    {
        private readonly DefaultSerializationBinder _binder = new();

        public Type BindToType(string assemblyName, string typeName) => _binder.BindToType(assemblyName, typeName);

        public void BindToName(Type serializedType, out string assemblyName, out string typeName) =>
            _binder.BindToName(serializedType.IsGenericType && typeof(IDatatypeItem).IsAssignableFrom(serializedType)
                ? serializedType.Assembly.GetType(serializedType.GetGenericTypeDefinition().FullName!.Split('`')[0])
                : serializedType, out assemblyName, out typeName);
    }

    /// <summary>
    /// Builds a type that has several public constructors and none marked for JSON (TransmissionConfiguration,
    /// AggregateTransmissionData) through the longest whose parameters all match its properties. A sequence is read back
    /// as the list that its declared type takes, whatever it was (an array, a lazy query), so it carries no type.
    /// </summary>
    private sealed class ConstructorResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
            {
                property.TypeNameHandling = TypeNameHandling.None;
            }

            return property;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            var constructor = objectType.GetConstructors() is { Length: > 1 } constructors && contract.DefaultCreator == null && contract.OverrideCreator == null
                ? constructors.Where(c => c.GetParameters().All(p => contract.Properties.GetClosestMatchProperty(p.Name)?.PropertyType == p.ParameterType))
                    .MaxBy(c => c.GetParameters().Length)
                : null;
            if (constructor != null)
            {
                contract.OverrideCreator = args => constructor.Invoke(args);
                foreach (var parameter in CreateConstructorParameters(constructor, contract.Properties))
                {
                    contract.CreatorParameters.Add(parameter);
                }
            }

            return contract;
        }
    }
}
