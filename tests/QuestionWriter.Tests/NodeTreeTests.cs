/*
 * J7: the node tree of a document window edited through its node menu (opened by a right click),
 * the Edit menu and drag and drop; then the refusals the tree editing makes, and copies, cuts and
 * drops between two documents with their references rewritten.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Crownwood.Magic.Menus;
using QuestionWriter;
using Shared;
using Shared.Controls;
using Xunit;
using static Shared.Miscellenous.Messages;

public class NodeTreeTests
{
	/// <summary>
	/// Calls the New handler directly, with the Default theme remembered, so no theme dialog
	/// appears. It returns the tree of the window just created.
	/// </summary>
	static NodeTreeView NewDocument(MainForm form)
	{
		ProgramSettings.lastQwsPath = Ui.Dir + "Themes/Default.qws";
		form.mnuNew_Click(null, null);
		return ((SimpleChildForm)form.ActiveMdiChild).SimpleView.NodeTreeView;
	}

	static void Close(MainForm form)
	{
		// Closing each changed window raises a save prompt, so a No is given before each close.
		foreach (Form child in form.MdiChildren)
		{
			Ui.Answer(DialogResult.No);
			child.Close();
		}
		form.Close();
	}

	static void Raise(Control control, string handler, EventArgs e)
	{
		// Invokes the protected On… method declared on Control. Reflection dispatches virtually,
		// so the tree's own override runs just as it would for real input.
		typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
	}

	/// <summary>A click on the node, scrolled into view first.</summary>
	static void Click(TreeNode node, MouseButtons button)
	{
		// Expands the node's parents and scrolls it into view, so that Bounds lies inside the
		// client area and the point below hits this node.
		node.EnsureVisible();
		// Two pixels inside the row's top left corner, with one click and no wheel delta.
		MouseEventArgs e = new MouseEventArgs(button, 1, node.Bounds.X + 2, node.Bounds.Y + 2, 0);
		Raise(node.TreeView, "OnMouseDown", e);
		Raise(node.TreeView, "OnMouseUp", e);
	}

	/// <summary>A right click on the node; returns the commands of the node menu it opens.</summary>
	static MenuCommandCollection RightClick(TreeNode node)
	{
		Click(node, MouseButtons.Right);
		// After the right click, the tree's node menu holds the commands built for that node, with
		// each Visible set for it.
		return ((NodeTreeView)node.TreeView).NodeContextMenu.MenuCommands;
	}

	static MenuCommand Item(MenuCommandCollection commands, string text)
	{
		// Single throws unless exactly one command carries the text, so a missing or duplicated
		// command fails the test.
		return commands.Cast<MenuCommand>().Single(c => c.Text == text);
	}

	/// <summary>Chooses the command as its item in the shown menu does.</summary>
	static void Choose(MenuCommand command)
	{
		// OnClick is internal to MenuCommand. Through reflection it raises Click with the command
		// as the sender, which is what the popup's strip item does.
		typeof(MenuCommand).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, null);
	}

	static void Choose(TreeNode node, string command)
	{
		// Command names are keys; MenusManager turns them into the text the menu shows.
		Choose(Item(RightClick(node), MenusManager.GetString(command)));
	}

	static void MainMenu(Form form, string menu, string item)
	{
		// PerformClick raises the bar item's Click, which its MenuCommand passes on as its own
		// Click.
		form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == MenusManager.GetString(menu))
			.MenuItems.Cast<MenuItem>().Single(m => m.Text == MenusManager.GetString(item)).PerformClick();
	}

	/// <summary>Drops the node on the target's row three quarters down, at x in the target tree.</summary>
	static void Drop(TreeNode node, TreeNode target, int x)
	{
		target.EnsureVisible();
		// DragEventArgs carries screen coordinates, so the point is converted. Three quarters of
		// the way down the target's row.
		System.Drawing.Point p = target.TreeView.PointToScreen(new System.Drawing.Point(x, target.Bounds.Y + target.Bounds.Height * 3 / 4));
		// The data is the TreeNode itself, with Move and Copy allowed and no keys held.
		DragEventArgs e = new DragEventArgs(new DataObject(node), 0, p.X, p.Y, DragDropEffects.Move | DragDropEffects.Copy, DragDropEffects.None);
		// DragEnter comes first, as in a real drag, and DragDrop follows it.
		Raise(target.TreeView, "OnDragEnter", e);
		Raise(target.TreeView, "OnDragDrop", e);
	}

	/// <summary>A node under the parent, as the New submenu adds it.</summary>
	static TreeNode Add(TreeNode parent, string type, string nid)
	{
		NodeTreeView tree = (NodeTreeView)parent.TreeView;
		// AddNode adds under the selected node and selects what it made, so SelectedNode
		// afterwards is the new node.
		tree.SelectedNode = parent;
		tree.AddNode(type, nid);
		return tree.SelectedNode;
	}

	/// <summary>A reference from a property of one node to another node, as the property editors keep it.</summary>
	static void Refer(TreeNode from, TreeNode to, string property)
	{
		XmlDocument doc = Xml(from).OwnerDocument;
		// The property's value is the target's id, and a matching Reference is added under
		// References with content type "Options". Deletes and copies use that Reference to find
		// the link.
		XmlNode value = PropertyShared.CreatePropertyNode(doc, property);
		value.Attributes["value"].Value = Id(to);
		Xml(from).SelectSingleNode("Properties").AppendChild(value);
		doc.DocumentElement.SelectSingleNode("References").AppendChild(NodeShared.CreateNewReferenceNode(doc, Id(from), Id(to), "Options", property, Id(to)));
	}

	static XmlNode Xml(TreeNode node) { return (XmlNode)node.Tag; }

	static void Set(TreeNode node, string property, string value)
	{
		XmlNode p = PropertyShared.CreatePropertyNode(Xml(node).OwnerDocument, property);
		p.Attributes["value"].Value = value;
		Xml(node).SelectSingleNode("Properties").AppendChild(p);
	}

	static string Id(TreeNode node) { return Xml(node).Attributes["id"].Value; }

	static string Value(TreeNode node, string property)
	{
		// The property name is placed straight into the XPath, so it must not contain a quote.
		// Returns null when the node has no such property.
		XmlNode value = Xml(node).SelectSingleNode("Properties/Property[@Name='" + property + "']/@value");
		return value == null ? null : value.Value;
	}

	static string[] Types(TreeNode node)
	{
		// The Type of each direct child, in document order.
		return Xml(node).SelectNodes("Nodes/Node/@Type").Cast<XmlNode>().Select(a => a.Value).ToArray();
	}

	/// <summary>
	/// Each reference as "referrer&gt;referenced", in document order, so the order in which pastes
	/// append them is checked too.
	/// </summary>
	static string[] References(NodeTreeView tree)
	{
		return tree.XmlDocument.SelectNodes("//References/Reference").Cast<XmlNode>()
			.Select(r => r.Attributes["ReferencerID"].Value + ">" + r.Attributes["ReferencedID"].Value).ToArray();
	}

	static string Message(string text, string title)
	{
		// Matches how a captured message reads: the title, a colon, then the text.
		return MessageManager.GetString(title) + ": " + MessageManager.GetString(text);
	}

	[Fact]
	public void J7_AddMoveCopyPasteAndDeleteNodesInTheTree()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			NodeTreeView tree = NewDocument(form);
			TreeNode root = tree.Nodes[0];

			MenuCommandCollection menu = RightClick(root);
			// The root offers no visible Delete. Cut shows the icon that htMenuIcons gives for
			// "Cut".
			Assert.False(Item(menu, MenusManager.GetString("Delete")).Visible);
			Assert.Equal(Constants.htMenuIcons["Cut"], Item(menu, MenusManager.GetString("Cut")).ImageIndex);
			MenuCommandCollection categories = Item(menu, MenusManager.GetString("New")).MenuCommands;
			Assert.False(Item(categories, "Content").Visible);
			// The question types are read once from the root's New submenu and each is then added
			// under the section.
			string[] questions = Item(categories, "Questions").MenuCommands.Cast<MenuCommand>().Select(c => c.Text).ToArray();
			Choose(Item(Item(categories, "Structure").MenuCommands, "Section"));
			TreeNode section = tree.SelectedNode;
			Assert.Same(root, section.Parent);
			Assert.Equal("New Section", Value(section, "SectionTitle"));
			Assert.True(tree.HasChanges);
			foreach (string question in questions)
			{
				Choose(Item(Item(Item(RightClick(section), MenusManager.GetString("New")).MenuCommands, "Questions").MenuCommands, question));
				Assert.Same(section, tree.SelectedNode.Parent);
				Assert.Equal("New question", Value(tree.SelectedNode, "QuestionText"));
			}

			// Every add selects its new node, so this is the question added last, which ends the
			// section.
			TreeNode essay = tree.SelectedNode;
			// MoveUp puts it ahead of the type listed before it. Duplicate then adds a copy as the
			// section's last child and selects it, which gives the order checked below.
			Choose(essay, "MoveUp");
			Choose(essay, "Duplicate");
			Assert.Equal(new[] { "QEFIBQuestion", "QEMatchingQuestion", "QESequencingQuestion", "QEMultipleChoiceQuestion",
				"QEMultipleResponseQuestion", "QETrueFalseQuestion", "QEEssayQuestion", "QEPartialCreditQuestion", "QEEssayQuestion" }, Types(section));
			Assert.Same(section.LastNode, tree.SelectedNode);

			// The left click goes through the mouse handlers and selects the section.
			Click(section, MouseButtons.Left);
			Assert.Same(section, tree.SelectedNode);
			MainMenu(form, "Edit", "Copy");
			tree.SelectedNode = root;
			// Pasting on the root adds the copy as the root's last child.
			MainMenu(form, "Edit", "Paste");
			TreeNode copy = root.LastNode;
			tree.SelectedNode = copy.FirstNode;
			// The confirmation is answered Yes in advance, so the copy's first question is
			// deleted.
			Ui.Answer(DialogResult.Yes);
			MainMenu(form, "Edit", "Delete");
			Assert.Equal(Message("ConfirmDelete", "ConfirmDeleteTitle"), Ui.Messages.Last());
			Choose(root, "ExpandAll");
			Assert.True(copy.IsExpanded);

			Assert.Equal(new[] { "SectionNode", "SectionNode" }, Types(root));
			// The copy lacks only its first question, the one deleted above.
			Assert.Equal(Types(section).Skip(1), Types(copy));
			Assert.Equal(copy.Nodes.Count, Types(copy).Length);
			// Pasted nodes get new ids, not the ids of the nodes they were copied from.
			Assert.NotEqual(Id(section.LastNode), Id(copy.LastNode));
			Close(form);
		});
	}

	[Fact]
	public void NodeTree_RefusesParentUnderChildChildTheParentMayNotHoldAndDeletingTheAssessment()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			NodeTreeView tree = NewDocument(form);
			TreeNode root = tree.Nodes[0], section = Add(root, "SectionNode", "2");
			TreeNode page = Add(section, "PageNode", "3"), question = Add(section, "QEEssayQuestion", "49");
			// The question refers to the page through its Jump property.
			Refer(question, page, "Jump");
			// A snapshot; every refusal that follows must leave the XML exactly as it is now.
			string before = tree.XmlDocument.OuterXml;

			// A page offers only Content under New, and a question offers no New at all.
			Assert.Equal(new[] { "Content" }, Item(RightClick(page), MenusManager.GetString("New")).MenuCommands.Cast<MenuCommand>().Where(c => c.Visible).Select(c => c.Text));
			Assert.False(Item(RightClick(question), MenusManager.GetString("New")).Visible);
			// A section pasted onto its own child is refused with ParentUnderChild.
			Choose(section, "Cut");
			Choose(question, "Paste");
			Assert.Equal(Message("ParentUnderChild", "NodeManError"), Ui.Messages.Last());
			// A question can go under a page neither by copy nor by cut.
			Choose(question, "Copy");
			Choose(page, "Paste");
			Assert.Equal(Message("NodeCantBePasted", "NodeValidationFailed"), Ui.Messages.Last());
			Choose(question, "Cut");
			Choose(page, "Paste");
			Assert.Equal(Message("NodeCantBePasted", "NodeValidationFailed"), Ui.Messages.Last());
			// The cut question moves under the root, then goes back under the section as its last
			// child. That restores the original order, so the snapshot still matches.
			Choose(root, "Paste");
			Assert.Same(root, question.Parent);
			Choose(question, "Cut");
			Choose(section, "Paste");
			tree.SelectedNode = root;
			tree.DeleteSelectedNode();
			Assert.Equal(Message("CantDelete", "CantDeleteTitle"), Ui.Messages.Last());
			// With no Yes given to the confirmation, the page is not deleted.
			Choose(page, "Delete");
			Assert.Equal(before, tree.XmlDocument.OuterXml);

			// A referenced node is not refused: its references and the referring property go with it.
			Ui.Answer(DialogResult.Yes);
			// The delete goes ahead, and it removes the Reference and the question's Jump property
			// along with the page.
			Choose(page, "Delete");
			Assert.Equal(new[] { question }, section.Nodes.Cast<TreeNode>());
			Assert.Empty(References(tree));
			Assert.Null(Value(question, "Jump"));
			Close(form);
		});
	}

	[Fact]
	public void NodeTree_CopiesCutsAndDropsWithinAndBetweenDocumentsRewriteTheReferences()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			NodeTreeView a = NewDocument(form);
			TreeNode section = Add(a.Nodes[0], "SectionNode", "2");
			TreeNode q1 = Add(section, "QEMultipleChoiceQuestion", "45"), q2 = Add(section, "QETrueFalseQuestion", "47");
			TreeNode q3 = Add(a.Nodes[0], "QEEssayQuestion", "49");
			// The Branch target lies inside the section, while the Jump target lies outside it.
			Refer(q1, q2, "Branch");
			Refer(q1, q3, "Jump");

			// In the copy, Branch is rewritten to the copy's own second question, while the Jump
			// still points at q3, which is outside the copy; both new references follow the
			// originals.
			Choose(section, "Copy");
			Choose(a.Nodes[0], "Paste");
			TreeNode copy = a.Nodes[0].LastNode;
			Assert.Equal(Id(copy.LastNode), Value(copy.FirstNode, "Branch"));
			Assert.Equal(new[] { Id(q1) + ">" + Id(q2), Id(q1) + ">" + Id(q3), Id(copy.FirstNode) + ">" + Id(copy.LastNode), Id(copy.FirstNode) + ">" + Id(q3) }, References(a));

			NodeTreeView b = NewDocument(form);
			// Both documents hold a resource named Sam's.png, but with different values. Pasting
			// into b must keep a's value under a new name.
			a.XmlDocument.DocumentElement["Resources"].InnerXml += "<pair name=\"Sam's.png\" value=\"QQ==\" />";
			b.XmlDocument.DocumentElement["Resources"].InnerXml += "<pair name=\"Sam's.png\" value=\"Qg==\" />";
			Set(copy.FirstNode, "QuestionImage", "Sam's.png");
			Set(copy.LastNode, "QuestionImage", "Sam's.png");
			// Cut and pasted into b, the section leaves a. The resource is renamed Sam's-001.png
			// in b, and both properties follow the new name.
			Choose(copy, "Cut");
			Choose(b.Nodes[0], "Paste");
			Assert.Equal(new[] { "SectionNode", "QEEssayQuestion" }, Types(a.Nodes[0]));
			TreeNode moved = b.Nodes[0].FirstNode;
			Assert.Equal("QQ==", b.XmlDocument.SelectSingleNode("//Resources/pair[@name=\"Sam's-001.png\"]/@value").Value);
			Assert.Equal(new[] { "Sam's-001.png", "Sam's-001.png" }, new[] { Value(moved.FirstNode, "QuestionImage"), Value(moved.LastNode, "QuestionImage") });
			// Ids made in b start with b's UniqueID followed by a hyphen.
			Assert.StartsWith(b.XmlDocument.SelectSingleNode("//Settings/UniqueID").InnerText + "-", Id(moved.FirstNode));
			Assert.Equal(Id(moved.LastNode), Value(moved.FirstNode, "Branch"));
			// The Jump target does not exist in b, so that property is dropped, and only the
			// Branch reference remains.
			Assert.Null(Value(moved.FirstNode, "Jump"));
			Assert.Equal(new[] { Id(moved.FirstNode) + ">" + Id(moved.LastNode) }, References(b));

			// Dropped at the left of q1's row, q3 goes in after q1 as the section's second child,
			// in the XML as well as in the tree.
			Drop(q3, q1, q1.Bounds.X + 2);
			Assert.Same(q3, section.Nodes[1]);
			Assert.Same(Xml(q3), Xml(section).SelectSingleNode("Nodes/Node[2]"));
			// Dropped in b to the right of b's root, q2 stays in a, and b's root gains a
			// true/false question of its own.
			Drop(q2, b.Nodes[0], b.Nodes[0].Bounds.Right + 20);
			Assert.Same(section, q2.Parent);
			Assert.Equal(new[] { "SectionNode", "QETrueFalseQuestion" }, Types(b.Nodes[0]));
			Assert.True(a.HasChanges && b.HasChanges);

			// A node cut and pasted last under its own parent moves there and is then copied.
			Choose(q1, "Cut");
			Choose(section, "Paste");
			Assert.Equal(new[] { q3, q2, q1 }, section.Nodes.Cast<TreeNode>());
			Choose(section, "Paste");
			Assert.Equal(new[] { "QEEssayQuestion", "QETrueFalseQuestion", "QEMultipleChoiceQuestion", "QEMultipleChoiceQuestion" }, Types(section));
			Close(form);
		});
	}

	[Fact]
	public void StandardView_TheTreeFillsTheRoomLeftOfTheSplitterAndPane()
	{
		Ui.Run(() =>
		{
			// After layout, the tree's right edge meets the splitter, and the splitter's right
			// edge meets the properties pane.
			StandardView view = new StandardView();
			view.PerformLayout();
			Control tree = view.Controls.OfType<NodeTreeView>().Single();
			Control splitter = view.Controls.OfType<CollapsibleSplitter>().Single();
			Assert.Equal(splitter.Left, tree.Right);
			Assert.Equal(view.Controls.OfType<PanelPropertiesWindow>().Single().Left, splitter.Right);
		});
	}
}
