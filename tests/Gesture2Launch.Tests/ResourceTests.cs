/*
 * Checks that names the program looks up exist as resources. Picture names, some fixed and the
 * rest read from the built-in gesture list, must load as bitmaps. Every string key that a regex
 * finds in the source folder's .cs files must be declared in StringResource.xaml.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Gesture2Launch.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void EveryPictureTheScreensAskForLoadsAsABitmap()
        {
            List<string> names = new List<string> { "button_on_on", "button_off_off", "usertips_2_1_basic", "usertips_2_2_basic" };
            // Page3 and AddGesturePage load a built-in gesture's picture by its name.
            string builtins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gesture", "gestures.txt");
            // Only lines that contain a tab count, and the text before the first tab is taken as
            // the picture name.
            names.AddRange(File.ReadAllLines(builtins).Where(line => line.Contains("\t")).Select(line => line.Split('\t')[0]));

            foreach (string name in names)
            {
                Assert.IsType<Bitmap>(Gesture2Launch.Properties.Resources.ResourceManager.GetObject(name));
            }
            // More than four names means the gesture list added at least one; without this check,
            // an empty list would let the test pass on the fixed names alone.
            Assert.True(names.Count > 4);
        }

        [Fact]
        public void EveryKeyTheCodeLooksUpIsInTheStringDictionary()
        {
            string src = SourceFolder();
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // Each top-level element's x:Key attribute is a key; an element without one gives
            // null, which matches no lookup.
            IEnumerable<string> keys = XDocument.Load(Path.Combine(src, "StringResource.xaml")).Root.Elements()
                .Select(entry => (string)entry.Attribute(x + "Key"));

            // Only literal calls such as FindResource("name") are found, so a key built at run
            // time is not checked.
            List<string> lookups = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Matches(File.ReadAllText(file), "FindResource\\(\"([^\"]+)\"\\)")).ToList();
            // AllViewModel.initPredefinedAction looks up each system command by its name.
            List<string> commands = Matches(File.ReadAllText(Path.Combine(src, "AllViewModel.cs")),
                "predefinedActionNames\\.Add\\(\"([^\"]+)\"\\)").ToList();

            Assert.NotEmpty(lookups);
            Assert.NotEmpty(commands);
            // Except leaves the looked-up names that have no entry in the dictionary, each listed
            // once.
            Assert.Empty(lookups.Concat(commands).Except(keys));
        }

        private static IEnumerable<string> Matches(string text, string pattern)
        {
            // Group 1 is the quoted name captured by the parentheses in each pattern.
            return Regex.Matches(text, pattern).Cast<Match>().Select(match => match.Groups[1].Value);
        }

        private static string SourceFolder([CallerFilePath] string here = "")
        {
            // CallerFilePath supplies this source file's path at compile time, so src is found two
            // folders up from the test's source, not from the build output.
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "src");
        }
    }
}
