using System;
using System.IO;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// Noah's data folder, CommonApplicationData/Privevex (/usr/share/Privevex under Mono, shared by the whole
    /// machine), which the Worker and the custom actions use. It is removed when disposed; the tests that use
    /// it run one after another.
    /// </summary>
    sealed class NoahCommonData : IDisposable
    {
        public static readonly string Privevex = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Privevex");

        public NoahCommonData()
        {
            Assert.False(Directory.Exists(Privevex), Privevex + " is there already");
        }

        /// <summary>The file under Privevex, with its folder created and text written when text is given.</summary>
        public string File(string path, string text = null)
        {
            string file = Path.Combine(Privevex, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (text != null)
                System.IO.File.WriteAllText(file, text);
            return file;
        }

        public void Dispose()
        {
            if (Directory.Exists(Privevex))
                Directory.Delete(Privevex, true);
        }
    }

    [CollectionDefinition("Noah common data")]
    public class NoahCommonDataCollection { }
}
