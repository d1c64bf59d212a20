using System.Collections;

/// <summary>
/// The end of the list acts as the top of a stack.
/// </summary>
public class XMLNodeList : ArrayList
{
    public XMLNodeList() : base() { }

    /**
     * Gets the last node in the node list
     * @return the last XMLNode or null
     */
    public XMLNode Pop()
    {
        XMLNode Result = null;
        // An empty list gives null instead of throwing.
        if (this.Count == 0)
        {
            return Result;
        }
        Result = (XMLNode)this[this.Count - 1];
        // Remove drops the first equal element, not necessarily the last.
        this.Remove(Result);
        return Result;
    }

    /**
     * Adds an XMLNode to the XMLNodeList
     * @param item the XMLNode to add
     * @return the number of nodes in the list.
     */
    public int Push(XMLNode item)
    {
        this.Add(item);
        return this.Count;
    }
}
