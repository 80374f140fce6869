/*
 * Holds a parsed XML node as a Hashtable and looks up values by paths whose segments are separated
 * by '>'. A segment that follows one resolving to an XMLNodeList is read as an index into that
 * list. A key that does not hold a list ends the walk, its value is returned, and a message is
 * logged if segments remain. Example: "items>0>name" reads the list under items, takes its first
 * node, then returns that node's name.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Lightweight representative of an XML node.
/// </summary>
public class XMLNode:Hashtable {

    public XMLNode() {
    }

    public XMLNodeList GetNodeList(string path) {
        return (XMLNodeList)GetObject(path);
    }

    public XMLNode GetNode(string path) {
        return (XMLNode)GetObject(path);
    }

    /// <summary>
    /// Returns null when the path ends on a node or a list; GetNode and GetNodeList cast instead
    /// and throw on a mismatch.
    /// </summary>
    public string GetValue(string path) {
        return GetObject(path) as string;
    }

    private object GetObject(string path) {
        string[] pathArr = path.Split('>');
        XMLNode xNode = this;
        XMLNodeList xNodeList = null;
        bool isArray = false;

        for (int index = 0; index < pathArr.Length; ++index) {
            object o;
            if (isArray) {
                o = xNode = (XMLNode)xNodeList[int.Parse(pathArr[index])];
                isArray = false;
            } else {
                o = xNode[pathArr[index]];
                if (o is ArrayList) {
                    xNodeList = (XMLNodeList)o;
                    isArray = true;
                } else {
                    if (index != pathArr.Length - 1) {
                        string seraches = string.Empty;
                        for (int q = 0; q <= index; ++q) {
                            seraches += ">" + pathArr[q];
                        }
                        Print.Log("xml path search truncated. Wanted: " + path + " got: " + seraches);
                    }
                    return o;
                }
            }
        }

        if (isArray)
            return xNodeList;
        return xNode;
    }
}

public class XMLNodeList:ArrayList {
    public XMLNodeList() {
    }
}
