/*
 * Language switch button that shows a flag for the current Settings.Language and lets the user
 * pick another language from a dialog. Click creates the dialog under the nearest parent Canvas
 * and subscribes to its four events. Picking a different language stores it in Settings, after
 * which SwitchLanguage closes the dialog, updates the flag and passes a locale code to
 * LanguageManager. Picking the current language, or cancelling, only closes the dialog.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SmartLocalization;



    public class SwitchLanguageButton : CommonBehaviour {

        /// <summary>
        /// Latest dialog opened by Click. CloseSelectDialog and SwitchLanguage read it, so they
        /// work only after a Click.
        /// </summary>
        private GameObject goSelectLanguageDialog;
        private Transform transformCanvas;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private GameObject selectLanguageDialogPrefab;
        public Sprite enFlag;
        public Sprite ruFlag;
        public Sprite cnFlag;

        void Start()
        {
            UpdateImage();
        }

        public void Click()
        {
            transformCanvas = GetComponentInParent<Canvas>().transform;
            // Each Click creates a fresh dialog and overwrites the field. SetAsLastSibling draws
            // it above the canvas's other children.
            goSelectLanguageDialog = Instantiate(selectLanguageDialogPrefab);
            goSelectLanguageDialog.transform.SetParent(transformCanvas,false);
            goSelectLanguageDialog.transform.SetAsLastSibling();
            SelectLanguage controller = goSelectLanguageDialog.GetComponent<SelectLanguage>();
            controller.OnRuClick += LanguageRu;
            controller.OnEnClick += LanguageEn;
            controller.OnCnClick += LanguageCn;
            controller.OnCancelClick += CloseSelectDialog;
        }

        void CloseSelectDialog()
        {
            SelectLanguage controller = goSelectLanguageDialog.GetComponent<SelectLanguage>();
            // Removes the four handlers added in Click before the object is destroyed.
            controller.OnRuClick -= LanguageRu;
            controller.OnEnClick -= LanguageEn;
            controller.OnCnClick -= LanguageCn;
            controller.OnCancelClick -= CloseSelectDialog;
            Destroy(controller.gameObject);
        }

        void LanguageRu()
        {
            if (Settings.Language != SystemLanguage.Russian)
            {
                Settings.Language = SystemLanguage.Russian;
                SwitchLanguage();
            } else {
                CloseSelectDialog();
            }
        }

        void LanguageEn()
        {
            if (Settings.Language != SystemLanguage.English)
            {
                Settings.Language = SystemLanguage.English;
                SwitchLanguage();
            } else {
                CloseSelectDialog();
            }
        }

        void LanguageCn()
        {
            // Any of the three Chinese values counts as already chosen, and a new choice is stored
            // as plain Chinese.
            if (
                (Settings.Language != SystemLanguage.Chinese)
                &&
                (Settings.Language != SystemLanguage.ChineseSimplified)
                &&
                (Settings.Language != SystemLanguage.ChineseTraditional)
            )
            {
                Settings.Language = SystemLanguage.Chinese;
                SwitchLanguage();
            } else {
                CloseSelectDialog();
            }
        }

        public void SwitchLanguage()
        {
            CloseSelectDialog();
            UpdateImage();
            // All three Chinese values map to "zh-CN", and every language other than Russian and
            // Chinese falls back to "en". UpdateImage uses the same grouping when it picks a flag.
            switch ( Settings.Language )
            {
                case    SystemLanguage.Russian: LanguageManager.Instance.ChangeLanguage("ru"); break;
                case    SystemLanguage.ChineseSimplified:
                case    SystemLanguage.ChineseTraditional:
                case    SystemLanguage.Chinese: 
                            LanguageManager.Instance.ChangeLanguage("zh-CN"); break;
                default:    LanguageManager.Instance.ChangeLanguage("en"); break;
            }
        }

        void UpdateImage()
        {
            switch ( Settings.Language )
            {
                case    SystemLanguage.Russian: _image.sprite = ruFlag; break;
                case    SystemLanguage.ChineseSimplified:
                case    SystemLanguage.ChineseTraditional:
                case    SystemLanguage.Chinese: 
                            _image.sprite = cnFlag; break;
                default:    _image.sprite = enFlag; break;
            }
        }
    }
