/*
 * The shipped node system (NodeSystem.set, copied beside the tests as beside the program) read the
 * way ApplicationInitializer reads it, and the rules its rows must keep: the language, the keys,
 * a name property and a tab for every node type that can be created, and theme paths that the
 * shipped themes and the sample answer.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using Shared;
using Shared.DAL;
using Shared.Dynamics;
using Xunit;

/// <summary>
/// Loads the shipped NodeSystem.set from the test output folder through DataAccess.Initialize,
/// which fills the static DataAccess.dsNodeSystem, and every test loads it again. The tests check
/// that the file declares the current culture, that its keys find and refuse rows, that every node
/// type a family can create has its default property and a non-inheritable property row, that every
/// style path resolves in every shipped theme, and that the sample uses only known node types and
/// property names.
/// </summary>
public class NodeSystemTests
{
	static string Shipped(string name)
	{
		return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
	}

	static NodeSystem Load()
	{
		new DataAccess().Initialize(Shipped("NodeSystem.set"));
		return DataAccess.dsNodeSystem;
	}

	[Fact]
	public void Initialize_ReadsTheFileAndFindsTheLanguage()
	{
		NodeSystem ns = Load();

		Assert.True(ns.EnforceConstraints);
		// Exactly one Languages row must match Constants.currentCulture, which is static and set
		// outside this class.
		Assert.Single(ns.Languages.Select("LanguageName = '" + Constants.currentCulture + "'"));
		Assert.NotEmpty(ns.Properties.Rows);
	}

	[Fact]
	public void Keys_FindRowsByNumber_AndRefuseDuplicates()
	{
		NodeSystem ns = Load();

		Assert.Equal("AssessmentNode", ns.Nodes.Rows.Find("1")["NodeName"]);
		Assert.Equal(340, ns.Properties.Rows.Find(340)["PropertyID"]);
		// Node 1 already exists and constraints are enforced, so adding another row with key 1
		// throws.
		Assert.Throws<ConstraintException>(() => ns.Nodes.Rows.Add(1, "Again", false, 1));
	}

	[Fact]
	public void EveryCreatableNodeType_HasItsNamePropertyAndAPropertiesTab()
	{
		NodeSystem ns = Load();

		Assert.NotEmpty(ns.NodeFamilies.Rows);
		foreach (DataRow family in ns.NodeFamilies.Rows)
		{
			DataRow node = ns.Nodes.Rows.Find(family["ChildNodeID"]);
			int nodeID = (int) node["NodeID"];
			Assert.NotNull(ns.Properties.Rows.Find(DynamicContent.GetDefaultProperty(nodeID)));
			// At least one NodeProperties row for the node must name a property that is not
			// Inheritable, which the test takes as the node's tab.
			Assert.Contains(ns.NodeProperties.Select("NodeID = " + nodeID), tab => !(bool) ns.Properties.Rows.Find(tab["PropertyID"])["Inheritable"]);
		}
	}

	[Fact]
	public void EveryThemePath_ResolvesInTheShippedThemes()
	{
		NodeSystem ns = Load();
		string[] files = Directory.GetFiles(Shipped("Themes"), "*.qws");
		Assert.NotEmpty(files);

		foreach (string file in files)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
			nsmgr.AddNamespace("xsi", "http://www.qtistyles.example/qtistyle");
			XmlNode styles = doc.DocumentElement.SelectSingleNode("xsi:cascadingstyles", nsmgr);
			// Each non-null MappingStylePath is evaluated as an XPath from the theme's
			// cascadingstyles element and must match a node.
			foreach (DataRow row in ns.Properties.Select("MappingStylePath IS NOT NULL"))
			{
				Assert.NotNull(styles.SelectSingleNode(row["MappingStylePath"].ToString(), nsmgr));
			}
		}
	}

	[Fact]
	public void TheSample_UsesOnlyKnownNodeTypesAndProperties()
	{
		NodeSystem ns = Load();
		XmlDocument doc = new XmlDocument();
		doc.Load(Shipped(Path.Combine("Samples", "Sample.qwf")));

		// Every Node under the root's Structure/Node/Nodes is checked, which leaves out the top
		// Structure/Node itself.
		foreach (XmlNode node in doc.SelectNodes("/*/Structure/Node/Nodes//Node"))
		{
			Assert.Single(ns.Nodes.Select("NodeName = '" + node.Attributes["Type"].Value + "'"));
		}
		foreach (XmlNode property in doc.SelectNodes("//Property"))
		{
			Assert.Single(ns.Properties.Select("PropertyName = '" + property.Attributes["Name"].Value + "'"));
		}
	}
}
