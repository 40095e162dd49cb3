/*
 * Runs the xsense entry point on the example doc team tree and checks what it prints and writes
 * under a fresh local root. Run sets the LocalRoot and docteam_basedir environment variables,
 * captures the console, invokes the entry point and restores the console. Built gives the
 * Intellisense output folder of one build under that root. The tests expect one file per distinct
 * DLL, skip messages for disabled or DLL-less builds, and an error with no output for a broken
 * tree.
 */
#region

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xunit;

#endregion

namespace XANXSense.Tests
{
    /// <summary>
    /// Runs the tool through its entry point on the example doc team tree, with the environment
    /// variables set and the console captured.
    /// </summary>
    public class XSenseTests
    {
        /// <summary>
        /// The example tree sits beside the test binaries; the broken-tree test edits only a copy
        /// of it.
        /// </summary>
        private static readonly string g_Example = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example");

        /// <summary>
        /// Runs the tool on basedir with a new local root; returns what it printed and that root.
        /// </summary>
        private static string Run(string basedir, out string localRoot)
        {
            // A random name gives each run its own root, which is not created here, so the tool
            // alone decides whether it exists.
            localRoot = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("LocalRoot", localRoot);
            Environment.SetEnvironmentVariable("docteam_basedir", basedir);
            // The old writer is kept so the finally block restores it even when the entry point
            // throws.
            var oConsole = Console.Out;
            var oOut = new StringWriter();
            Console.SetOut(oOut);
            try
            {
                // The empty argument array is wrapped in an object array because the entry point
                // takes one string array parameter.
                Assembly.Load("xsense").EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(oConsole);
            }
            return oOut.ToString();
        }

        private static string Built(string localRoot, string build)
        {
            return Path.Combine(localRoot, "Public", "Docs", "Built", build, "Intellisense");
        }

        [Fact]
        public void WritesOneFilePerDistinctDll()
        {
            Run(g_Example, out var oRoot);

            var oDir = Built(oRoot, "Framework");
            var oFiles = Directory.GetFiles(oDir).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            Assert.Equal(new[] { "X.Framework.Graphics.xml", "X.Framework.xml" }, oFiles);
            // Both DLLs of the build get the same member list, so the two files must match byte
            // for byte.
            Assert.Equal(File.ReadAllText(Path.Combine(oDir, oFiles[0])), File.ReadAllText(Path.Combine(oDir, oFiles[1])));

            var oDoc = new XmlDocument();
            oDoc.Load(Path.Combine(oDir, oFiles[1]));
            var oMembers = oDoc.SelectNodes("/doc/members/member");
            Assert.Equal(new[] { "M:X.Vector2.Add(X.Vector2,X.Vector2)", "T:X.Vector2" },
                oMembers.Cast<XmlElement>().Select(m => m.GetAttribute("name")).ToArray());
            var oAdd = oMembers[0];
            // The union query in LoadFromRefDocs yields nodes in document order, so children keep
            // the topic's order.
            Assert.Equal(new[] { "summary", "param", "param", "returns" },
                oAdd.ChildNodes.Cast<XmlNode>().Select(n => n.Name).ToArray());
            Assert.Equal("Adds two vectors of the XANX Framework.", oAdd["summary"].InnerText);
            Assert.Equal("T:X.Vector2", oAdd.SelectSingleNode("returns/see/@cref").Value);
        }

        [Fact]
        public void SkipsDisabledBuildsAndBuildsWithNoDll()
        {
            var oOut = Run(g_Example, out var oRoot);

            // Environment.NewLine keeps the check valid on any platform.
            Assert.Contains("Now building Tools" + Environment.NewLine + "\tauto=0 for this project, skipping.", oOut);
            Assert.False(Directory.Exists(Built(oRoot, "Tools")));
            Assert.Contains("Now building Content" + Environment.NewLine + "\tNo assemblies linked to this project. Skipping...", oOut);
            // Content still gets an empty folder, while Tools gets none.
            Assert.Empty(Directory.GetFiles(Built(oRoot, "Content")));
        }

        [Theory]
        [InlineData("build/xslt/base/entities.xsl", null, "Cannot load necessary XSLTs from:")]
        [InlineData("build/targets.xml", null, "Cannot find XANX target file at:")]
        [InlineData("build/targets.xml", "<targets><builds><build name=\"Framework\"><sources><dir>topics</dir></sources>" +
            "<assemblies><assembly dll=\"X.dll\"/></assemblies></build></builds></targets><targets/>",
            "Cannot load XANX target file - XML exception.")]
        public void ReportsBrokenDocTeamTrees(string file, string content, string message)
        {
            var oBase = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            foreach (var oFile in Directory.GetFiles(g_Example, "*", SearchOption.AllDirectories))
            {
                // The part after the example path keeps each file's relative place under the new
                // base.
                var oCopy = oBase + oFile.Substring(g_Example.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(oCopy));
                File.Copy(oFile, oCopy);
            }
            File.Delete(Path.Combine(oBase, file));
            if (null != content) File.WriteAllText(Path.Combine(oBase, file), content);

            var oOut = Run(oBase, out var oRoot);

            Assert.Contains("ERROR---" + Environment.NewLine + message, oOut);
            // A broken tree must leave no local root behind.
            Assert.False(Directory.Exists(oRoot));
        }
    }
}
