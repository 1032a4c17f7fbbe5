/*
 * Prepares a sample folder for distribution by rewriting its solution, project and source files in
 * place. PrepareSolutionFiles drives the sequence: it strips source control sections from the
 * solution and may rename it, strips NUnit tests unless told to keep them, removes source control
 * properties from each project, prepends the sample description as a comment to every C# and
 * Visual Basic file, and finally converts solution and projects to the chosen Visual Studio
 * format. The XML helpers find project elements through a prefix bound to the root element's
 * namespace, since project files normally declare a default namespace.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;

namespace DevExpress.CodeCentral.Helpers {
    public class SolutionHelper {
        public static void PrepareSolutionFiles(string sampleFolder, TelveTec.VisualStudioVersion versionToUse,
            string sampleDescription, string exampleID, string dxVersion, bool keepNUnitTests) {
            // Solution patching and renaming are skipped when the path returned by
            // FindSolutionFile does not exist.
            string slnFile = DirectoryHelper.FindSolutionFile(sampleFolder);
            if(File.Exists(slnFile)) {
                PatchSolutionFile(slnFile);
                // With an ID such as 123 the solution is moved to 123.sln in the same folder.
                if(!String.IsNullOrEmpty(exampleID))
                    slnFile = RenameSolutionFile(exampleID, slnFile);
            }
            // Tests are removed before sources are listed, so files deleted as test-only never
            // receive a description header.
            if (!keepNUnitTests)
                TestRemoveHelper.RemoveTests(sampleFolder);

            List<string> projFiles = DirectoryHelper.FindProjectFiles(sampleFolder);
            foreach(string projFile in projFiles)
                PatchProjectFile(projFile, dxVersion);
            // Each description is formatted once per language and then prepended to every matching
            // file under the folder.
            string csDescription = GetCSDescription(sampleDescription);
            string vbDescription = GetVBDescription(sampleDescription);
            List<string> fileNames = DirectoryHelper.GetFiles(sampleFolder, "*.cs");
            foreach(string fileName in fileNames)
                PatchCsFile(fileName, csDescription);
            List<string> vbFileNames = DirectoryHelper.GetFiles(sampleFolder, "*.vb");
            foreach(string fileName in vbFileNames)
                PatchVbFile(fileName, vbDescription);
            // Conversion runs last, so it works on the already patched solution and project files.
            VisualStudioConverter converter = VisualStudioConverter.CreateConverter(versionToUse);
            converter.ConvertFolder(sampleFolder);
        }
        static string RenameSolutionFile(string exampleID, string solutionFile) {
            string pathToFile = Path.Combine(Path.GetDirectoryName(solutionFile), exampleID + ".sln");
            File.Move(solutionFile, pathToFile);
            return pathToFile;
        }
        /// <summary>
        /// Writes readme.htm into the sample folder in ASCII; name fills the title and heading,
        /// description the first paragraph, and url both the link target and its text. Braces in
        /// the inline style are doubled so String.Format leaves single braces.
        /// </summary>
        public static void CreateDescriptionFile(string sampleFolder, string name, string description, string url) {
            String content = String.Format(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"" xml:lang=""en"" lang=""en"">
<head>
<title>{0} - Contoso Example</title>
<style>
html, body, form 
{{
	font-family: Tahoma, Arial, Verdana;
    font-size: small;
    color: #303440;
}}
h1 {{
	font-size: 125%;
	font-weight: normal;
	color: Black;
	letter-spacing: 101%;
}}
</style>
</head>
<body>
<h1>Contoso Example<br />{0}</h1>
<p>{1}</p>
<p>You can find sample updates and versions for different programming languages here:<br /><a href=""{2}"">{2}</a>.</p>
</body>
</html>", name, description, url);
            TextFilesHelper.WriteToEnd(Path.Combine(sampleFolder, "readme.htm"), content, Encoding.ASCII);
        }
        /// <summary>
        /// Turns each description line into a // comment line and adds one blank line, so for lines
        /// A and B the header is // A, // B and an empty line before the original code.
        /// </summary>
        static string GetCSDescription(string description) {
            string[] lines = TextFilesHelper.SplitIntoLines(description);
            StringBuilder sb = new StringBuilder();
            foreach(string str in lines)
                sb.Append("// ").AppendLine(str);
            return sb.AppendLine().ToString();
        }
        /// <summary>
        /// Same as GetCSDescription but with the Visual Basic apostrophe comment marker.
        /// </summary>
        static string GetVBDescription(string description) {
            string[] lines = TextFilesHelper.SplitIntoLines(description);
            StringBuilder sb = new StringBuilder();
            foreach(string str in lines)
                sb.Append("' ").AppendLine(str);
            return sb.AppendLine().ToString();
        }
        public static void PatchSolutionFile(string solutionFile) {
            string content = TextFilesHelper.ReadToEnd(solutionFile);
            content = PatchSolutionFileCore(content);
            TextFilesHelper.WriteToEnd(solutionFile, content, TextFilesHelper.GetFileEncoding(solutionFile));
        }
        /// <summary>
        /// A trailing CRLF is ensured first, then the text from GlobalSection(SourceCodeControl) up
        /// to EndGlobalSection is cut out by TextFilesHelper.RemoveStringPart.
        /// </summary>
        static string PatchSolutionFileCore(string content) {
            if(!content.EndsWith("\r\n"))
                content += "\r\n";
            content = TextFilesHelper.RemoveStringPart(content, "GlobalSection(SourceCodeControl)", "EndGlobalSection");
            return content;
        }
        public static void PatchProjectFile(string file, string dxVersion) {
            string content = TextFilesHelper.ReadToEnd(file);
            content = PatchProjectFileContent(content, dxVersion);
            TextFilesHelper.WriteToEnd(file, content, TextFilesHelper.GetFileEncoding(file));
        }
        /// <summary>
        /// Parses with external resolution turned off, deletes the four source control properties
        /// from every PropertyGroup that has them, and serializes without the XML declaration.
        /// </summary>
        public static string PatchProjectFileContent(string content, string dxVersion) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(content);
            RemoveNodes(doc, "//Project/PropertyGroup/SccProjectName");
            RemoveNodes(doc, "//Project/PropertyGroup/SccLocalPath");
            RemoveNodes(doc, "//Project/PropertyGroup/SccAuxPath");
            RemoveNodes(doc, "//Project/PropertyGroup/SccProvider");
            return TextFilesHelper.SaveXmlWithoutDocDefinition(doc);
        }
        /// <summary>
        /// The header is placed before the existing text and the file is written back through the
        /// WriteToEnd overload that takes no encoding.
        /// </summary>
        public static void PatchCsFile(string file, string description) {
            string content = description + TextFilesHelper.ReadToEnd(file);
            TextFilesHelper.WriteToEnd(file, content);
        }
        public static void PatchVbFile(string file, string description) {
            string content = description + TextFilesHelper.ReadToEnd(file);
            TextFilesHelper.WriteToEnd(file, content);
        }
        /// <summary>
        /// Removes every Reference whose Include attribute contains assemblyName as a substring, so
        /// the name also matches longer names that contain it.
        /// </summary>
        static void RemoveReferences(XmlDocument doc, string assemblyName) {
            XmlNodeList nodes = SelectNodes(doc, "//Project/ItemGroup/Reference");
            foreach(XmlNode node in nodes) {
                XmlAttribute attr = node.Attributes["Include"];
                if(attr != null && attr.Value.Contains(assemblyName)) {
                    node.ParentNode.RemoveChild(node);
                }
            }
        }

        /// <summary>
        /// Old references are dropped first; then a new ItemGroup holding one Reference, with
        /// Include set to the full name and a Name child holding the short name, is appended at the
        /// end of the root. Elements are created in the root's namespace so they join the
        /// document's default namespace.
        /// </summary>
        public static void AddOrUpdateReference(XmlDocument doc, string assemblyFullName, string assemblyName) {
            RemoveReferences(doc, assemblyName);
            XmlNode itemGroup = doc.CreateElement("ItemGroup", doc.DocumentElement.NamespaceURI);
            doc.DocumentElement.AppendChild(itemGroup);
            XmlNode reference = doc.CreateElement("Reference", doc.DocumentElement.NamespaceURI);
            itemGroup.AppendChild(reference);
            XmlAttribute attr = doc.CreateAttribute("Include");
            attr.Value = assemblyFullName;
            reference.Attributes.Append(attr);
            XmlNode name = doc.CreateElement("Name", doc.DocumentElement.NamespaceURI);
            reference.AppendChild(name);
            XmlNode text = doc.CreateNode(XmlNodeType.Text, "", doc.DocumentElement.NamespaceURI);
            text.Value = assemblyName;
            name.AppendChild(text);
        }
        static void RemoveNodes(XmlDocument doc, string path) {
            XmlNodeList nodes = SelectNodes(doc, path);
            foreach(XmlNode node in nodes) {
                node.ParentNode.RemoveChild(node);
            }
        }
        /// <summary>
        /// Prefixes every step of the path with def: //Project/ItemGroup/Reference first becomes
        /// /def:/def:Project/def:ItemGroup/def:Reference, and the second Replace turns that into
        /// //def:Project/def:ItemGroup/def:Reference.
        /// </summary>
        static XmlNodeList SelectNodes(XmlDocument doc, string path) {
            XmlNamespaceManager nsmanager = new XmlNamespaceManager(doc.NameTable);
            nsmanager.AddNamespace("def", doc.DocumentElement.NamespaceURI);

            string newPath = path.Replace("/", "/def:").Replace("/def:/def:", "//def:");

            return doc.SelectNodes(newPath, nsmanager);
        }
    }
}
