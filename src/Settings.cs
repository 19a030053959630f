/*
 * Loads settings.cfg, beside the data folder, into a string dictionary once and serves typed
 * lookups through static methods. Awake keeps the first instance as a singleton that survives
 * scene loads and destroys later copies; the static getters read through instance, so they work
 * only after that Awake has run.
 */
using System.Collections.Generic;
using System;
using System.IO;

using UnityEngine;

public class Settings : MonoBehaviour {

    #region Singleton
    public static Settings instance = null;

    void Awake()
    {
        if ( instance == null || instance == this )
        {
            instance = this;
            Load( );

            // Moved to the root because DontDestroyOnLoad applies only to root objects.
            transform.SetParent( null );

        }
        else
        {
            Destroy( this.gameObject );
        }

        DontDestroyOnLoad( this.gameObject );
    }
    #endregion



    public Color debugColor = new Color(0.5f, 0.5f, 0.5f);
    public Dictionary<string, string> settings = new Dictionary<string, string>();

    void Load()
    {
        string debugPrefixe = "<color=#" + ColorUtility.ToHtmlStringRGB(debugColor) + "><b>[Settings]</b></color> ";

        string SETTINGS_PATH = Application.dataPath + "/../" + "settings.cfg";
        Debug.Log(debugPrefixe + "Load settings");

        if (File.Exists(SETTINGS_PATH)) {

            using (StreamReader sr = new StreamReader(SETTINGS_PATH))
            {
                string line = string.Empty;
                while ((line = sr.ReadLine()) != null)
                {
                    // Exactly one '=' is accepted: "a=1" gives key a, "url=x=y" splits into three
                    // parts and is rejected, and "k=" stores an empty value.
                    string[] splited = line.Split('=');
                    if(line.Length > 0 && splited.Length == 2 && splited[0] != string.Empty)
                    {
                        string key = splited[0];
                        string val = splited[1];

                        // A repeated key is overwritten, so the last line wins.
                        if(settings.ContainsKey(key))
                        {
                            Debug.Log( debugPrefixe + "Warning : Already set setting " + key + "!" );
                            settings[key]= val;
                        }
                        else
                        {
                            Debug.Log( debugPrefixe + "New parameter : " + key + " = " + val);
                            settings.Add( key, val );
                        }

                    }else
                    {
                        Debug.Log( debugPrefixe + "Can't read line : " + line );
                    }
                }

                return;
            }
        }
        else
        {
            Debug.Log( debugPrefixe + "Create file at : " + SETTINGS_PATH );
            // A missing file is created empty, leaving the dictionary empty.
            File.Create( SETTINGS_PATH ).Dispose( );
            return;
        }
    }

	public static bool Exists( string key )
	{
		return instance.settings.ContainsKey( key );
	}

	public static string GetString(string key)
	{
		// Lookup is exact and case-sensitive; a missing key raises ArgumentException with the key
		// as the parameter name.
		if (!Exists( key )) throw new System.ArgumentException( "Parameter doesn't exist", key );

		return instance.settings[key];
	}

	public static bool GetBool(string key)
	{
		if (!Exists( key )) throw new System.ArgumentException( "Parameter doesn't exist", key );

        try
		{
			// bool.Parse accepts "true" or "false" in any letter case, with surrounding
			// whitespace.
			return bool.Parse( instance.settings[key] );
		}catch(Exception)
		{
			throw new FormatException( "Can't parse argument to bool" );
		}
	}

	public static int GetInt(string key)
	{
		if (!Exists( key )) throw new System.ArgumentException( "Parameter doesn't exist", key );

        try
		{
			// int.Parse uses the current culture.
			return int.Parse( instance.settings[key] );
		}catch(Exception)
		{
			throw new FormatException( "Can't parse argument to int" );
		}
	}

	public static float GetFloat(string key)
	{
		if (!Exists( key )) throw new ArgumentException( "Parameter doesn't exist", key );

        try
		{
			// Invariant culture, so "0.5" parses the same under every locale.
			return float.Parse( instance.settings[key], System.Globalization.CultureInfo.InvariantCulture );
		}catch(Exception)
		{
			throw new FormatException( "Can't parse argument to float" );
		}
	}
}
