/*
 * Reaches by reflection into the packaging assembly, the one that holds MessageBoxIcon. It checks
 * the collation lists offered for each server version, the resolver that hands out only the
 * embedded compression library, and where MessageBoxIcon paints its icon. Several members are
 * non-public, so they are fetched through GetMethod, GetType and Activator rather than called
 * directly.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Package.SQLPackage;
using Xunit;

namespace Sk1.Tests
{
    public class PackageTests
    {
        private static readonly Assembly Package = typeof(MessageBoxIcon).Assembly;

        private static string[] Collations(int version)
        {
            // GetCollations is private and static, so it is found with NonPublic and Static flags
            // and invoked with a null target.
            MethodInfo get = Package.GetType("RedGate.SQLPackager.UI.PackagerCollations").GetMethod("GetCollations", BindingFlags.NonPublic | BindingFlags.Static);
            return (string[])get.Invoke(null, new object[] { version });
        }

        [Fact]
        public void CollationListsFollowTheServerVersion()
        {
            // 12 stands for any version outside 8 through 11; 7 is checked against it at the end.
            string[] v8 = Collations(8), v9 = Collations(9), v10 = Collations(10), v11 = Collations(11), other = Collations(12);
            foreach (string[] list in new[] { v8, v9, v10, v11, other })
            {
                // Every list must be sorted under the current culture and free of duplicates, and
                // must hold the default marker and a common SQL collation.
                Assert.Equal(list.OrderBy(n => n, StringComparer.CurrentCulture), list);
                Assert.Equal(list.Length, list.Distinct().Count());
                Assert.Contains("<server default>", list);
                Assert.Contains("SQL_Latin1_General_CP1_CI_AS", list);
            }
            // 46 languages x 17 endings, then x 18 with the "_90" languages, then the 2008 and 2012
            // tables with the "_100" and "_SC" endings; each with 75 SQL_ names and the default.
            Assert.Equal(new[] { 858, 1192, 3442, 5126, 1012 }, new[] { v8.Length, v9.Length, v10.Length, v11.Length, other.Length });
            // Each version adds a family the one before lacks: BIN2 appears from 9, the "_100_"
            // names from 10, and the "_SC" endings from 11.
            Assert.Contains("Georgian_Modern_sort_BIN", v8);
            Assert.DoesNotContain("Latin1_General_BIN2", v8);
            Assert.Contains("Japanese_90_BIN2", v9);
            Assert.DoesNotContain(v9, n => n.Contains("_100_"));
            Assert.Contains("Japanese_90_100_CI_AS", v10);
            Assert.Contains("Azeri_Latin_100_CI_AS", v10);
            Assert.DoesNotContain(v10, n => n.EndsWith("_SC"));
            Assert.Contains("Latin1_General_100_CI_AS_SC", v11);
            // Any other version gets a copy of the fixed list, so asking again doesn't grow it.
            Assert.Equal(other, Collations(7));
        }

        [Fact]
        public void LoaderResolvesTheEmbeddedCompressionLibraryOnly()
        {
            object loader = Activator.CreateInstance(Package.GetType("Package.SQLPackage.CompressionAssemblyLoader"), true);
            MethodInfo resolve = loader.GetType().GetMethod("ResolveAssembly");
            // Calls ResolveAssembly the way an AppDomain.AssemblyResolve handler is called: with
            // the current domain and the requested full or short name.
            Func<string, Assembly> ask = name => (Assembly)resolve.Invoke(loader, new object[] { AppDomain.CurrentDomain, new ResolveEventArgs(name) });

            Assembly library = ask("RedGate.Compression.ZLib, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            Assert.Equal("RedGate.Compression.ZLib", library.GetName().Name);
            // A short name gives back the very same Assembly instance, so the library is loaded
            // once and reused.
            Assert.Same(library, ask("RedGate.Compression.ZLib"));
            // Any other name gets null, which lets the runtime go on looking elsewhere.
            Assert.Null(ask("RedGate.Other, Version=1.0.0.0"));
        }

        [Fact]
        public void MessageBoxIconPaintsItsIconAtTheTopLeft()
        {
            // A lime background makes any pixel that is not lime count as paint.
            using (MessageBoxIcon control = new MessageBoxIcon { BackColor = Color.Lime })
            using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                Assert.Equal(0, Painted(bitmap, control.Size));

                control.Icon = SystemIcons.Error;
                control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                Size icon = SystemIcons.Error.Size;
                // More than a quarter of the icon's area is painted, and the whole control holds
                // no more paint than the icon's top-left rectangle, so nothing is drawn outside
                // it.
                Assert.True(Painted(bitmap, icon) > icon.Width * icon.Height / 4);
                Assert.Equal(Painted(bitmap, icon), Painted(bitmap, control.Size));
            }
        }

        /// <summary>
        /// Counts non-lime pixels in the top-left area of the given size, clipped to the bitmap so
        /// a larger area never reads past its edge.
        /// </summary>
        private static int Painted(Bitmap bitmap, Size area)
        {
            int count = 0;
            for (int x = 0; x < Math.Min(area.Width, bitmap.Width); x++)
                for (int y = 0; y < Math.Min(area.Height, bitmap.Height); y++)
                    if (bitmap.GetPixel(x, y).ToArgb() != Color.Lime.ToArgb()) count++;
            return count;
        }
    }
}
