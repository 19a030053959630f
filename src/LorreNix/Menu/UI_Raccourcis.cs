/*
 * Pages through the children of content one at a time, like a carousel. Previous and Next only
 * move currentIndex; Update reapplies the state every frame, hiding all panels, showing the
 * current one, and hiding the left arrow on the first page and the right arrow on the last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.Menu
{
    public class UI_Raccourcis : MonoBehaviour {

        public GameObject content;

        public GameObject leftArrow;
        public GameObject rightArrow;

        private int currentIndex = 0;

        private List<GameObject> _panels = new List<GameObject>();

    	// Use this for initialization
    	void Start () {
            if ( content != null )
            {
                for ( int i = 0; i < content.transform.childCount; i++ )
                {
                    _panels.Add( content.transform.GetChild( i ).gameObject );
                }
            }

            if ( _panels != null )
            {
                // With a single panel both arrows are hidden.
                leftArrow.SetActive( currentIndex != 0 );
                rightArrow.SetActive( currentIndex != _panels.Count - 1 );

                foreach ( GameObject o in _panels )
                {
                    o.SetActive( false );
                }

                _panels[currentIndex].SetActive( true );
            }
        }
    	
    	// Update is called once per frame
    	void Update () {
            if ( _panels != null )
            {
                leftArrow.SetActive( currentIndex != 0 );
                rightArrow.SetActive( currentIndex != _panels.Count - 1 );

                foreach ( GameObject o in _panels )
                {
                    o.SetActive( false );
                }

                _panels[currentIndex].SetActive( true );
            }
        }

        public void Previous()
        {
            if ( _panels != null )
            {
                // Clamp keeps the index within the pages: at index 0 Previous stays 0, and with 3
                // pages Next from 2 gives Clamp(3, 0, 2) = 2.
                currentIndex = Mathf.Clamp( currentIndex - 1, 0, _panels.Count - 1 );
            }
        }

        public void Next()
        {
            if ( _panels != null )
            {
                currentIndex = Mathf.Clamp( currentIndex + 1, 0, _panels.Count - 1 );
            }
        }
    }
}
