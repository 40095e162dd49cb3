#region

using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

#endregion

namespace XANXSenseInternals
{
    /// <summary>
    /// The IntelliSense entries of one build: a member for each reference topic that documents an
    /// API member, in load order, held in the document that is saved.
    /// </summary>
    internal class XANXSenseEntryList
    {
        // the IntelliSense document, whose members element gets one member per topic
        private readonly XmlDocument m_Doc = new XmlDocument();

        public XANXSenseEntryList()
        {
            m_Doc.LoadXml("<doc><members/></doc>");
        }

        /// <summary>
        /// Adds a member for each *.xml topic in path, in ordinal order of file name. The name-munge
        /// XSL gives the member's name, and a topic it names nothing is skipped; the entities XSL
        /// gives the topic whose summary, param and returns elements the member keeps. The second
        /// argument is not used.
        /// </summary>
        public void LoadFromRefDocs(string path, string notUsed, XslCompiledTransform nameMunge, XslCompiledTransform entities)
        {
            var oFiles = Directory.GetFiles(path, "*.xml");
            Array.Sort(oFiles, StringComparer.Ordinal);

            foreach (var oFile in oFiles)
            {
                var oTopic = new XmlDocument();
                oTopic.Load(oFile);

                var oNameWriter = new StringWriter();
                nameMunge.Transform(oTopic, null, oNameWriter);
                var oName = oNameWriter.ToString().Trim();
                if (0 == oName.Length) continue;

                var oExpanded = new XmlDocument();
                using (var oWriter = oExpanded.CreateNavigator().AppendChild())
                {
                    entities.Transform(oTopic, oWriter);
                }

                var oMember = m_Doc.CreateElement("member");
                oMember.SetAttribute("name", oName);
                foreach (XmlNode oPart in oExpanded.SelectNodes("/*/summary | /*/param | /*/returns"))
                {
                    oMember.AppendChild(m_Doc.ImportNode(oPart, true));
                }
                m_Doc.DocumentElement.FirstChild.AppendChild(oMember);
            }
        }

        /// <summary>
        /// Writes the members to file as an IntelliSense XML file, UTF-8 and indented, overwriting
        /// any file there.
        /// </summary>
        public void SaveToXML(string file)
        {
            m_Doc.Save(file);
        }
    }
}
