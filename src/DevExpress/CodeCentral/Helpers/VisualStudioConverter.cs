/*
 * Rewrites the version markers in every solution and C# or Visual Basic project file under a
 * folder so they target one Visual Studio release. The abstract base does the text and XML edits,
 * while each subclass supplies only the five version strings for its release; CreateConverter maps
 * the version enum to a subclass. Solutions are edited as text around their Format Version and #
 * Visual Studio headers, and projects as XML through the ToolsVersion attribute, ProductVersion
 * and WebApplications import paths. Every file is overwritten in place.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DevExpress.CodeCentral.Helpers {
    public abstract class VisualStudioConverter {
        protected abstract string GetVSVersion();
        protected abstract string GetVSShortVersion();
        protected abstract string GetVSYear();
        protected abstract string GetSolutionFormatVersion();
        protected abstract string GetFrameworkVersion();

        /// <summary>
        /// Replaces the number after Format Version up to its .00 ending; for example, Format
        /// Version 10.00 becomes Format Version 11.00 with the 2010 converter.
        /// </summary>
        private void ConvertSln(string path) {
            if(!path.EndsWith(".sln", StringComparison.InvariantCultureIgnoreCase))
                throw new ArgumentException("This method can convert .sln files only");
            string content = TextFilesHelper.ReadToEnd(path);
            int verPos = content.IndexOf("Format Version");
            if(verPos >= 0) {
                int endOfVerPos = content.IndexOf(".00", verPos) + 3;
                content = content.Substring(0, verPos) + "Format Version " + this.GetSolutionFormatVersion() + content.Substring(endOfVerPos);
            }
            // The year after # Visual Studio is taken as five characters, a space and four digits,
            // so # Visual Studio 2008 becomes # Visual Studio 2010.
            int vsVersionPos = content.IndexOf("# Visual Studio");
            if(vsVersionPos >= 0) {
                int endOfVSVerPos = vsVersionPos + "# Visual Studio".Length + 5;
                content = content.Substring(0, vsVersionPos) + "# Visual Studio " + this.GetVSYear() + content.Substring(endOfVSVerPos);
            }
            // The file is written back in the encoding it was read in.
            TextFilesHelper.WriteToEnd(path, content, TextFilesHelper.GetFileEncoding(path));
        }
        private void ConvertProj(string path) {
            if(!path.EndsWith(".csproj", StringComparison.InvariantCultureIgnoreCase) && !path.EndsWith(".vbproj", StringComparison.InvariantCultureIgnoreCase))
                throw new ArgumentException("This method can convert .csproj and .vbproj files only");
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path);
            // A missing ToolsVersion attribute is created first, so the assignment below always
            // finds one.
            if(doc.DocumentElement.Attributes["ToolsVersion"] == null) {
                XmlAttribute attr = doc.CreateAttribute("ToolsVersion");
                doc.DocumentElement.Attributes.Append(attr);
            }
            doc.DocumentElement.Attributes["ToolsVersion"].Value = GetFrameworkVersion();
            XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
            manager.AddNamespace("def", doc.DocumentElement.NamespaceURI);
            // Only the first ProductVersion under a PropertyGroup that is a direct child of the
            // root is updated, and only when it has a child node holding the value.
            XmlNode prodVerNode = doc.DocumentElement.SelectSingleNode("child::def:PropertyGroup/child::def:ProductVersion", manager);
            if(prodVerNode != null && prodVerNode.FirstChild != null)
                prodVerNode.FirstChild.Value = GetVSVersion();
            XmlNodeList importNodes = doc.DocumentElement.SelectNodes("child::def:Import", manager);
            for(int i = 0; i < importNodes.Count; i++) {
                XmlAttribute importAttr = importNodes[i].Attributes["Project"];
                if(importAttr != null) {
                    // An import path such as Microsoft\VisualStudio\v9.0\WebApplications\... gets
                    // its version folder swapped, giving
                    // Microsoft\VisualStudio\v10.0\WebApplications\... for 2010; imports without
                    // both markers are left unchanged.
                    int vsPos = importAttr.Value.IndexOf(@"Microsoft\VisualStudio\");
                    if(vsPos >= 0) {
                        int endOfVSPos = importAttr.Value.IndexOf(@"\WebApplications", vsPos);
                        if(endOfVSPos >= 0)
                            importAttr.Value = importAttr.Value.Substring(0, vsPos) + @"Microsoft\VisualStudio\" + GetVSShortVersion() + importAttr.Value.Substring(endOfVSPos);
                    }
                }
            }
            doc.Save(path);
        }
        /// <summary>
        /// All three file lists are gathered before any file changes; solutions are converted
        /// first, then C# and Visual Basic projects.
        /// </summary>
        public void ConvertFolder(string path) {
            List<string> slnFiles = DirectoryHelper.GetFiles(path, "*.sln");
            List<string> csProjFiles = DirectoryHelper.GetFiles(path, "*.csproj");
            List<string> vbProjFiles = DirectoryHelper.GetFiles(path, "*.vbproj");
            foreach(string file in slnFiles) {
                ConvertSln(file);
            }
            foreach(string file in csProjFiles) {
                ConvertProj(file);
            }
            foreach(string file in vbProjFiles) {
                ConvertProj(file);
            }
        }
        /// <summary>
        /// Any value other than VS2005, VS2008 or VS2010 falls back to the 2008 converter.
        /// </summary>
        public static VisualStudioConverter CreateConverter(TelveTec.VisualStudioVersion version) {
            switch(version) {
                case TelveTec.VisualStudioVersion.VS2005:
                    return new VisualStudioConverter2005();
                case TelveTec.VisualStudioVersion.VS2008:
                    return new VisualStudioConverter2008();
                case TelveTec.VisualStudioVersion.VS2010:
                    return new VisualStudioConverter2010();
                default:
                    return new VisualStudioConverter2008();
            }
        }
    }
    /// <summary>
    /// Each subclass gives the year for the solution header, the full product version, the short
    /// folder name used in import paths, the solution format number and the ToolsVersion value.
    /// </summary>
    public class VisualStudioConverter2005 : VisualStudioConverter {
        protected override string GetVSYear() { return "2005"; }
        protected override string GetVSVersion() { return "8.0.50727"; }
        protected override string GetVSShortVersion() { return "v8.0"; }
        protected override string GetSolutionFormatVersion() { return "9.00"; }
        protected override string GetFrameworkVersion() { return "2.0"; }
    }
    public class VisualStudioConverter2008 : VisualStudioConverter {
        protected override string GetVSYear() { return "2008"; }
        protected override string GetVSVersion() { return "9.0.30729"; }
        protected override string GetVSShortVersion() { return "v9.0"; }
        protected override string GetSolutionFormatVersion() { return "10.00"; }
        protected override string GetFrameworkVersion() { return "3.5"; }
    }
    public class VisualStudioConverter2010 : VisualStudioConverter {
        protected override string GetVSYear() { return "2010"; }
        protected override string GetVSVersion() { return "10.0.30306.1"; }
        protected override string GetVSShortVersion() { return "v10.0"; }
        protected override string GetSolutionFormatVersion() { return "11.00"; }
        protected override string GetFrameworkVersion() { return "4.0"; }
    }
}
