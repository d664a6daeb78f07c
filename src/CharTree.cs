/*
 * Counts the characters of the book text in an unbalanced binary search tree keyed by char,
 * folding every char at or above ChineseRangeStart into one node. Rebuild reinserts the nodes by
 * falling count, so frequent chars sit near the root and Search reaches them in fewer steps. The
 * nodes then carry the per-size widths that FontConfig measures.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class CharTree {
    public List<Node> allNodes = new List<Node>();
    public string allChars = string.Empty;
    Node root = null;

    public CharTree() {

    }

    /// <summary>
    /// Every created node is appended to allChars and allNodes; Rebuild starts them anew.
    /// </summary>
    Node CreateNode(char c) {
        Node node = new Node(c);
        allChars += c;
        allNodes.Add(node);

        return node;
    }

    /// <summary>
    /// Example: counts a 5, b 9, c 2 reinsert as b at the root, a to its left and c to its right;
    /// the old counts are copied back because new nodes start at 1.
    /// </summary>
    public void Rebuild() {
        // Taken once, so the nodes that Add creates below replace the old ones.
        var sortedNodes = allNodes.OrderByDescending(x => x.count).ToList();

        root = null;
        allNodes.Clear();
        foreach (var node in sortedNodes) {
            this.Add(node.ch);
            Search(node.ch).count = node.count;
        }

        var chars = sortedNodes.Select(x => x.ch).ToArray();
        allChars = new string(chars);
    }

    public void Add(char c) {
        if (c >= FontConfig.ChineseRangeStart) {
            c = FontConfig.Chinese; // optimize tree
        }
        Node n = root;

        if (n == null) {
            root = CreateNode(c);
        } else {
            while (n != null) {
                if (n.ch == c) {
                    n.count++;
                    break;
                } else {
                    if (c < n.ch) {
                        if (n.left == null) {
                            n.left = CreateNode(c);
                            break;
                        } else {
                            n = n.left;
                        }
                    } else {
                        if (n.right == null) {
                            n.right = CreateNode(c);
                            break;
                        }
                        n = n.right;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the char is absent; unlike Add it does not fold chars at or above
    /// ChineseRangeStart, so callers must do that.
    /// </summary>
    public Node Search(char c) {
        Node n = root;
        while (n != null) {
            if (n.ch == c) {
                break;
            } else {
                n = c < n.ch ? n.left : n.right;
            }
        }

        return n;
    }

    public void SetWidth(char c, SettingsFontSize sfs, BookFontSize size, FontStyle fs, int w) {
        Node node = Search(c);
        if (node != null) {
            node.SetWidth(sfs, size, fs, w);
        }
    }
}
