using System;  
using System.Collections;
using System.Xml.Serialization;

/// <summary>
/// Keys are child names. Values are a string leaf, a child XMLNode or an XMLNodeList.
/// </summary>
public class XMLNode : Hashtable {

    public XMLNode() : base() { }
  
	/**
	* @param path should be a path to a list of nodes where each node is seperated by ">"
	* @return if the last node is an ArrayList it will return an XMLNodeList, otherwise null
	*/
   public XMLNodeList GetNodeList(string path) 
   {
	   return GetObject(path) as XMLNodeList;
   }
   
   /**
    * @param path should be a path to a list of nodes where each node is seperated by ">"
	* @return if the last node is an XMLNode it will return an XMLNode, otherwise null
    */
   public XMLNode GetNode(string path) 
   {
	   return GetObject(path) as XMLNode;
   }

   /**
    * @param path should be a path to a list of nodes where each node is seperated by ">"
	* @return if the last node is leaf it will return a string. 
	* Will return null if the node does not exist or if the end of the path does not match a string object
    */
   public string GetValue(string path)
   {
	   return GetObject(path) as string;
   }
   
   /**
    * @param path should be a path to a list of nodes where each node is seperated by ">"
    * @return the XMLNode, XMLNodeList or leaf value found at the end of the path
    */
   private object GetObject(string path) 
   {
		// "a>0>b" looks up list "a", takes element 0, then reads "b" from it.
		string[] nodeTree = path.Split(new char[]{'>'});

		XMLNode node = this;
		XMLNodeList nodeList = null;
		bool isNodeList = false;
		object result;
		for(int i = 0; i < nodeTree.Length; i++) {
			if(isNodeList) {
				// Throws on a non-numeric or out-of-range index.
				node = (XMLNode) nodeList[Int32.Parse(nodeTree[i])];
				result = node;
				isNodeList = false;
			} else {
				result = node[nodeTree[i]];
				if(result is ArrayList) {
					// A plain ArrayList that is not an XMLNodeList throws here.
					nodeList = (XMLNodeList) result;
					isNodeList = true;
				} else {
					// Any non-list value, or null when missing, ends the walk and later segments
					// are ignored.
					return result;
				}

			}
		}
  
		if(isNodeList) {
			return nodeList;
		}
		return node;
   }
}
