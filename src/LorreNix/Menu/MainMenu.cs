/*
 * Drives the main menu screen: software name, version, logo and a product identifier line, plus
 * menu entries each made of a button and a panel. Because it runs in edit mode, Update rewrites
 * the texts every frame in the editor too, so inspector edits and language changes show at once.
 * The name and the identifier prefix follow LocalizationManager.CurrentLanguage, which Language
 * sets in Awake. Menus live in three parallel lists that AddNewMenu, AddNewShortcuts and
 * RemoveMenu keep aligned index by index, and scene loading and quitting are exposed for buttons.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorreNix.Menu
{
    [Serializable]
    [ExecuteInEditMode]
    public class MainMenu : MonoBehaviour
    {
        [SerializeField]
        public Sprite softwareLogo;

        #region Software Informations

        [Header( "Links" )]
        [SerializeField]
        public Image sprite_logo;

        [SerializeField]
        public Text text_softwareName;

        [SerializeField]
        public Text text_softwareVersion;

        [SerializeField]
        public Text text_productUID;
        [SerializeField]
        public Transform content_button;

        [SerializeField]
        public Transform content_panel;

        [SerializeField]
        public GameObject template_button;

        [SerializeField]
        public GameObject template_panel;

        [SerializeField]
        public GameObject template_panelShotcuts;


        /// <summary>
        /// menus, menus_buttons and menus_panels are parallel: index i holds the name, button and
        /// panel of one menu.
        /// </summary>
        [SerializeField]
        List<string> menus;

        [SerializeField]
        List<GameObject> menus_buttons;

        [SerializeField]
        List<GameObject> menus_panels;

        [SerializeField]
        public string softwareNameEnglish = "Software Name";

        [SerializeField]
        public string softwareNameFrench = "Nom du Logiciel";

        [SerializeField]
        public string softwareVersion = "X.X.X";

        /// <summary>
        /// Changelog entries, one per software version.
        /// </summary>
        [SerializeField]
        public List<Log> changeLogs = new List<Log>();


        [SerializeField]
        public string productUID_static = "XXXXXXXXXXXXXX";

        [SerializeField]
        public string productUID_4 = "X{v1}{v2}{v3}";

        #endregion

        #region Functions

        // Start is called before the first frame update
        void Start( )
        {
            // Serialized lists can arrive null on a fresh component; these guards give Add and
            // IndexOf a list to work on.
            if ( menus == null )
            {
                menus = new List<string>( );
            }

            if ( menus_buttons == null )
            {
                menus_buttons = new List<GameObject>( );
            }

            if ( menus_panels == null )
            {
                menus_panels = new List<GameObject>( );
            }

            // Any language other than exactly "French" shows the English name.
            text_softwareName.text = LocalizationManager.CurrentLanguage == "French" ? softwareNameFrench : softwareNameEnglish;
            text_softwareVersion.text = "Version " + softwareVersion;
            sprite_logo.sprite = softwareLogo;
        }

        // Update is called once per frame
        void Update( )
        {
            text_softwareName.text = LocalizationManager.CurrentLanguage == "French" ? softwareNameFrench : softwareNameEnglish;
            text_softwareVersion.text = "Version " + softwareVersion;
            sprite_logo.sprite = softwareLogo;

            // The identifier line is rebuilt from scratch each frame, so the replacements below
            // always start from the unreplaced template.
            text_productUID.text = ( LocalizationManager.CurrentLanguage == "French" ? "IUD : " : "UDI : " ) + productUID_static + " - v" + softwareVersion;

            // Example: "2.3.1" splits into "2", "3", "1", and a static UID "AB{v1}{v2}{v3}"
            // becomes "UDI : AB231 - v2.3.1"; a version with fewer parts leaves the later
            // placeholders as written.
            string[] versions = softwareVersion.Split( '.' );

            if ( versions.Length > 0 ) text_productUID.text = text_productUID.text.Replace( "{v1}", versions[0] );
            if ( versions.Length > 1 ) text_productUID.text = text_productUID.text.Replace( "{v2}", versions[1] );
            if ( versions.Length > 2 ) text_productUID.text = text_productUID.text.Replace( "{v3}", versions[2] );

            // Turns a typed backslash-n pair into a real line break, so an inspector string can
            // span lines.
            text_productUID.text = text_productUID.text.Replace( "\\n", "\n" );
        }

        // Get all Menu
        public List<string> GetMenus( )
        {
            return menus;
        }

        // Add a new Menu to content
        public void AddNewMenu( string menu )
        {
            // The new button's first child must carry a Text component for the label.
            menus.Add( menu );

            GameObject button = Instantiate( template_button, content_button );
            GameObject panel = Instantiate( template_panel, content_panel );

            button.name = "Button_" + menu;
            panel.name = "Panel_" + menu;

            button.transform.GetChild( 0 ).GetComponent<Text>( ).text = menu;

            menus_buttons.Add( button );
            menus_panels.Add( panel );

        }

        /// <summary>
        /// Same as AddNewMenu, but the panel comes from the shortcuts template.
        /// </summary>
        public void AddNewShortcuts( string menu )
        {
            menus.Add( menu );

            GameObject button = Instantiate( template_button, content_button );
            GameObject panel = Instantiate( template_panelShotcuts, content_panel );

            button.name = "Button_" + menu;
            panel.name = "Panel_" + menu;

            button.transform.GetChild( 0 ).GetComponent<Text>( ).text = menu;

            menus_buttons.Add( button );
            menus_panels.Add( panel );

        }

        // Remove Menu from menus ,and instancied template button from content
        public void RemoveMenu( string menu )
        {
            // IndexOf finds the first entry with that name, so with duplicate names the
            // earliest-added menu goes.
            int index = menus.IndexOf( menu );

            // DestroyImmediate lets removal work while editing, where Destroy is not allowed.
            DestroyImmediate( menus_buttons[index] );
            DestroyImmediate( menus_panels[index] );

            menus.RemoveAt( index );
            menus_buttons.RemoveAt( index );
            menus_panels.RemoveAt( index );
        }

        public void StartButton( string sceneName )
        {
            // Single mode unloads the current scenes, this menu included.
            SceneManager.LoadScene( sceneName, LoadSceneMode.Single );
        }

        public void StartButton( int sceneIndex )
        {
            SceneManager.LoadScene( sceneIndex, LoadSceneMode.Single );
        }

        public void QuitButton( )
        {
            Application.Quit( );
        }

        #endregion

        [Serializable]
        public class Log
        {
            public string softwareVersion;
            public string informations;
        }
   }
}
