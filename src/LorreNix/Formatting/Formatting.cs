/*
 * Scales UI Text font sizes to the screen. FormatManager, kept as one shared static instance,
 * holds a list of formats (size and style) and a reference resolution. TextAutoFormatting reads a
 * format by index from that instance, while TextManualFormatting applies the same scaling from its
 * own base size and resolution without the manager. Both set the Text's best-fit maximum. All
 * three run in edit mode, so their Update logic also runs in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.Formatting
{
    /// <summary>
    /// Serializable so the format list can be edited in the inspector. A fresh Format is the
    /// fallback, with size 14 and the default font style.
    /// </summary>
    [System.Serializable]
    public class Format
    {
        public string formatName = string.Empty;
        public int fontSize = 14;
        public FontStyle fontStyle;
    }

    /// <summary>
    /// Manager de formattage
    /// </summary>
    [ExecuteInEditMode]
    public class FormatManager : MonoBehaviour
        {
            public bool dontDestroyOnLoad;

            public static FormatManager instance = null;
            public Vector2 baseRatio = new Vector2(1920, 1080);

            public List<Format> formatTypes = new List<Format>();

            private void Awake()
            {
                //Peut être transmis à un autre scène
                if (dontDestroyOnLoad)
                {
                    DontDestroyOnLoad(this);
                }

                if (instance == null)
                {
                    instance = this;
                }
                else
                {
                    // Only this component is destroyed; its GameObject stays.
                    Destroy(this);
                }
            }

            private void Update()
            {
                // Reruns the registration from Update whenever the static instance is empty, so a
                // manager still becomes the instance while running in edit mode.
                if (instance == null)
                {
                    Awake();
                }

                //en cas d'oublie de nom
                for (int i = 0; i < formatTypes.Count; i++)
                {
                    if (formatTypes[i].formatName == string.Empty)
                    {
                        // An empty name becomes "Format_" plus its index; for example, the third
                        // entry becomes "Format_2".
                        formatTypes[i].formatName = "Format_" + i;
                    }
                }
            }

            public bool isFormatCreated(int formatIndex)
            {
                return formatIndex >= 0 && formatIndex < formatTypes.Count;
            }

            /// <summary>
            /// Retourne le format demander ou un Format par défault
            /// </summary>
            /// <param name="formatIndex"></param>
            /// <returns></returns>
            public Format GetFormat(int formatIndex)
            {
                if (!isFormatCreated(formatIndex))
                {
                    // A new default object is built on each call, so changes to it never reach
                    // formatTypes.
                    return new Format();
                }
                else
                {
                    return formatTypes[formatIndex];
                }
            }

            /// <summary>
            /// Retourn la taille défini pour un format ou 14 par defaut
            /// </summary>
            /// <param name="formatIndex"></param>
            /// <returns></returns>
            public int GetFontSize(int formatIndex)
            {
                return GetFormat(formatIndex).fontSize;
            }

            /// <summary>
            /// Retourne le style du format demander (bold, italic, normal) ou retourne un format de style normal
            /// </summary>
            /// <param name="formatIndex"></param>
            /// <returns></returns>
            public FontStyle GetFontStyle(int formatIndex)
            {
                return GetFormat(formatIndex).fontStyle;
            }

            /// <summary>
            /// retourne le ratio minimum de l'unity screen size et le du format.
            /// </summary>
            /// <returns></returns>
            public float GetRatio()
            {
                // Reads baseRatio from the shared instance, not from this object. Example: a
                // 960x1080 screen against 1920x1080 gives 0.5 and 1.0, so the ratio is 0.5 and
                // text follows the narrower axis.
                float widthRatio = Screen.width / instance.baseRatio.x;
                float heightRatio = Screen.height / instance.baseRatio.y;
                float ratio = Mathf.Min(widthRatio, heightRatio);

                return ratio;
            }
        }

    [ExecuteInEditMode]
    public class TextAutoFormatting : MonoBehaviour
    {
            [SerializeField]
            public int formatIndex = 0;

        /// <summary>
        /// Holds the last valid index and starts at 0, so an out-of-range formatIndex keeps the
        /// previous valid format.
        /// </summary>
        private int old_formatIndex = 0;

        private UnityEngine.UI.Text _text = null;

            private void Start()
            {
                // Applies the formatting before the first frame is drawn.
                Update();
            }

            private void Update()
            {
                if (_text == null)
                {
                    _text = GetComponent<UnityEngine.UI.Text>();
                }

                if (_text != null)
                {
                    if (FormatManager.instance)
                    {
                        if (formatIndex >= 0 && formatIndex < FormatManager.instance.formatTypes.Count)
                        {
                            old_formatIndex = formatIndex;
                        }
                        // Floors the scaled size and keeps it at least 1; for example, 14 * 0.5
                        // gives 7. With no formats defined, index 0 falls back to the default size
                        // of 14.
                        int _maxSize = Mathf.Max(1, Mathf.FloorToInt(FormatManager.instance.GetFontSize(old_formatIndex) * FormatManager.instance.GetRatio()));

                        // Best fit is forced on, so the text shrinks from this maximum down to 1
                        // as needed.
                        _text.resizeTextForBestFit = true;
                        _text.resizeTextMinSize = 1;
                        _text.resizeTextMaxSize = _maxSize;
                        _text.fontStyle = FormatManager.instance.GetFontStyle(old_formatIndex);
                }
                
                }
            }
        }

    [ExecuteInEditMode]
    public class TextManualFormatting : MonoBehaviour
    {
        private UnityEngine.UI.Text _text = null;

        /// <summary>
        /// -1 means unset. The first time a Text is found, it is replaced by the text's best-fit
        /// maximum if best fit is on, otherwise by its font size.
        /// </summary>
        public int baseFontSize = -1;
        public Vector2 baseRatio = new Vector2(1920, 1080);

        private void Start()
        {
            Update();
        }

        private void Update()
        {
            if (_text == null)
            {
                _text = GetComponent<UnityEngine.UI.Text>();

                if (_text != null && baseFontSize == -1)
                {
                    baseFontSize = _text.resizeTextForBestFit ? _text.resizeTextMaxSize : _text.fontSize;
                }
            }

            if (_text != null)
            {
                float widthRatio = Screen.width / baseRatio.x;
                float heightRatio = Screen.height / baseRatio.y;
                float _ratio = Mathf.Min(widthRatio, heightRatio);
                // Uses this component's own baseRatio. For example, a base of 30 on a 3840x2160
                // screen gives a ratio of 2 and a maximum size of 60.
                int _maxSize = Mathf.Max(1, Mathf.FloorToInt(baseFontSize * _ratio));

                _text.resizeTextForBestFit = true;
                _text.resizeTextMinSize = 1;
                _text.resizeTextMaxSize = _maxSize;
            }
        }
    }
}
