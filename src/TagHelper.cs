using System;

/// <summary>
/// Holds layout properties for a markup tag: line break, indent and top margin.
/// </summary>
public class TagHelper
{
    public String name;
    public bool breakLine;
    /// <summary>
    /// Для текста, в котором будет отступ
    /// </summary>
    public bool indentLine;
    /// <summary>
    /// Отступ от предыдущего элемента 
    /// </summary>
    public float marginTop;
}
