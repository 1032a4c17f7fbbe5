/*
 * Converts a downloaded sample folder and then repoints its assembly references. A subclass
 * converts the directory first; afterwards project files get their DevExpress reference hint paths
 * rewritten, and web files get the DevExpress and Silverlight assemblies they name copied into a
 * Bin folder beside each web.config. Assembly metadata is read inside temporary AppDomains, one
 * per assembly directory, which stay cached in tempDomains until Dispose unloads them.
 * IAssemblyResolver maps a dll name to a path on disk, and two virtual hooks let a subclass report
 * missing assemblies or a missing Silverlight SDK.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Windows.Forms;
using System.Reflection;
using DevExpress.CodeCentral.Helpers;

namespace DevExpress.CodeCentral {
	public abstract class SampleConverterBase : IDisposable {
		readonly string sampleFolder;
		readonly IAssemblyResolver assemblyResolver;
		/// <summary>
		/// Keyed by directory path, so every assembly from one folder is inspected in the same
		/// domain.
		/// </summary>
		Dictionary<string, AppDomain> tempDomains = new Dictionary<string, AppDomain>();
		public SampleConverterBase(string sampleFolder, IAssemblyResolver assemblyResolver) {
			this.sampleFolder = sampleFolder;
			this.assemblyResolver = assemblyResolver;
		}
		protected string SampleFolder { get { return sampleFolder; } }
		protected IAssemblyResolver AssemblyResolver { get { return assemblyResolver; } }
		/// <summary>
		/// Unloads every cached domain and clears the cache, so a later GetAssemblyInfo call
		/// creates fresh domains.
		/// </summary>
		public virtual void Dispose() {
			foreach(KeyValuePair<string, AppDomain> pair in tempDomains)
				AppDomain.Unload(pair.Value);
			tempDomains.Clear();
		}
		protected abstract string ConvertDirectory();
		string EnsureBinFolder(string webConfig) {
			string webDir = Path.GetDirectoryName(webConfig);
			string bin = Path.Combine(webDir, "Bin");
			if(!Directory.Exists(bin)) {
				Directory.CreateDirectory(bin);
			}
			return bin;
		}
		/// <summary>
		/// Creates a Bin folder beside each web.config found, so a sample with several web projects
		/// gets several copy targets.
		/// </summary>
		List<string> EnsureBinFolders(List<string> files) {
			List<string> webConfigs = files.FindAll(delegate(string target) {
				return target.EndsWith("web.config", StringComparison.InvariantCultureIgnoreCase);
			});
			List<string> bins = new List<string>();
			foreach(string webConfig in webConfigs) {
				bins.Add(EnsureBinFolder(webConfig));
			}
			return bins;
		}

		protected string GetAssemblyFromReferenceNode(XmlNode xmlNode) {
			if(xmlNode.Attributes["Include"] == null) return String.Empty;
			return GetDllFromAssembly(xmlNode.Attributes["Include"].Value);
		}
		/// <summary>
		/// The Include value becomes the full assembly name read from the dll, which loads its
		/// metadata through GetAssemblyInfo.
		/// </summary>
		protected void SetAssemblyToReferenceNode(XmlNode xmlNode, string dllPath) {
			if(xmlNode.Attributes["Include"] == null)
				xmlNode.Attributes.Append(xmlNode.OwnerDocument.CreateAttribute("Include"));
			xmlNode.Attributes["Include"].Value = GetAssemblyNameFromDll(dllPath);
		}
		/// <summary>
		/// Private True makes the build copy the dll locally. HintPath points at the resolver's
		/// path, with the Silverlight variant chosen for Silverlight projects. For AgDataGrid.v8.2,
		/// Include is also rewritten from the non-Silverlight dll's full name.
		/// </summary>
		void UpdateDevExpressReference(XmlNode xmlNode, string assembly) {
			RemoveSubNodes(xmlNode, "SpecificVersion");
			SetSubnodeValue(xmlNode, "Private", "True");
			SetSubnodeValue(xmlNode, "HintPath", AssemblyResolver.Resolve(assembly, IsSilverlightApplication(xmlNode.OwnerDocument)));
			if(assembly.StartsWith("DevExpress.AgDataGrid.v8.2")) {
				SetAssemblyToReferenceNode(xmlNode, AssemblyResolver.Resolve(assembly, false));
			}
		}
		void UpdateSystemWebSilverlightReference(XmlNode xmlNode) {
			string silverlightAssemblyPath = SilverlightSDKHelper.SystemWebSilverlightPath;
			// Without an SDK path the reference is left untouched, and the subclass is told
			// through OnSystemWebSilverlightNotFound.
			if(string.IsNullOrEmpty(silverlightAssemblyPath)) {
				OnSystemWebSilverlightNotFound();
				return;
			}
			this.SetAssemblyToReferenceNode(xmlNode, silverlightAssemblyPath);
		}
		protected virtual string UpdateReference(XmlNode xmlNode) {
			string assembly = GetAssemblyFromReferenceNode(xmlNode);
			if(assembly.StartsWith("DevExpress")) {
				UpdateDevExpressReference(xmlNode, assembly);
			}
			if(assembly.StartsWith("System.Web.Silverlight")) {
				UpdateSystemWebSilverlightReference(xmlNode);
			}
			return assembly;
		}
		bool IsSilverlightApplication(XmlDocument project) {
			bool result = false;
			XmlNodeList lst = project.GetElementsByTagName("PropertyGroup");
			// A project counts as Silverlight when any PropertyGroup's ProjectTypeGuids text
			// contains the GUID, compared in lower case; the break leaves only the inner loop, and
			// result stays true.
			foreach(XmlElement element in lst) {
				foreach(XmlNode xmlNode in element.GetElementsByTagName("ProjectTypeGuids")) {
					if(xmlNode.InnerText.ToLowerInvariant().Contains("a1591282-1198-4647-a2b1-27e5ff5f6f3b")) {
						result = true;
						break;
					}
				}
			}
			return result;
		}
		void UpdateHintPath(string file) {
			XmlDocument doc = new XmlDocument();
			// A null resolver keeps loading from fetching external resources that the project file
			// refers to.
			doc.XmlResolver = null;
			doc.Load(file);
			XmlNodeList lst = doc.DocumentElement.GetElementsByTagName("ItemGroup");
			foreach(XmlNode group in lst) {
				foreach(XmlNode reference in group.ChildNodes) {
					if(reference.Name == "Reference") {
						UpdateReference(reference);
					}
				}
			}
			doc.Save(file);
		}
		List<string> GetAssembliesFromWebFileContentCore(string content, string assemblyName) {
			string lowerCaseContent = content.ToLowerInvariant();
			List<string> result = new List<string>();
			// Matching uses the lower-cased copy while the name is cut from the original, so the
			// dll name keeps its casing; e.g. Assembly="DevExpress.Web.v9.1, Version=..." yields
			// DevExpress.Web.v9.1.dll.
			int index = lowerCaseContent.IndexOf("assembly=\"" + assemblyName);
			while(index >= 0 && index < content.Length) {
				index += "assembly=\"".Length;
				int indexEnd = lowerCaseContent.IndexOf("\"", index);
				if(indexEnd > index) {
					string assembly = content.Substring(index, indexEnd - index);
					result.Add(GetDllFromAssembly(assembly));
				}
				// Searching resumes just past the previous match's prefix, and the loop ends once
				// IndexOf returns -1.
				index = lowerCaseContent.IndexOf("assembly=\"devexpress.", index);
			}
			return result;
		}
		List<string> GetAssembliesFromWebFileContent(string content) {
			List<string> result = GetAssembliesFromWebFileContentCore(content, "devexpress.");
			if(content.IndexOf("System.Web.Silverlight", StringComparison.InvariantCultureIgnoreCase) > 0)
				result.Add("System.Web.Silverlight.dll");
			return result;
		}
		void UpdateWebReferences(string file, List<string> binFolders) {
			string content = TextFilesHelper.ReadToEnd(file);
			List<string> assemblies = GetAssembliesFromWebFileContent(content);
			// Runs before copying so that dependent DevExpress dlls also land in Bin.
			AddDependingAssemblies(assemblies);
			CopyAssemblies(binFolders, assemblies);
		}
		void CorrectReferences() {
			List<string> files = DirectoryHelper.GetFiles(SampleFolder);
			List<string> binFolders = EnsureBinFolders(files);
			foreach(string file in files) {
				// The checks read the lower-cased name, so they need no case handling.
				string name = file.ToLowerInvariant();
				if(name.EndsWith(".csproj") || name.EndsWith(".vbproj")) {
					UpdateHintPath(file);
				}
				if(name.EndsWith(".aspx") || name.EndsWith(".ascx") || name.EndsWith("web.config") || name.EndsWith(".skin")) {
					UpdateWebReferences(file, binFolders);
				}
			}
		}
		/// <summary>
		/// The loop bound is re-read on each pass, so references appended here are expanded in
		/// turn, giving the transitive set; the Contains check keeps each dll once, which lets the
		/// loop end.
		/// </summary>
		void AddDependingAssemblies(List<string> assemblies) {
			for(int i = 0; i < assemblies.Count; i++) {
				if(assemblies[i].StartsWith("DevExpress.")) {
					AssemblyFileInfo info = GetAssemblyInfo(AssemblyResolver.Resolve(assemblies[i], false));
					foreach(string referenceName in info.References) {
						if(referenceName.StartsWith("DevExpress.") && !assemblies.Contains(referenceName + ".dll")) {
							assemblies.Add(referenceName + ".dll");
						}
					}
				}
			}
		}
		/// <summary>
		/// Other names get null, and File.Exists(null) is false, so CopyAssemblies skips them.
		/// </summary>
		string CopyAssembliesGetSrcDllName(string assembly) {
			if(assembly.StartsWith("DevExpress", StringComparison.InvariantCultureIgnoreCase)) {
				return AssemblyResolver.Resolve(assembly, false);
			}
			if(assembly.StartsWith("System.Web.Silverlight", StringComparison.InvariantCultureIgnoreCase)) {
				return SilverlightSDKHelper.SystemWebSilverlightPath;
			}
			return null;
		}
		void CopyAssemblies(List<string> binFolders, List<string> assemblies) {
			foreach(string binFolder in binFolders) {
				foreach(string assembly in assemblies) {
					string srcDllName = CopyAssembliesGetSrcDllName(assembly);
					string destDllName = Path.Combine(binFolder, assembly);
					// A copy is skipped when the source is missing, and a dll already in Bin is
					// never overwritten.
					if(File.Exists(srcDllName) && !File.Exists(destDllName)) {
						File.Copy(srcDllName, destDllName, false);
					}
				}
			}
		}
		string GetDllFromAssembly(string assembly) {
			int index = assembly.IndexOf(',');
			return (index > 0 ? assembly.Substring(0, index) : assembly) + ".dll";
		}
		protected string GetAssemblyNameFromDll(string dllPath) {
			AssemblyFileInfo info = GetAssemblyInfo(dllPath);
			return info.FullName;
		}
		protected void SetSubnodeValue(XmlNode xmlNode, string subName, string newValue) {
			// The prefix def is bound to the node's namespace because XPath cannot match elements
			// of a default namespace without a prefix. The descendant axis takes the first match
			// at any depth, and a missing element is created as a direct child.
			XmlNamespaceManager mng = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
			mng.AddNamespace("def", xmlNode.NamespaceURI);
			XmlNode sub = xmlNode.SelectSingleNode("descendant::def:" + subName, mng);
			if(sub == null) {
				sub = xmlNode.OwnerDocument.CreateElement(subName, xmlNode.NamespaceURI);
				xmlNode.AppendChild(sub);
			}
			sub.InnerText = newValue;
		}
		protected void RemoveSubNodes(XmlNode xmlNode, string subName) {
			XmlNamespaceManager mng = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
			mng.AddNamespace("def", xmlNode.NamespaceURI);
			// Only direct children are removed, unlike the descendant search in SetSubnodeValue.
			XmlNodeList lst = xmlNode.SelectNodes("child::def:" + subName, mng);
			foreach(XmlNode node in lst) {
				xmlNode.RemoveChild(node);
			}
		}
		protected AssemblyFileInfo GetAssemblyInfo(string assemblyFile) {
			string path = Path.GetDirectoryName(assemblyFile);
			AppDomain appdomain = null;
			if(tempDomains.ContainsKey(path)) {
				appdomain = tempDomains[path];
			} else {
				AppDomainSetup setup = new AppDomainSetup();
				setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
				setup.PrivateBinPath = path;
				appdomain = AppDomain.CreateDomain("AssemblyInfoCollector", null, setup);
				tempDomains.Add(path, appdomain);
			}
			// The collector is created inside the chosen domain and Collect runs there through
			// DoCallBack, so whatever it loads belongs to a domain that Dispose can unload. A
			// FileNotFoundException goes to OnMissingAssembliesFound, and the partly filled result
			// is still returned.
			AssemblyFileInfo res = (AssemblyFileInfo)appdomain.CreateInstanceAndUnwrap(typeof(AssemblyFileInfo).Assembly.FullName, typeof(AssemblyFileInfo).FullName);
			res.AssemblyFile = assemblyFile;
			try {
				appdomain.DoCallBack(new CrossAppDomainDelegate(res.Collect));
			} catch(FileNotFoundException ex) {
				OnMissingAssembliesFound(ex);
			}
			return res;
		}
		protected virtual void OnMissingAssembliesFound(FileNotFoundException e) { 
		}
		protected virtual void OnSystemWebSilverlightNotFound() { 
		}
		/// <summary>
		/// A non-empty message from ConvertDirectory counts as failure and skips reference
		/// correction; an empty string means success.
		/// </summary>
		public string ConvertSample() {
			string message = ConvertDirectory();
			if(!String.IsNullOrEmpty(message)) return message;
			CorrectReferences();
			return String.Empty;
		}
	}
}
