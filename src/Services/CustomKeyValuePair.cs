namespace QUAVERIX.Services;

/// <summary>
/// A picker item: the key chosen and its localized text, which is what the item shows.
/// </summary>
public class CustomKeyValuePair<TKey, TValue>
{
    public CustomKeyValuePair(TKey key, TValue value)
    {
        Key = key;
        Value = value;
    }

    public TKey Key { get; }

    public TValue Value { get; set; }

    public override string ToString() => Value?.ToString() ?? Key?.ToString() ?? "";
}
