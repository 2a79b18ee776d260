/*
 * Keeps words in a prefix tree keyed by lower-cased characters. AddWord creates missing nodes
 * along a word's path from Root, and FindWordsWithPrefix follows a prefix's path, then gathers the
 * words below that node depth-first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trie
{
	public class Node
	{
		/// <summary>
		/// This holds the word in the case it was added with. A non-null value is what makes a node
		/// terminal.
		/// </summary>
		public string Word;	
		public string CustomData;
		
		public Dictionary<char, Node> edges = new Dictionary<char, Node>();

		public bool IsTerminal
		{
			get
			{
				return Word != null;
			}
		}
	}

	public Node Root = new Node();

	public Trie() {}

	public Trie(string[] words)
	{
		for(int i=0; i<words.Length; ++i)
		{
			AddWord(words[i]);
		}
	}

	/// <summary>
	/// An empty word stores nothing. Adding a word again in any case overwrites Word and CustomData
	/// on the same node, so adding "Cat" and then "cat" leaves "cat".
	/// </summary>
	public void AddWord(string word, string custom_data = "")
	{
		Node curr = Root;

		for (int i=0; i<word.Length; ++i)
		{
			Node outnode;
			char c = char.ToLower(word[i]);
			if (!curr.edges.TryGetValue(c, out outnode))
			{
				outnode = new Node();
				curr.edges.Add(c, outnode);
			}
			if(i + 1 == word.Length)
			{
				outnode.Word = word;
				outnode.CustomData = custom_data;
			}
			curr = outnode;
		}
	}

	/// <summary>
	/// An empty prefix returns every word. A prefix that leaves the tree returns an empty list.
	/// </summary>
	public List<KeyValuePair<string,string>> FindWordsWithPrefix(string prefix)
	{
		List<KeyValuePair<string,string>> ret = new List<KeyValuePair<string, string>>();
		Node curr = Root;

		for(int i=0; i<prefix.Length; i++)
		{
			Node outnode;
			char c = char.ToLower(prefix[i]);
			if(curr.edges.TryGetValue(c, out outnode))
			{
				curr = outnode;
			}
			else 
			{
				return ret;
			}
		}
		FindWordsFromNode(curr, ref ret);
		return ret;
	}
	
	private void FindWordsFromNode(Node node, ref List<KeyValuePair<string,string>> words)
	{
		if(node == null) return;
		if(node.IsTerminal)
		{
			words.Add(new KeyValuePair<string, string>(node.Word, node.CustomData));
		}
		foreach( var val in node.edges)
		{
			FindWordsFromNode(val.Value, ref words);
		}
	}
}
