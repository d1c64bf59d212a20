using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// One news item of the feed.
/// </summary>
public class RSSItem
{
	public string title;
	public string link;
}

/// <summary>
/// Reads the studio's RSS feed into an XMLNode tree and keeps its items. A failed fetch leaves the
/// items of the last good read.
/// </summary>
public class RSSFeedReader
{
	private static RSSFeedReader instance;

	internal static RSSFeedReader Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new RSSFeedReader();
			}
			return instance;
		}
	}

	internal List<RSSItem> rssItems = new List<RSSItem>();

	private string szStream = string.Empty;

	internal void SetStream(string _szUrl)
	{
		szStream = _szUrl;
	}

	internal IEnumerator ReadFromStream()
	{
		WWW www = new WWW(szStream);
		yield return www;

		if(www.error != null)
		{
			Debug.Log("News feed not read: " + www.error);
			yield break;
		}

		XMLNode node = Parse(www.text);
		XMLNodeList items = node.GetNodeList("rss>0>channel>0>item");

		List<RSSItem> listItems = new List<RSSItem>();
		if(items != null)
		{
			foreach(XMLNode item in items)
			{
				RSSItem rssItem = new RSSItem();
				rssItem.title = item.GetValue("title>0>_text");
				rssItem.link = item.GetValue("link>0>_text");
				listItems.Add(rssItem);
			}
		}
		rssItems = listItems;
	}

	/// <summary>
	/// Each element becomes an XMLNode pushed on the XMLNodeList stored under its name in its
	/// parent. Its text is the string leaf "_text".
	/// </summary>
	internal static XMLNode Parse(string _szXml)
	{
		XMLNode root = new XMLNode();
		Stack<XMLNode> stackParents = new Stack<XMLNode>();
		XMLNode current = root;

		XmlReaderSettings settings = new XmlReaderSettings();
		settings.DtdProcessing = DtdProcessing.Ignore;
		using(XmlReader reader = XmlReader.Create(new StringReader(_szXml), settings))
		{
			while(reader.Read())
			{
				switch(reader.NodeType)
				{
				case XmlNodeType.Element:
					XMLNode child = new XMLNode();
					XMLNodeList list = current[reader.Name] as XMLNodeList;
					if(list == null)
					{
						list = new XMLNodeList();
						current[reader.Name] = list;
					}
					list.Push(child);
					if(!reader.IsEmptyElement)
					{
						stackParents.Push(current);
						current = child;
					}
					break;

				case XmlNodeType.Text:
				case XmlNodeType.CDATA:
					current["_text"] = (current["_text"] as string) + reader.Value;
					break;

				case XmlNodeType.EndElement:
					current = stackParents.Pop();
					break;
				}
			}
		}
		return root;
	}
}
