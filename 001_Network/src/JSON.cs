/*
 * Parses a JSON object string into nested Hashtables and ArrayLists in one pass over its
 * characters, storing every scalar value, numbers and booleans included, as a string. A stack
 * records the parent container at each opening brace or bracket, and each closing one pops it
 * back, using the popped container's type to decide whether later values are array items or keyed
 * entries. The first and last characters are skipped as the outer braces, so the input must be a
 * single object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Class for parsing JSON into hashtables and array lists.
/// </summary>
public class JSON:MonoBehaviour {

    public static Hashtable ParseJSON(string json) {
        Hashtable childTable = new Hashtable();
        // Holds the container to return to when the matching closing bracket or brace is reached.
        ArrayList stack = new ArrayList();
        ArrayList childArray = new ArrayList();
        char JSONQuote = '\"';
        bool inQuotes = false;
        // Lets an empty quoted string such as "" be stored, since its token text is empty.
        bool wasInQuote = false;
        string tokenStr = string.Empty;
        string tagName = string.Empty;
        bool onArray = false;

        // Starting at 1 and stopping before the last index leaves out the outer braces. The value
        // still pending before the final brace is stored after the loop.
        for (int c = 1; c < json.Length - 1; c++) {
            char chr = json[c];
            if (chr == JSONQuote) {
                if (inQuotes) {
                    inQuotes = false;
                    wasInQuote = true;
                } else {
                    inQuotes = true;
                    tokenStr = string.Empty;
                }
            } else if (inQuotes)
                tokenStr += chr;
            else if (chr == '{') {
                if (onArray) {
                    childTable = new Hashtable();
                    childArray.Add(childTable);
                    stack.Add(childArray);
                    onArray = false;
                } else {
                    // A keyed object is created under the pending key, the parent table is pushed,
                    // and the new table becomes current.
                    childTable[tagName] = new Hashtable();
                    stack.Add(childTable);
                    childTable = (Hashtable)childTable[tagName];
                    tagName = string.Empty;
                }
            } else if (chr == '[') {
                if (onArray) {
                    childArray.Add(new ArrayList());
                    stack.Add(childArray);
                    childArray = (ArrayList)childArray[childArray.Count - 1];
                } else {
                    // A keyed array is stored in the current table under the pending key. The
                    // table is pushed so that the closing bracket returns to it.
                    childArray = new ArrayList();
                    stack.Add(childTable);
                    childTable[tagName] = childArray;
                    tagName = string.Empty;
                }
                onArray = true;
            } else if (chr == ']' || chr == '}') {
                if (wasInQuote || tokenStr.Trim().Length > 0) {
                    if (onArray)
                        childArray.Add(tokenStr);
                    else {
                        childTable[tagName] = tokenStr;
                        tagName = string.Empty;
                    }
                    wasInQuote = false;
                    tokenStr = string.Empty;
                }
                // Popping the parent and checking its type restores whether following values are
                // array items or keyed entries.
                object o = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                if (o as Hashtable != null) {
                    childTable = (Hashtable)o;
                    onArray = false;
                } else {
                    childArray = (ArrayList)o;
                    onArray = true;
                }
            } else if (chr == ':') {
                tagName = tokenStr;
                wasInQuote = false;
                tokenStr = string.Empty;
            } else if (chr == ',') {
                if (wasInQuote || tokenStr.Trim().Length > 0) {
                    if (onArray)
                        childArray.Add(tokenStr);
                    else {
                        childTable[tagName] = tokenStr;
                        tagName = string.Empty;
                    }
                    wasInQuote = false;
                    tokenStr = string.Empty;
                }
            } else {
                // Unquoted text such as numbers or true collects here, and any spaces before the
                // next delimiter stay in the stored value.
                tokenStr += chr;
            }
        }
        if (wasInQuote || tokenStr.Trim().Length > 0) {
            if (onArray)
                childArray.Add(tokenStr);
            else {
                childTable[tagName] = tokenStr;
                tagName = string.Empty;
            }
            wasInQuote = false;
        }
        // Example: {"a":"1","b":[2,3]} returns a table where a is "1" and b is an ArrayList
        // holding "2" and "3".
        return childTable;
    }
}
