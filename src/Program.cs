/*
 * Reads a build target file from a base directory set by environment variables. For each build
 * entry that is not switched off, it loads reference documentation from that build's source
 * directory through two XSL transforms. It then writes one Intellisense XML file for each distinct
 * assembly name. LoadXSLTs must succeed first, because it fills the two static transform fields
 * that every later load uses. Inside the build loop, Main sets the static input and output paths,
 * GetOutputXMLNames turns the assembly list into file names, and XANXSenseEntryList does the
 * loading and saving. Fatal problems print through Error and end the whole run.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using XANXSenseInternals;

#endregion

namespace XANXSense
{
    internal class Program
    {
        // the input & output paths
        private static string g_InPath;
        // the XSL that handles name munging
        private static XslCompiledTransform g_NameMungeXSLT;
        // the XSL transform that handles entities
        private static XslCompiledTransform g_EntitiesXSLT;

        /// <summary>
        /// Intellisense output directory for the build being processed; it is reassigned on every
        /// loop iteration.
        /// </summary>
        private static string g_OutPath;

        private static void Main(string[] args)
        {
            Title();
            var oLocalRootStr = Environment.GetEnvironmentVariable("LocalRoot");
            var oBasedirStr = Environment.GetEnvironmentVariable("docteam_basedir");

            if (null == oLocalRootStr) oLocalRootStr = @"\xnasrc\main";
            if (null == oBasedirStr) oBasedirStr = oLocalRootStr + @"\private\ue";

            Console.WriteLine("Loading XSLTs...");
            var oXsltPath = oBasedirStr + @"\build\xslt\base";

            // The transforms are loaded once, before any build, because every build passes the
            // same two instances to its load.
            if (false == LoadXSLTs(oXsltPath))
            {
                Error("Cannot load necessary XSLTs from:\n" + oXsltPath);
                return;
            }

            var oTargetFilePath = oBasedirStr + @"\build\targets.xml";

            if (!File.Exists(oTargetFilePath))
            {
                Error("Cannot find XANX target file at:\n" + oTargetFilePath);
                return;
            }

            var oTargetFile = new XmlDocument();
            // With a null resolver, loading the target file does not fetch external resources such
            // as DTDs.
            oTargetFile.XmlResolver = null;

            try
            {
                oTargetFile.Load(oTargetFilePath);
            }
            catch (XmlException)
            {
                Error("Cannot load XANX target file - XML exception.");
                return;
            }

            // Builds are processed in document order. An error inside one build returns from Main,
            // so the builds after it are not built.
            foreach (XmlNode oBuild in oTargetFile.SelectNodes(@"//builds/build"))
            {
                Console.WriteLine("Now building " + oBuild.Attributes["name"].Value);
                // Only an explicit auto="0" skips the build; if the attribute is missing or has
                // any other value, the build runs.
                if ((oBuild.Attributes["auto"] != null) && (oBuild.Attributes["auto"].Value == "0"))
                {
                    Console.WriteLine("\tauto=0 for this project, skipping.");
                    // dont build this project
                    continue;
                }

                // Takes the first sources/dir child; its text is treated as relative to the base
                // directory.
                var oSource = oBuild.SelectSingleNode("sources/dir").InnerText;

                g_InPath = oBasedirStr + @"\" + oSource;
                g_OutPath = oLocalRootStr + @"\Public\Docs\Built\" + oBuild.Attributes["name"].Value + @"\Intellisense";

                if ((false == Directory.Exists(g_OutPath)) && (null == Directory.CreateDirectory(g_OutPath)))
                {
                    Error("Cannot access output path at:\n" + g_OutPath);
                    return;
                }

                // lets do some loading - get the assemblies to harvest
                var oAssemblyList = oBuild.SelectNodes(@"assemblies/assembly");
                // and generate their output files in this directory
                var oOutputList = GetOutputXMLNames(oAssemblyList);

                // oOutputList is null when no assembly has a dll attribute, so such a build is
                // skipped just like one with no assemblies.
                if ((oAssemblyList.Count <= 0) || (null == oOutputList))
                {
                    Console.WriteLine("\tNo assemblies linked to this project. Skipping...");
                    continue;
                }

                var oEntryList = new XANXSenseEntryList();

                Console.WriteLine("\tLoading reference docs...");
                // Entries are loaded once per build, and the same list is saved under every output
                // name, so all of a build's output files have identical content.
                oEntryList.LoadFromRefDocs(g_InPath, @"NOTUSED", g_NameMungeXSLT, g_EntitiesXSLT);
                Console.WriteLine("\tLoading complete. Outputting to Intellisense format...");

                foreach (var oOut in oOutputList)
                {
                    Console.WriteLine("\tSaving " + oOut + "...");
                    oEntryList.SaveToXML(g_OutPath + @"\" + oOut);
                }

                Console.WriteLine("\tComplete!");
            }
        }

        /// <summary>
        /// Collects the distinct dll attribute values in first-seen order, ignoring assemblies
        /// without one, and maps each to an .xml name. Example: a.dll, b.dll, a.dll gives a.xml,
        /// b.xml. Returns null when there are no usable names.
        /// </summary>
        private static string[] GetOutputXMLNames(XmlNodeList assemblies)
        {
            if (assemblies.Count > 0)
            {
                var oOutputNames = new List<string>();

                foreach (XmlNode oAssembly in assemblies)
                {
                    var oName = (oAssembly.Attributes["dll"] != null) ? oAssembly.Attributes["dll"].Value : null;
                    if ((null != oName) && (false == oOutputNames.Contains(oName)))
                    {
                        oOutputNames.Add(oName);
                    }
                }

                if (oOutputNames.Count > 0)
                {
                    var oOutputStrings = new string[oOutputNames.Count];
                    var i = 0;
                    foreach (var oOutputName in oOutputNames)
                    {
                        // Replace is case-sensitive and changes every occurrence, so Foo.DLL keeps
                        // its name.
                        oOutputStrings[i++] = oOutputName.Replace(@".dll", @".xml");
                    }
                    return oOutputStrings;
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Returns false without assigning either field when either stylesheet file is missing.
        /// Exceptions from Load are not caught here.
        /// </summary>
        private static bool LoadXSLTs(string path)
        {
            // ensure path with slash on the end
            if (path[path.Length - 1] != '\\') path += @"\";

            var oMungeXSLT = path + @"fileinfo.xsl";
            var oEntitiesXSLT = path + @"entities.xsl";

            if ((File.Exists(oMungeXSLT)) && (File.Exists(oEntitiesXSLT)))
            {
                // allow the XSLT document function and embedded scripting.
                var oSettings = new XsltSettings
                {
                    EnableDocumentFunction = true, EnableScript = true
                };

                // create new XSLT processor and load the munge XSL
                g_NameMungeXSLT = new XslCompiledTransform();
                // Both transforms share the same settings and resolver; the resolver locates files
                // named by document() calls and stylesheet imports.
                var oUrlResolver = new XmlUrlResolver();
                g_NameMungeXSLT.Load(oMungeXSLT, oSettings, oUrlResolver);

                // create new XSLT processor and load the entities XSL
                g_EntitiesXSLT = new XslCompiledTransform();
                g_EntitiesXSLT.Load(oEntitiesXSLT, oSettings, oUrlResolver);
                return true;
            }

            return false;
        }

        private static void Title()
        {
            Console.WriteLine("\nXSense XANX Documentation-To-Intellisense Tool");
            Console.WriteLine("Pat Example, Example Corp, 2006");
            Console.WriteLine("---------------------------------\n");
        }

        private static void Usage()
        {
            Console.WriteLine(@"Usage: xsense.exe inPath xsltPath outPath");
            Console.WriteLine(@"inPath: Path to XANX reference documentation to harvest");
            Console.WriteLine(@"xsltPath: Path to XANX base XSLTs");
            Console.WriteLine(@"outPath: Path to output Intellisense XML files to");
        }

        /// <summary>
        /// Prints a blank line and a marker before the message; every caller returns right after
        /// calling it.
        /// </summary>
        private static void Error(string errstring)
        {
            Console.WriteLine("");
            Console.WriteLine("ERROR---");
            Console.WriteLine(errstring);
        }
    }
}
