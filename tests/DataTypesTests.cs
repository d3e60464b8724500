using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Aldavo.Common;
using Aldavo.Common.DataTypes;
using Aldavo.Common.DataTypes.NewContent;
using Aldavo.Common.DataTypes.PurchaseSync;
using Common;
using Common.Generic;
using Engine.EngineServices.Favorites;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The stores kept per phone, the file encryption and the content classification.
    /// </summary>
    public class DataTypesTests : IDisposable
    {
        private class Phone : IDevice
        {
            public Phone(string serial) { SerialNumber = serial; }
            public string SerialNumber { get; private set; }
            public string FriendlyName { get { return SerialNumber; } }
            public string DeviceModel { get { return "Model"; } }
            public bool IsConnected { get { return true; } }
            public bool IsFileSystemOpen { get { return true; } }
            public bool IsCatalogsCompatible { get { return true; } }
            public EDeviceValidity DeviceValidity { get; set; }
            public int[] MediaTypes { get { return new int[0]; } }
            public MemoryStatus ExternalMemoryStatus { get { return null; } }
        }

        private readonly string m_home = TestFolders.NewHome();
        private readonly Phone m_phoneA = new Phone("111");
        private readonly Phone m_phoneB = new Phone("222");

        public void Dispose()
        {
            Directory.Delete(m_home, true);
        }

        [Fact]
        public void HistoryStoreKeepsEachPhonesEntriesPerFilterAcrossSaveAndLoad()
        {
            HistoryStore store = new HistoryStore(m_phoneA);
            store.Load();
            store.Put(new HistoryData { Key = "m", Name = "Game", ContentFilter = EContentFilter.Mobile, NotificationFlag = true,
                AbsolutePCPaths = new List<string> { "/d/game.jar" }, Mime = "application/java-archive" }, new List<string> { "/d/lib.jar" });
            store.Put(new HistoryData { Key = "p", ContentFilter = EContentFilter.PC, SpecialContent = ESpecialContent.Valid }, null);
            store.Put(new HistoryData { Key = "s", ContentFilter = EContentFilter.Service }, null);
            store.Save();

            HistoryStore loaded = new HistoryStore(m_phoneA);
            loaded.Load();
            Dictionary<EContentFilter, List<HistoryData>> lists = loaded.GetEntries();
            Assert.Equal(3, lists[EContentFilter.None].Count);
            Assert.Equal("m", Assert.Single(lists[EContentFilter.Mobile]).Key);
            Assert.Equal("p", Assert.Single(lists[EContentFilter.PC]).Key);
            Assert.Equal("s", Assert.Single(lists[EContentFilter.Service]).Key);
            HistoryData mobile = lists[EContentFilter.Mobile][0];
            Assert.True(mobile.NotificationFlag);
            Assert.Equal("Game", mobile.Name);
            Assert.Equal(ESpecialContent.MobileClient, loaded.Find("p").SpecialContent);
            PurchaseHistory purchase = loaded.GetPurchase("m");
            Assert.Equal(new List<string> { "/d/game.jar" }, purchase.DownloadedPCFiles);
            Assert.Equal(new List<string> { "/d/lib.jar" }, purchase.DownloadedDependencies);
            Assert.Equal("application/java-archive", purchase.MimeType);
            // The UI removes an engine copy from its lists by key.
            Assert.True(lists[EContentFilter.None].Remove(new HistoryData { Key = "s" }));

            HistoryStore other = new HistoryStore(m_phoneB);
            other.Load();
            Assert.Empty(other.GetEntries()[EContentFilter.None]);
        }

        [Fact]
        public void NewContentStaysNewThisRunAndIsKnownPerPhoneAfterSave()
        {
            NewContentCache cache = new NewContentCache();
            cache.SetDevice(m_phoneA);
            Assert.True(cache.IsNew("root", "a"));
            cache.Introduce("root", "a");
            Assert.True(cache.IsNew("root", "a"));
            cache.SetDevice(m_phoneB);
            cache.Introduce("root", "b");
            cache.Save();

            NewContentCache next = new NewContentCache();
            next.SetDevice(m_phoneA);
            Assert.False(next.IsNew("root", "a"));
            Assert.True(next.IsNew("root", "b"));
            Assert.True(next.IsNew("other", "a"));
            next.SetDevice(m_phoneB);
            Assert.False(next.IsNew("root", "b"));
            Assert.True(next.IsNew("root", "a"));
        }

        [Fact]
        public void FavouritesOfAPhoneComeBackWithTheirIcon()
        {
            Favorites favorites = new Favorites(m_phoneA);
            Favorite favorite = new Favorite { UserTitle = "Games", FolderID = "f1", CatalogURI = "http://127.0.0.1/c" };
            favorite.SetIconData(Convert.ToBase64String(Png(16, 16)));
            favorites.Add(favorite);
            favorites.Add(new Favorite { UserTitle = "Tones", FolderID = "f2" });
            favorites.Save();

            Dictionary<string, IFavorite> loaded = new Favorites(m_phoneA).GetFavorites();
            Assert.Equal(2, loaded.Count);
            Assert.Equal("f1", loaded["Games"].FolderID);
            Assert.Equal(16, loaded["Games"].Icon.Width);
            Assert.Null(loaded["Tones"].Icon);
            Assert.Empty(new Favorites(m_phoneB).GetFavorites());
        }

        [Fact]
        public void EncryptedFileDiffersFromPlainAndDecryptsBack()
        {
            FileCryptoService crypto = new FileCryptoService();
            string plain = Path.Combine(m_home, "manuals.xml");
            string encrypted = crypto.RemoveFileExtension(plain);
            Assert.Equal(Path.Combine(m_home, "manuals"), encrypted);
            File.WriteAllText(plain, "<documents><document>Guide</document></documents>");
            crypto.Encrypt(plain, encrypted);
            File.Delete(plain);

            Assert.DoesNotContain("Guide", File.ReadAllText(encrypted));
            crypto.Decrypt(encrypted, plain);
            Assert.Equal("<documents><document>Guide</document></documents>", File.ReadAllText(plain));
        }

        [Theory]
        [InlineData("photo.JPG", "", "", EContentType.Image)]
        [InlineData("logo.svg", "", "", EContentType.Other)]
        [InlineData("song.mp3", "", "", EContentType.Sound)]
        [InlineData("tone.mid", "", "", EContentType.Ringingtone)]
        [InlineData("clip.3gp", "", "", EContentType.Video)]
        [InlineData("app.jar", "", "", EContentType.Application)]
        [InlineData("look.nth", "", "", EContentType.Theme)]
        [InlineData("notes.txt", "", "", EContentType.Unknown)]
        [InlineData("\\\\C:\\Data\\Games\\snake.jar", "application/java-archive", "Games", EContentType.Game)]
        [InlineData("beep.amr", "audio/amr", "SimpleSounds", EContentType.Ringingtone)]
        [InlineData("noext", "image/png", "Images", EContentType.Image)]
        [InlineData("noext", "", "Videos", EContentType.Video)]
        public void FilesAreClassifiedByMimeNameAndFolder(string name, string mime, string location, EContentType expected)
        {
            FileContentHandler handler = new FileContentHandler();
            handler.SetFilename(name);
            handler.SetMimeType(mime);
            handler.SetLocation(location);
            handler.ParseContent();
            Assert.Equal(expected, handler.ContentType());
        }

        [Fact]
        public void IncomingPicturesAreSmallOrBigWallpapers()
        {
            string small = Path.Combine(m_home, "small.png");
            string big = Path.Combine(m_home, "big.png");
            File.WriteAllBytes(small, Png(128, 128));
            File.WriteAllBytes(big, Png(240, 320));
            Assert.Equal(EContentType.WALLPAPER_SMALL, Incoming(small, "image/png"));
            Assert.Equal(EContentType.WALLPAPER_BIG, Incoming(big, "image/png"));
            Assert.Equal(EContentType.Sound, Incoming(Path.Combine(m_home, "tune.mp3"), "audio/mpeg"));
        }

        private static EContentType Incoming(string file, string mime)
        {
            FileContentHandler handler = new FileContentHandler();
            handler.SetFilename(file);
            handler.SetMimeType(mime);
            handler.SetDirection(EFileTransferDirection.FTRANSFER_INCOMING);
            handler.ParseContent();
            return handler.ContentType();
        }

        private static byte[] Png(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
