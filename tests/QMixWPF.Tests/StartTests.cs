using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Resources;
using Xunit;

namespace QMixWPF.Tests
{
    public class StartTests
    {
        /// <summary>
        /// App's start address, read from the string that App.InitializeComponent loads, must name a
        /// page that the build embeds (WPF is not run).
        /// </summary>
        [Fact]
        public void StartupUriNamesAnEmbeddedPage()
        {
            var module = typeof(App).Module;
            byte[] il = typeof(App).GetMethod("InitializeComponent").GetMethodBody().GetILAsByteArray();
            // ldstr (0x72) takes a user string token (0x70xxxxxx).
            string start = Enumerable.Range(0, il.Length - 4)
                .Where(i => il[i] == 0x72 && il[i + 4] == 0x70)
                .Select(i => module.ResolveString(BitConverter.ToInt32(il, i + 1)))
                .Single(s => s.EndsWith(".xaml"));

            using var reader = new ResourceReader(typeof(App).Assembly.GetManifestResourceStream("QMixWPF.g.resources"));
            var pages = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToArray();
            Assert.Contains(Path.ChangeExtension(start.ToLowerInvariant(), ".baml"), pages);
        }
    }
}
