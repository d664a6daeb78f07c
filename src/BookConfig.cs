using UnityEngine;

/// <summary>
/// The book text of each language.
/// </summary>
[CreateAssetMenu(fileName = "Book Config", menuName = "Create Book Config", order = 1)]
public class BookConfig : ScriptableObject {
    public TextAsset bookTextRu;
    public TextAsset bookTextCn;
    public TextAsset bookTextEn;
}
