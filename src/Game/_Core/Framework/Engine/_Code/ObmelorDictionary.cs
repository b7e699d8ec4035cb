/*
 * A Dictionary that can also be built as a copy of another and can add a KeyValuePair directly.
 */
using System.Collections.Generic;

public class ObmelorDictionary<K, V> : Dictionary<K, V>
{
	public ObmelorDictionary() {}
	public ObmelorDictionary(IDictionary<K, V> source) : base(source) {}
	public void Add(KeyValuePair<K, V> p) => Add(p.Key, p.Value);
}
