namespace Torritix.Client.Framework.Helper.Extensions;

public static class DictionaryExtensions
{
    /// <summary>
    /// Sets the key's value, adding the key when it is absent.
    /// </summary>
    public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
    {
        dictionary[key] = value;
    }

    /// <inheritdoc cref="AddOrUpdate{TKey, TValue}(IDictionary{TKey, TValue}, TKey, TValue)"/>
    public static void AddOrUpdate(this System.Collections.IDictionary dictionary, object key, object value)
    {
        dictionary[key] = value;
    }
}
