/*
 * Tree node for one char, holding its occurrence count and a flat table of measured widths per
 * settings size, book size and style.
 */
using UnityEngine;
using System;

class Node {
    public char ch;
    public Node left;
    public Node right;

    // [sfs][bfs][style]
    readonly int[] width;

    int _sfs_count;
    int _bfs_count;
    int _fs_count;

    public int count = 1;

    public Node(char c) {
        _sfs_count = Enum.GetValues(typeof(SettingsFontSize)).Length;
        _bfs_count = Enum.GetValues(typeof(BookFontSize)).Length;
        _fs_count = Enum.GetValues(typeof(FontStyle)).Length;

        width = new int[_sfs_count * _bfs_count * _fs_count];

        ch = c;
    }

    /// <summary>
    /// Row-major index that needs enum values to run 0..count-1: sfs 1, size 2 and style 3, with 3
    /// book sizes and 4 styles, give 1*12 + 2*4 + 3 = 23.
    /// </summary>
    int _idx(SettingsFontSize sfs, BookFontSize size, FontStyle fs) {
        return (int)sfs * _bfs_count * _fs_count + (int)size * _fs_count + (int)fs;
    }

    internal int Measure(SettingsFontSize sfs, BookFontSize size, FontStyle fs) {
        int idx = _idx(sfs, size, fs);
        return width[idx];
    }

    public void SetWidth(SettingsFontSize sfs, BookFontSize size, FontStyle fs, int w) {
        int idx = _idx(sfs, size, fs);
        width[idx] = w;
    }
}
