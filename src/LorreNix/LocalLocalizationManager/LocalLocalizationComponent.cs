/*
 * Sets a UI Text to a French or English string stored on the component, chosen from the current I2
 * language. Start applies it once, and Localize can be called again later.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.LocalLocalizationManager
{
    public class LocalLocalizationComponent : MonoBehaviour
    {
        public Text text;

        public string Key;

        public string EN;
        public string FR;

        private void Start()
        {
            Localize();
        }

        public void Localize()
        {
            if (text == null)
            {
                text = GetComponent<Text>();
            }

            if (text != null)
            {
                if(Key == string.Empty)
                {
                    // An empty Key takes the Text's current content. The key is only checked for
                    // emptiness and is never looked up.
                    Key = text.text;
                }
                if (Key == string.Empty || FR == string.Empty || EN == string.Empty)
                {
                    Debug.LogWarning("Localization not set for key " + Key + " at gameObject : " + this.gameObject.name, this.gameObject);
                }


                if (Key != string.Empty)
                {
                    // Uses a substring test, so any language name containing "French" selects FR
                    // and everything else gets EN.
                    if (LocalizationManager.CurrentLanguage.Contains("French"))
                    {
                        Debug.Log("Set Language : French -> " + FR);

                        text.text = FR;
                    }
                    else
                    {
                        Debug.Log("Set Language : " + LocalizationManager.CurrentLanguage + "EN");
                        text.text = EN;
                    }
                }
            }
        }
    }
}
