using System.Collections.Generic;

/// <summary>
/// Splits the lines of a liner of type T into pages.
/// </summary>
public interface IBookPager<T> where T : IBookLiner {
    IEnumerable<PageOfText> paginate();
}
