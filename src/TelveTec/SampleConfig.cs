/*
 * Holds the settings of a sample, read from the sample.config XML entry inside its zip archive.
 * The stream overload fills the fields from the root element's direct children by element name and
 * ignores unknown names. A later duplicate overwrites an earlier one, while repeated version lists
 * append to the same list.
 */
using System;
using System.IO;
using System.Xml;
using Icsc = ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using TelveTec.Helpers;
using DevExpress.CodeCentral.Helpers;

namespace TelveTec {
	public class SampleConfig {
		#region Props
		public Guid ExampleOid;
		public string ExampleID = string.Empty;
		public string ExampleUrl = string.Empty;
		public string Name = string.Empty;
		public string Description = string.Empty;

		List<string> supportedVersions = new List<string>();
		List<VisualStudioVersion> supportedIDEs = new List<VisualStudioVersion>();

		public string ProductName = string.Empty;
		public DXTechnology Technology;

		public string RequiredExampleRunnerVersion = string.Empty;

		public bool KeepNUnitTests = false;
		public List<string> SupportedVersions { get { return supportedVersions; } }
		public List<VisualStudioVersion> SupportedIDEs { get { return supportedIDEs; } }
		#endregion
		public static SampleConfig LoadConfig(string sampleFile, string currentAssemblyVersion) {
			using(Icsc.ZipFile zip = new Icsc.ZipFile(sampleFile)) {
				// The entry lookup ignores case. A missing entry returns null, which
				// OpenExampleCommand reports as an invalid sample.
				int i = zip.FindEntry("sample.config", true);
				if(i < 0)
					return null;
				using(Stream stream = zip.GetInputStream(i))
					return LoadConfig(stream, currentAssemblyVersion);
			}
		}
		public static SampleConfig LoadConfig(Stream stream, string currentAssemblyVersion) {
			XmlDocument xml = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched.
			xml.XmlResolver = null;
			xml.Load(stream);

			SampleConfig config = new SampleConfig();
			foreach(XmlNode node in xml.DocumentElement.ChildNodes) {
				switch(node.Name) {
					case "ExampleOid":
						// ExampleOid, Technology and the Version and IDE items read their first
						// child's value, so an empty element throws. A malformed Guid or an
						// unknown technology name also throws.
						config.ExampleOid = new Guid(node.FirstChild.Value);
						break;
					case "ExampleID":
						config.ExampleID = node.InnerText;
						break;
					case "Name":
						config.Name = node.InnerText;
						break;
					case "Description":
						// Only the first child node is read, such as a text or CDATA node. An
						// empty description keeps the default empty string.
						if(node.FirstChild == null || string.IsNullOrEmpty(node.FirstChild.Value))
							break;
						config.Description = node.FirstChild.Value;
						break;
					case "ExampleUrl":
						config.ExampleUrl = node.InnerText;
						break;
					case "SupportedVersions":
						LoadSupportedVersions(config.SupportedVersions, node);
						break;
					case "SupportedIDEs":
						LoadSupportedIDEs(config.SupportedIDEs, node);
						break;
					case "ProductName":
						config.ProductName = node.InnerText;
						break;
					case "Technology":
						config.Technology = (DXTechnology)Enum.Parse(typeof(DXTechnology), node.FirstChild.Value);
						break;
					case "RequiredExampleRunnerVersion":
						config.RequiredExampleRunnerVersion = node.InnerText;
						break;
					case "KeepNUnitTests":
						// An unparseable value leaves false.
						if(!bool.TryParse(node.InnerText, out config.KeepNUnitTests))
							config.KeepNUnitTests = false;
						break;
				}
			}
			// A missing runner version defaults to the current one passed in.
			if(string.IsNullOrEmpty(config.RequiredExampleRunnerVersion))
				config.RequiredExampleRunnerVersion = currentAssemblyVersion;
			return config;
		}
		private static void LoadSupportedVersions(List<string> list, XmlNode parent) {
			foreach(XmlNode versionNode in parent.ChildNodes) {
				if(versionNode.Name != "Version")
					continue;
				list.Add(versionNode.FirstChild.Value);
			}
			// Sorted in ascending order, so the last entry is the highest version.
			list.Sort(new ExampleVersionComparer());
		}
		private static void LoadSupportedIDEs(List<VisualStudioVersion> list, XmlNode parent) {
			foreach(XmlNode versionNode in parent.ChildNodes) {
				if(versionNode.Name != "IDE")
					continue;
				list.Add(VisualStudioHelper.Active.ConvertStringToVersion(versionNode.FirstChild.Value));
			}
			// Sorted by enum value.
			list.Sort();
		}
	}
}
