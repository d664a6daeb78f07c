/*
 * Keeps a UI Text showing the localization library's value for localizedKey. It sets the text once
 * at Start and again on each language change event, unsubscribing when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        private Text textObject;
        
        public string localizedKey = "INSERT_KEY_HERE";
        
        private void Start()
        {
            textObject = GetComponent<Text>();

            // Subscribe to the change language event
            LanguageManager languageManager = LanguageManager.Instance;
            // Subscribing before the first manual update means later language switches also
            // refresh the text.
            languageManager.OnChangeLanguage += OnChangeLanguage;
            
            OnChangeLanguage(languageManager);
        }

        private void OnDestroy()
        {
            // Checked first so no unsubscribe is attempted when no manager exists.
            if (LanguageManager.HasInstance)
            {
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
            }
        }

        private void OnChangeLanguage(LanguageManager languageManager)
        {
            // Reads through LanguageManager.Instance rather than the manager passed in.
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
        }
    }
}
