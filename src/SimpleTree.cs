using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A node with a value and child nodes; a value converts to a leaf node, so Children.Add takes
/// either. Trees of DictionaryEntry (name → text) are read by path with getTreeValue.
/// </summary>
public class SimpleTree<T>
{
	public T Value;
	public List<SimpleTree<T>> Children = new List<SimpleTree<T>>();

	public SimpleTree()
	{
	}

	public SimpleTree(T value)
	{
		Value = value;
	}

	public static implicit operator SimpleTree<T>(T value)
	{
		return new SimpleTree<T>(value);
	}

	/// <summary>
	/// Follows the names of a path like "a/b/c" from this node's children down and gives the last
	/// node's value as text; null when a name is missing or the value is null.
	/// </summary>
	public string getTreeValue(string path)
	{
		SimpleTree<T> node = this;
		foreach(string name in path.Split('/'))
		{
			node = node.Children.Find(child => child.Value is DictionaryEntry entry && (entry.Key as string) == name);
			if(node == null)
				return null;
		}
		object value = ((DictionaryEntry)(object)node.Value).Value;
		return value == null ? null : value.ToString();
	}
}
