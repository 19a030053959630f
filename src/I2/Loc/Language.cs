/*
 * Picks the UI language at startup and hands it to the I2 localization manager. Awake builds a
 * coloured log prefix, then calls GetLanguageFromGP, which follows a chain of files: gp.lock
 * beside the data folder names a directory, whose GPData.path names a folder holding an encrypted
 * Settings.json. GetLanguageFromGPDATA reads that file and passes it through Decrypt, returning
 * "French" when the plaintext contains that word and the default otherwise. A missing or empty
 * step falls back either to a fixed per-user folder or straight to the default language.
 */
using I2.Loc;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public class Language : MonoBehaviour
    {
        /// <summary>
        /// Colour of the log tag; Awake converts it to a hex RGB string.
        /// </summary>
        public Color debugColor = new Color(0.75f, 1f, 0 );
        /// <summary>
        /// Password from which Decrypt derives the AES key and IV.
        /// </summary>
        public static string _KeySalt = "KEY_SALT_PLACEHOLDER";
        private string debugPrefixe = string.Empty;

        private void Awake( )
        {
            debugPrefixe = "<color=#" + ColorUtility.ToHtmlStringRGB( debugColor ) + "><b>[LANGUAGE]</b></color> ";

            // Set in Awake so components that read CurrentLanguage in their Start, such as
            // MainMenu, see the chosen value.
            LocalizationManager.CurrentLanguage = GetLanguageFromGP( );
            Debug.Log( debugPrefixe + "Set current language to : " + LocalizationManager.CurrentLanguage );

        }

        private string GetLanguageFromGP( string defaultLanguage = "English" )
        {

            // gp.lock is looked for in the parent of the data folder, next to the build.
            string GPLOCK_PATH = Application.dataPath + "/../" + "gp.lock";

            // If file does not exist
            if ( !File.Exists( GPLOCK_PATH ) )
            {
                Debug.Log( debugPrefixe + "Can't find file : " + GPLOCK_PATH + " -> Program started without GP" );
                // Without gp.lock the per-user fallback folder is not tried; the default comes
                // back directly.
                return defaultLanguage;
            }

            Debug.Log( debugPrefixe + "File found : " + GPLOCK_PATH + " -> Program started with GP" );

            // Open file for reading
            try
            {
                StreamReader sr = new StreamReader( GPLOCK_PATH );

                string line = sr.ReadLine( );

                sr.Close( );

                if ( line == null || line == string.Empty )
                {

                    Debug.Log( debugPrefixe + "Empty file : " + GPLOCK_PATH );
                    // An empty gp.lock falls back to a fixed folder under the current user's
                    // LocalLow.
                    return GetLanguageFromGPDATA( "C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData", defaultLanguage );
                }

                // The first line is used as a raw prefix, so it must end with a path separator:
                // "D:/GP/" gives "D:/GP/GPData.path".
                string GPDATA_FILE_PATH = line + "GPData.path";
                if ( !File.Exists( GPDATA_FILE_PATH ) )
                {
                    Debug.Log( debugPrefixe + "Can't find GPData.path from gp.lock in : " + GPDATA_FILE_PATH );
                    return GetLanguageFromGPDATA( "C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData", defaultLanguage );
                }


                // Open file for reading
                StreamReader sr2 = new StreamReader( GPDATA_FILE_PATH );

                string line2 = sr2.ReadLine( );

                sr2.Close( );

                if ( line2 == null || line2 == string.Empty )
                {

                    Debug.Log( debugPrefixe + "Empty file : " + GPDATA_FILE_PATH );
                    return GetLanguageFromGPDATA( "C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData", defaultLanguage );
                }


                // The first line of GPData.path is the folder that holds Settings.json.
                return GetLanguageFromGPDATA( line2, defaultLanguage );

            }
            catch ( Exception e )
            {
                // Any I/O error in either read ends the search with the default, without trying
                // the fallback folder.
                Debug.LogException( e );
                return defaultLanguage;
            }
        }

        private string GetLanguageFromGPDATA( string GP_DATA_PATH, string defaultLanguage = "English" )
        {

            string GP_FILE_PATH = GP_DATA_PATH + "/Settings.json";

            // If file does not exist
            if ( !File.Exists( GP_FILE_PATH ) )
            {
                Debug.Log( debugPrefixe + "Can't find Settings.json in : " + GP_FILE_PATH );
                return defaultLanguage;
            }

            // Open file for reading
            try
            {
                StreamReader sr = new StreamReader( GP_FILE_PATH );

                string cipherText = sr.ReadToEnd( );

                sr.Close( );

                // The whole file is treated as Base64 ciphertext; a decoding or padding error
                // lands in the catch below.
                string line = Decrypt( cipherText, _KeySalt );

                // A substring test, so any occurrence of "French" wins; every other language maps
                // to the default.
                if ( line.Contains( "French" ) )
                {
                    return "French";
                }
                else return defaultLanguage;
            }
            catch ( Exception e )
            {
                Debug.LogException( e );
                return defaultLanguage;
            }

        }

        public static string Decrypt( string cipherText, string encryptionKey )
        {
            byte[] cipherBytes = Convert.FromBase64String( cipherText );
            using ( Aes encryptor = Aes.Create( ) )
            {
                // PBKDF2 with the library's default iteration count and hash, over the password
                // and a fixed ASCII salt; encryption must use the same pair.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes( encryptionKey, Encoding.ASCII.GetBytes( "SALT_PLACEHOLDER" ) );
                // 32 bytes give an AES-256 key; the next 16 bytes from the same derivation become
                // the IV, so the order of these two calls matters.
                encryptor.Key = pdb.GetBytes( 32 );
                encryptor.IV = pdb.GetBytes( 16 );
                using ( MemoryStream ms = new MemoryStream( ) )
                {
                    using ( CryptoStream cs = new CryptoStream( ms, encryptor.CreateDecryptor( ), CryptoStreamMode.Write ) )
                    {
                        cs.Write( cipherBytes, 0, cipherBytes.Length );
                        // Closing the CryptoStream flushes the last block and checks padding
                        // before ms is read.
                        cs.Close( );
                    }
                    // Plaintext bytes are decoded as Windows code page 1252, not UTF-8.
                    cipherText = Encoding.GetEncoding( 1252 ).GetString( ms.ToArray( ) );
                }
            }
            return cipherText;
        }
    }
}
