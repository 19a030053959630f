/*
 * Works as a tab bar: its child UI_Buttons are paired by position with the children of a content
 * object, and PressButton shows one button and panel pair as active while deactivating the rest.
 * Update polls each button's click flag and passes that button's index to PressButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorreNix.Menu { 
    [ExecuteInEditMode]
    public class UI_LeftPanel : MonoBehaviour
    {
        public GameObject content;
        public int startPanel;

        private List<UI_Button> _buttons = new List<UI_Button>();
        private List<GameObject> _panels = new List<GameObject>();

        // Use this for initialization
        void Start( )
        {
            // Get Buttons
            for ( int i = 0; i < this.transform.childCount; i++ )
            {
                // Every child is taken as a button; position i here pairs with panel i.
                _buttons.Add( this.transform.GetChild( i ).GetComponent<UI_Button>( ) );
            }

            if (content == null)
            {
                // Without an assigned content, the third child of this object's parent is used.
                content = this.transform.parent.GetChild( 2 ).gameObject;
            }

            // Get panels
            if ( content != null )
            {
                for ( int i = 0; i < content.transform.childCount; i++ )
                {
                    _panels.Add( content.transform.GetChild( i ).gameObject );
                }
            }

            // Shows the start tab once both lists are built.
            PressButton( startPanel );
        }

        // Update is called once per frame
        void Update( )
        {
            foreach(UI_Button o in _buttons)
            {
                if(o.GetClick())
                {
                    o.ResetClick();
                    // Reset first so the same click isn't handled again next frame.
                    PressButton( _buttons.IndexOf(o) );
                }
            }
        }

        public void PressButton(int index)
        {
            // The index is checked only against the panel count; the button list needs at least as
            // many entries.
            if ( _panels != null && index < _panels.Count )
            {
                foreach ( GameObject o in _panels )
                {
                    o.SetActive( false );
                }

                foreach ( UI_Button o in _buttons )
                {
                    o.setActive( false );
                }

                _panels[index].SetActive( true );
                _buttons[index].setActive( true );
            }
        }
    }
}
