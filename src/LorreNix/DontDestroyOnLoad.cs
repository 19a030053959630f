/*
 * Keeps a GameObject alive across scene loads. The static field records the first instance, and
 * any later instance destroys its own GameObject.
 */
using UnityEngine;

namespace LorreNix
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        private static DontDestroyOnLoad _thisInstance = null;

        void Awake()
        {
            if (_thisInstance == null)
            {
                _thisInstance = this;
            }
            else
            {
                Destroy(gameObject);
            }

            DontDestroyOnLoad(gameObject);
        }
    }
}
