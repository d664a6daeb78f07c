using UnityEngine;

/// <summary>
/// What PageRenderer draws a page into.
/// </summary>
public interface IBookPageRenderer {
    void AlignVertical(int filledHeight, int freeSpace, int w, int h, bool verticalAlignCenter, int pageNum, int firstLineHeight);
    void RenderText(string str, FontStyle style, int fontSize, int x, int y);
    void RenderImage(BookImage bi, int offsetY, int w, int h, int space);
    void Draw();
}
