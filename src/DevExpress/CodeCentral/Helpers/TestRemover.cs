/*
 * Strips NUnit test code from C# and Visual Basic sources by plain text scanning, deletes files
 * left with nothing but an empty namespace, and removes those files and the nunit.framework
 * reference from project files. TestRemoveHelper picks a remover by file extension, runs its
 * RemoveTests on each source and checks IsEmpty, then either deletes or rewrites the file.
 * Projects are patched only after every source is handled, since that step needs the full list of
 * deleted paths. The base class does the shared cutting: find a marker, find the bracketed block
 * after it by counting nested open and close tokens, and remove from the marker's line to the end
 * of that block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DevExpress.CodeCentral.Helpers {
    public abstract class TestRemoverBase {
        public abstract bool IsEmpty(string content);
        public abstract string RemoveTests(string content);
        public abstract bool ContainsTests(string content);
        /// <summary>
        /// Removes each occurrence of fixtureAttribute together with the next block delimited by
        /// openBracket and closeBracket. For a [TestFixture] line followed by a class with a braced
        /// body, the cut runs from the start of the attribute's line to just past the class's
        /// closing brace and its emptied line.
        /// </summary>
        protected string RemoveTestFixtures(string str, string fixtureAttribute, string openBracket, string closeBracket) {
            int pos = -1;
            string s = str;
            // Searching restarts at pos + 1 on the text left after each removal. A marker with no
            // block after it ends the search, since no later marker has one either.
            while(pos < (s.Length - 1) && (pos = s.IndexOf(fixtureAttribute, pos + 1)) >= 0) {
                int lineBreak = TextFilesHelper.FindLineBreak(s, pos, false);
                // When only whitespace stands between the start of its line and the marker,
                // removal starts at the start of that line, taking the indentation too.
                if(lineBreak > TextFilesHelper.FindNonEmptyChar(s, pos - 1, false))
                    pos = lineBreak + 1;
                string removed = RemoveClassDefinition(s, pos, openBracket, closeBracket);
                if(removed == s)
                    break;
                s = removed;
            }
            return s;
        }
        /// <summary>
        /// Returns str unchanged when no openBracket follows startIndex; otherwise cuts from
        /// startIndex up to the end index that FindClassDefinitionEndIndex reports.
        /// </summary>
        protected string RemoveClassDefinition(string str, int startIndex, string openBracket, string closeBracket) {
            int endIndex = FindClassDefinitionEndIndex(str, startIndex, openBracket, closeBracket);
            if(endIndex < 0)
                return str;
            return TextFilesHelper.RemoveStringPart(str, startIndex, endIndex);
        }
        /// <summary>
        /// Finds where the block opened by the first openBracket at or after startIndex ends,
        /// counting open and close tokens until the count returns to zero. For { a { b } } the
        /// count goes 1, 2, 1, 0 and the scan stops just past the last brace. Tokens are matched as
        /// plain text wherever they occur.
        /// </summary>
        protected int FindClassDefinitionEndIndex(string str, int startIndex, string openBracket, string closeBracket) {
            int pos = str.IndexOf(openBracket, startIndex);
            if(pos < 0)
                return -1;
            pos += openBracket.Length;
            int brackets = 1;
            while(pos < str.Length && brackets > 0) {
                // The open token is tested before the close token. For Visual Basic, where the
                // close token End Class contains the open token Class, the scan reaches the E
                // first, matches End Class and jumps past it, so that Class is not counted as a
                // new opening.
                if(TextFilesHelper.IsPartOfString(openBracket, str, pos)) {
                    brackets++;
                    pos += openBracket.Length;
                } else if(TextFilesHelper.IsPartOfString(closeBracket, str, pos)) {
                    brackets--;
                    pos += closeBracket.Length;
                } else
                    pos++;
            }
            // A block that never closes runs to the end of the text, so everything from the start
            // index on is removed.
            if(pos >= str.Length)
                return str.Length;
            // The end then moves forward over whitespace and one optional semicolon. If a line
            // break lies between the block and the next non-blank character, the end is pulled
            // back to just after the nearest such break, so blank lines go while the next line's
            // indentation stays.
            pos = TextFilesHelper.FindNonEmptyChar(str, pos, true);
            if(pos < str.Length && str[pos] == ';')
                pos = TextFilesHelper.FindNonEmptyChar(str, pos + 1, true);
            int lineBreak = TextFilesHelper.FindLineBreak(str, pos, false);
            if(lineBreak > TextFilesHelper.FindNonEmptyChar(str, pos - 1, false))
                pos = lineBreak + 1;
            return pos;
        }
    }
    /// <summary>
    /// Works on C# markers: attributes in square brackets, fixture bodies in braces and assertion
    /// calls in parentheses.
    /// </summary>
    public class CSTestRemover : TestRemoverBase {
        /// <summary>
        /// Treats a file as empty when at most one closing brace remains and the text contains
        /// namespace followed by a space, which fits a namespace left with nothing in it.
        /// </summary>
        public override bool IsEmpty(string content) {
            return content.IndexOf("}") == content.LastIndexOf("}") && content.IndexOf("namespace ") >= 0;
        }
        /// <summary>
        /// Fixtures go first with their whole class body, so SetUp, TearDown and Assert markers
        /// inside them are already gone; the later passes handle those outside fixture classes.
        /// </summary>
        public override string RemoveTests(string content) {
            string res = TextFilesHelper.RemoveStringPartAndEmptySpace(content, "using NUnit.Framework;");
            res = RemoveAttributeVariants(res, "TestFixture", "{", "}");
            // With [ and ] the first opening bracket found is the marker's own, so only the
            // attribute and its emptied line are removed and the method it marks stays.
            res = RemoveAttributeVariants(res, "SetUp", "[", "]");
            res = RemoveAttributeVariants(res, "TearDown", "[", "]");
            // With parentheses the cut runs from the Assert call through its matching close
            // parenthesis and a following semicolon, so the whole assertion statement goes.
            res = RemoveTestFixtures(res, "Assert.AreEqual", "(", ")");
            res = RemoveTestFixtures(res, "Assert.IsTrue", "(", ")");
            res = RemoveTestFixtures(res, "Assert.IsFalse", "(", ")");
            return res;
        }
        /// <summary>
        /// Tries four spellings of each attribute: bare, with empty parentheses, and both of those
        /// qualified with NUnit.Framework.
        /// </summary>
        string RemoveAttributeVariants(string content, string fixtureAttribute, string openBracket, string closeBracket) {
            string str = RemoveTestFixtures(content, string.Format("[{0}]", fixtureAttribute), openBracket, closeBracket);
            str = RemoveTestFixtures(str, string.Format("[{0}()]", fixtureAttribute), openBracket, closeBracket);
            str = RemoveTestFixtures(str, string.Format("[NUnit.Framework.{0}]", fixtureAttribute), openBracket, closeBracket);
            str = RemoveTestFixtures(str, string.Format("[NUnit.Framework.{0}()]", fixtureAttribute), openBracket, closeBracket);
            return str;
        }
        /// <summary>
        /// A plain substring check, so any text containing TestFixture, NUnit.Framework or Assert.,
        /// wherever it appears, counts as test code.
        /// </summary>
        public override bool ContainsTests(string content) {
            return content.Contains("TestFixture") || content.Contains("NUnit.Framework") || content.Contains("Assert.");
        }
    }
    public class VBTestRemover : TestRemoverBase {
        /// <summary>
        /// Treats a file as empty when the text End occurs at most once and a Namespace declaration
        /// is present, which fits a file reduced to an empty Namespace block.
        /// </summary>
        public override bool IsEmpty(string content) {
            return content.IndexOf("End") == content.LastIndexOf("End") && content.IndexOf("Namespace ") >= 0;
        }
        public override string RemoveTests(string content) {
            string res = TextFilesHelper.RemoveStringPartAndEmptySpace(content, "Imports NUnit.Framework");
            // A fixture is cut from its attribute line through the first Class keyword after it
            // and the matching End Class.
            res = RemoveAttributeVariants(res, "TestFixture", "Class", "End Class");
            // For SetUp and TearDown the block starts at the marker's own < and ends at > followed
            // by a space and underscore, the attribute written with a line continuation.
            res = RemoveAttributeVariants(res, "SetUp", "<", "> _");
            res = RemoveAttributeVariants(res, "TearDown", "<", "> _");
            res = RemoveTestFixtures(res, "Assert.AreEqual", "(", ")");
            res = RemoveTestFixtures(res, "Assert.IsTrue", "(", ")");
            res = RemoveTestFixtures(res, "Assert.IsFalse", "(", ")");
            return res;
        }
        string RemoveAttributeVariants(string content, string fixtureAttribute, string openBracket, string closeBracket) {
            string str = RemoveTestFixtures(content, string.Format("<{0}>", fixtureAttribute), openBracket, closeBracket);
            str = RemoveTestFixtures(str, string.Format("<{0}()>", fixtureAttribute), openBracket, closeBracket);
            str = RemoveTestFixtures(str, string.Format("<NUnit.Framework.{0}>", fixtureAttribute), openBracket, closeBracket);
            str = RemoveTestFixtures(str, string.Format("<NUnit.Framework.{0}()>", fixtureAttribute), openBracket, closeBracket);
            return str;
        }
        public override bool ContainsTests(string content) {
            return content.Contains("TestFixture") || content.Contains("NUnit.Framework") || content.Contains("Assert.");
        }
    }
    public static class TestRemoveHelper {
        /// <summary>
        /// Removers are created on first use and kept in static fields; they have no fields of
        /// their own, so one instance per language serves every file.
        /// </summary>
        static TestRemoverBase csRemover;
        static TestRemoverBase vbRemover;
        /// <summary>
        /// Returns true at the first source file whose text the matching remover reports as
        /// containing tests, and false when none does.
        /// </summary>
        public static bool ContainsTests(string path) {
            List<string> fileNames = DirectoryHelper.GetFiles(path, "*.cs;*.vb");
            for(int n = 0; n < fileNames.Count; n++) {
                string fileName = fileNames[n];
                TestRemoverBase remover = GetRemover(fileName);
                string content = TextFilesHelper.ReadToEnd(fileName);
                if(remover.ContainsTests(content))
                    return true;
            }
            return false;
        }

        public static void RemoveTests(string path) {
            List<string> fileNames = DirectoryHelper.GetFiles(path, "*.cs;*.vb");
            List<string> projectFiles = DirectoryHelper.GetFiles(path, "*.csproj;*.vbproj");
            List<string> excludedFiles = new List<string>();
            for(int n = 0; n < fileNames.Count; n++) {
                string fileName = fileNames[n];
                TestRemoverBase remover = GetRemover(fileName);
                string content = TextFilesHelper.ReadToEnd(fileName);
                content = remover.RemoveTests(content);
                // A file reduced to an empty namespace is deleted and its path recorded, so the
                // project pass below can drop its Compile entry.
                if(remover.IsEmpty(content)) {
                    excludedFiles.Add(fileName);
                    DirectoryHelper.SafeDeleteFile(fileName);
                } else {
                    TextFilesHelper.WriteToEnd(fileName, content);
                }
            }
            for(int n = 0; n < projectFiles.Count; n++) {
                ProcessProjectFile(projectFiles[n], excludedFiles);
            }
        }
        /// <summary>
        /// Chooses by extension, ignoring case; any other extension throws ArgumentException.
        /// </summary>
        static TestRemoverBase GetRemover(string fileName) {
            if(fileName.EndsWith(".cs", StringComparison.InvariantCultureIgnoreCase))
                return csRemover ?? (csRemover = new CSTestRemover());
            if(fileName.EndsWith(".vb", StringComparison.InvariantCultureIgnoreCase))
                return vbRemover ?? (vbRemover = new VBTestRemover());
            throw new ArgumentException("fileName");
        }
        /// <summary>
        /// Each project loses its nunit.framework reference and the Compile items of deleted files,
        /// then is written back without the XML declaration.
        /// </summary>
        static void ProcessProjectFile(string fileName, List<string> excludedFiles) {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
            RemoveReference(doc, "nunit.framework");
            RemoveFiles(fileName, doc, excludedFiles);
            TextFilesHelper.WriteToEnd(fileName, TextFilesHelper.SaveXmlWithoutDocDefinition(doc));
        }
        static void RemoveReference(XmlDocument doc, string assemblyName) {
            XmlNodeList nodes = SelectNodes(doc, "//Project/ItemGroup/Reference");
            foreach(XmlNode node in nodes) {
                XmlAttribute attr = node.Attributes["Include"];
                if(attr != null && attr.Value.Contains(assemblyName)) {
                    node.ParentNode.RemoveChild(node);
                }
            }
        }
        /// <summary>
        /// Include values are resolved against the project's folder unless rooted and then compared
        /// with the recorded paths as exact strings; for example, Include Tests.cs in a project
        /// under C:\s matches only the recorded path C:\s\Tests.cs.
        /// </summary>
        static void RemoveFiles(string projFileName, XmlDocument doc, List<string> excludedFiles) {
            string projPath = Path.GetDirectoryName(projFileName);
            XmlNodeList nodes = SelectNodes(doc, "//Project/ItemGroup/Compile");
            for(int n = 0; n < nodes.Count; n++) {
                XmlAttribute attr = nodes[n].Attributes["Include"];
                if(attr != null) {
                    string filePath = Path.IsPathRooted(attr.Value) ? attr.Value : Path.Combine(projPath, attr.Value);
                    if(excludedFiles.IndexOf(filePath) >= 0) {
                        nodes[n].ParentNode.RemoveChild(nodes[n]);
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same rewriting of the path to the def prefix as SolutionHelper, with def bound
        /// to the root element's namespace.
        /// </summary>
        static XmlNodeList SelectNodes(XmlDocument doc, string path) {
            XmlNamespaceManager nsmanager = new XmlNamespaceManager(doc.NameTable);
            nsmanager.AddNamespace("def", doc.DocumentElement.NamespaceURI);
            string newPath = path.Replace("/", "/def:").Replace("/def:/def:", "//def:");
            return doc.SelectNodes(newPath, nsmanager);
        }
    }
}
