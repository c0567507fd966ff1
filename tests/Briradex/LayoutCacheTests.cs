using System;
using System.IO;
using Briradex.Controls;
using Briradex.Tools;
using Briradex.TouchScreen.Controls;
using Xunit;

namespace Tests.Controls
{
    // The POS form and touch-screen layouts kept in AppData through Cache and Serializer.
    public class LayoutCacheTests
    {
        static LayoutCacheTests()
        {
            // AppData (Mono: XDG_CONFIG_HOME) in a folder of the tests' own.
            var home = Path.Combine(Path.GetTempPath(), "briradex-appdata-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            Assert.StartsWith(home, Cache.AppDataBaseFolder);
        }

        // Layouts holding AppearanceInfo (pages, buttons, PosFormLayoutInfo) carry WPF types, which
        // Mono's serializer cannot load: they are checked by reading. The layout itself runs here.
        [Fact]
        public void TouchScreenLayoutComesBackFromAppDataWithTheHashOfTheSavedObject()
        {
            var layout = new TouchScreenLayoutInfo { Code = "VERKAUF", Description = "Verkauf", Width = 12, Height = 8, StartPage = 2 };
            Serializer.SaveObjectToFile(Cache.CreateAppDataFilePath("TouchScreenLayoutInfo.bin"), layout);

            var loaded = TouchScreenLayoutInfo.LoadFromAppData();

            Assert.Equal("VERKAUF", loaded.Code);
            Assert.Equal(12, loaded.Width);
            Assert.Equal(8, loaded.Height);
            Assert.Equal(2, loaded.StartPage);
            Assert.Empty(loaded.Pages);
            Assert.Equal(Serializer.CalculateHash(Serializer.SerializeObject(layout)), loaded.LayoutHashCode);
        }

        [Fact]
        public void MissingCorruptOrForeignCacheFileLoadsNothing()
        {
            foreach (var name in new[] { "PosFormLayoutInfo.bin", "TouchScreenLayoutInfo.bin" })
            {
                var file = Cache.CreateAppDataFilePath(name);
                Func<object> load = name.StartsWith("Pos") ? (Func<object>)PosFormLayoutInfo.LoadFromAppData : TouchScreenLayoutInfo.LoadFromAppData;

                Assert.True(Cache.DeleteAppDataFile(name));
                Assert.False(Cache.AppDataFileExists(name));
                Assert.Null(load());

                File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
                Assert.Null(load());

                Serializer.SaveObjectToFile(file, name.StartsWith("Pos") ? (object)new TouchScreenLayoutInfo() : new ColumnInfo());
                Assert.True(Cache.AppDataFileExists(name));
                Assert.Null(load());
            }
        }
    }
}
