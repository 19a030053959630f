/*
 * Holds the developer option flags and shares one instance of itself. Each Is...Enabled query
 * returns true only when the master developerOptionsEnabled flag and its own flag are both set.
 * Instance first searches the loaded scenes for an existing component and, if there is none,
 * builds a new GameObject carrying one. Awake replaces the stored reference with whichever
 * instance wakes.
 */
using UnityEngine;
using UnityEngine.UI;

// This class is used to set and apply the developer options during MAIN_MENU scene

namespace LorreNix.PlatformPackage
{
    public class GlobalSettings : MonoBehaviour
    {
        public bool developerOptionsEnabled; // Developer options button check
        public bool developerOption_GraphicsEnabled; // GraphicsEnabled check
	public bool developerOption_PortStatesEnabled; // PortStatesEnabled check
        // GraphicsEnabled
        public bool IsGraphicsEnabled()
        {
            return developerOptionsEnabled && developerOption_GraphicsEnabled;
        }

        public bool IsPortStatesEnabled()
        {
            return developerOptionsEnabled && developerOption_PortStatesEnabled;
        }

        // Singleton Access on first call
        private static GlobalSettings instance = null;
        public static GlobalSettings Instance
        {
            get
            {
                // ReferenceEquals checks the raw reference, so Unity's overloaded null test for
                // destroyed objects is not applied here.
                if (ReferenceEquals(instance, null))
                {
                    instance = FindObjectOfType<GlobalSettings>();
                    if (ReferenceEquals(instance, null))
                        instance = Instantiate<GlobalSettings>();
                }

                return instance;
            }
            set { instance = value; }
        }

        /// <summary>
        /// Creates an empty GameObject named "Generated_" plus the full type name, parented under
        /// the given transform (scene root when null), and returns the component added to it.
        /// </summary>
        private static T Instantiate<T>(Transform parent = null) where T : Component
        {
            GameObject generatedClass = new GameObject();
            generatedClass.name = "Generated_" + typeof(T).ToString();
            generatedClass.transform.SetParent(parent);
            return generatedClass.AddComponent<T>();
        }

        private void Awake()
        {
            instance = this;
        }
    }
}
