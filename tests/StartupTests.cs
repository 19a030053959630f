/*
 * Checks startup behaviour, each test in a fresh world from WorldTest: the fallback data folder,
 * reading settings.cfg, choosing the language from the gp.lock chain, the localised start menu,
 * and small helpers for parsing, averaging and command-line arguments. Tests that need input files
 * write them into the temporary working directory before LoadScene(0), since loading the scene
 * reads them. LanguageWithGpLock and Encrypt build those inputs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartupTests : WorldTest
    {
        [Fact]
        public void DataFolderFallsBackWhenThereIsNoStartMenu()
        {
            // When the start-menu lookup returns an empty string, the data folder is the
            // ApplicationData path joined with a relative LocalLow path.
            Assert.Equal(string.Empty, ProgramFinder.FindByDisplayName("GestionPatient"));
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/../LocalLow/Solvira/GPData", ProgramFinder.GetSolviraDataFolder());
        }

        [Fact]
        public void SettingsCfgIsCreatedEmptyWhenMissing()
        {
            // No settings.cfg is written first, so loading scene 0 is expected to create it with
            // no content.
            LoadScene(0);
            Assert.Equal(string.Empty, File.ReadAllText("settings.cfg"));
            Assert.False(Settings.Exists("GateWidth"));
        }

        [Fact]
        public void SettingsGiveTypedValuesSkipBadLinesAndKeepTheLastOfARepeatedKey()
        {
            // The line without "=" and the line with two "=" are kept in the file but rejected on
            // lookup. count appears twice, and the later value 7 wins.
            File.WriteAllText("settings.cfg", "count=3\nratio=2.5\nshow=true\nname=x\nnoEquals\ntwo=equals=here\ncount=7\n");
            LoadScene(0);

            Assert.Equal(7, Settings.GetInt("count"));
            Assert.Equal(2.5f, Settings.GetFloat("ratio"));
            // Under fr-FR the decimal separator is a comma, yet "2.5" must still read as 2.5, so
            // float parsing must not follow the thread culture. The finally block restores the
            // culture for the checks after it.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try { Assert.Equal(2.5f, Settings.GetFloat("ratio")); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            Assert.True(Settings.GetBool("show"));
            Assert.Equal("x", Settings.GetString("name"));
            // Values of the wrong type throw FormatException, while malformed or missing keys
            // throw ArgumentException.
            Assert.Throws<FormatException>(() => Settings.GetInt("name"));
            Assert.Throws<FormatException>(() => Settings.GetBool("ratio"));
            Assert.Throws<FormatException>(() => Settings.GetFloat("name"));
            Assert.Throws<ArgumentException>(() => Settings.GetString("noEquals"));
            Assert.Throws<ArgumentException>(() => Settings.GetInt("two"));
            Assert.Throws<ArgumentException>(() => Settings.GetFloat("missing"));
        }

        /// <summary>
        /// Writes gp.lock only when the text is not null and presets French. Creating a Language
        /// object is then expected to set the language from the gp.lock chain, and the returned
        /// value shows what it chose.
        /// </summary>
        static string LanguageWithGpLock(string gpLock)
        {
            if (gpLock != null) File.WriteAllText("gp.lock", gpLock);
            LocalizationManager.CurrentLanguage = "French";
            new GameObject("Language", typeof(Language));
            return LocalizationManager.CurrentLanguage;
        }

        [Fact]
        public void LanguageFallsBackToEnglishWithoutAPatientManagerChain()
        {
            Assert.Equal("English", LanguageWithGpLock(null));
            Assert.Equal("English", LanguageWithGpLock(string.Empty));
            Directory.CreateDirectory("gp");
            // A gp folder that exists but has no GPData.path still leaves English.
            Assert.Equal("English", LanguageWithGpLock(Dir + "/gp/\n"));
        }

        /// <summary>
        /// Builds a Base64 AES payload from text encoded in code page 1252, with key and IV derived
        /// by Rfc2898DeriveBytes from Language._KeySalt, in the form Settings.json is read in.
        /// </summary>
        static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(Language._KeySalt, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
                // The key is the first 32 derived bytes and the IV the next 16, so swapping these
                // two calls changes both.
                aes.Key = pdb.GetBytes(32);
                aes.IV = pdb.GetBytes(16);
                byte[] plain = Encoding.GetEncoding(1252).GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        [Fact]
        public void FrenchNamedByThePatientManagerLocalizesTheMenu()
        {
            Directory.CreateDirectory("gp");
            Directory.CreateDirectory("data");
            // The chain runs from gp.lock to the gp folder, then through gp/GPData.path to the
            // data folder, whose Settings.json holds the encrypted language.
            File.WriteAllText("gp.lock", Dir + "/gp/\n");
            File.WriteAllText("gp/GPData.path", Dir + "/data\n");
            File.WriteAllText("data/Settings.json", Encrypt("{\"language\":\"French\",\"name\":\"Hélène\"}"));
            LoadScene(0);
            Player.Frame();

            Assert.Equal("French", LocalizationManager.CurrentLanguage);
            // With French current, Localize returns its first argument.
            Assert.Equal("FR", GlobalFunctions.Localize("FR", "EN"));
            Text[] texts = UnityEngine.Object.FindObjectsOfType<Text>();
            Assert.Equal("Démarrer", texts.Single(t => t.name == "StartButtonLabel").text);
            Assert.Equal("Quitter", texts.Single(t => t.name == "QuitButtonLabel").text);
            Assert.StartsWith("IUD : ", texts.Single(t => t.name == "text_productUID").text);
        }

        [Fact]
        public void ParseFallsBackToTheDefaultAndAnEmptyAverageIsZero()
        {
            // Null, empty and unparsable text all give the default, and the type is inferred from
            // that default.
            Assert.Equal(5, GlobalFunctions.Parse<int>(null, 5));
            Assert.Equal(5, GlobalFunctions.Parse(string.Empty, 5));
            Assert.Equal(5, GlobalFunctions.Parse("abc", 5));
            Assert.Equal(42, GlobalFunctions.Parse("42", 5));
            Assert.True(GlobalFunctions.Parse<bool>("True"));
            // An empty list averages to 0 instead of dividing by zero, and {1, 3} gives (1+3)/2 =
            // 2.
            Assert.Equal(0f, GlobalFunctions.FloatListAverage(new List<float>()));
            Assert.Equal(2f, GlobalFunctions.FloatListAverage(new List<float> { 1f, 3f }));
        }

        [Fact]
        public void CommandLineArgsMatchWithoutDashesAndKeepAddedOnesOnce()
        {
            // Adding the same argument twice keeps it once. Contains matches the name without its
            // leading dashes, in any case, but not the dashed form.
            CommandLineArgs.Add("--gpv3");
            CommandLineArgs.Add("--gpv3");
            Assert.True(CommandLineArgs.Contains("gpv3"));
            Assert.True(CommandLineArgs.Contains("GPV3"));
            Assert.False(CommandLineArgs.Contains("--gpv3"));
            Assert.False(CommandLineArgs.Contains("autostart"));
            Assert.Single(CommandLineArgs.Args, "--gpv3");
        }
    }
}
