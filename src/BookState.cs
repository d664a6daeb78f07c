/*
 * Serializable reading positions, one per book name.
 */
using System.Collections.Generic;

[System.Serializable]
public class BookState {
    public List<BookStateItem> items { get; set; }

    public BookState() {
        items = new List<BookStateItem>();
    }

    /// <summary>
    /// Linear search with ordinal, case-sensitive matching. A miss creates and appends a new entry,
    /// so this never returns null and never adds a duplicate name.
    /// </summary>
    public BookStateItem GetItemByName(string name) {
        foreach (var item in items) {
            if (item.name == name) return item;
        }
        BookStateItem result = new BookStateItem(name);
        items.Add(result);
        return result;
    }
}

[System.Serializable]
public class BookStateItem {
    public string name = string.Empty;
    public int currentPageNum = 1;
    public int currentPageOffset;

    public BookStateItem() {
        name = string.Empty;
        currentPageNum = 1;
        currentPageOffset = 0;
    }

    public BookStateItem(string name) {
        this.name = name;
        currentPageNum = 1;
        currentPageOffset = 0;
    }
}
