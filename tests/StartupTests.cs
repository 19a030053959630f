using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class StartupTests : WorldTest
    {
        [Fact]
        public void DataFolderFallsBackWhenThereIsNoStartMenu()
        {
            Assert.Equal(string.Empty, ProgramFinder.FindByDisplayName("GestionPatient"));
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/../LocalLow/Solvira/GPData", ProgramFinder.GetSolviraDataFolder());
        }
    }
}
