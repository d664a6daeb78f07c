/*
 * Gives lookup of image settings by source name from a serialized list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ImageConfigItem {
    public string source;
    public float aspect;
    public bool magnifier;
    [Range(0f, 1f)] public float ratio = 1f;
}

[CreateAssetMenu(fileName = "Images Config", menuName = "Create Images Config", order = 3)]
public class ImagesConfig : ScriptableObject {
    [SerializeField]
    ImageConfigItem[] images;

    Dictionary<string, ImageConfigItem> _d;

    /// <summary>
    /// Built from the array on first access only, so later array changes are not seen; Add throws
    /// if two entries share a source.
    /// </summary>
    public Dictionary<string, ImageConfigItem> items {
        get {
            if (_d == null) {
                _d = new Dictionary<string, ImageConfigItem>();

                foreach (var i in this.images) {
                    _d.Add(i.source, i);
                }
            }

            return _d;
        }
    }
}
