/*
 * Moves property values between editor controls and the Property elements of the XML node selected
 * in a properties window. Each editor's Tag holds a DataRow describing one property, and the
 * owning IPropertiesWindow is found by walking up the control's Parent chain. LoadValue resolves
 * that window's styles and calls GetValue, which reads the node's own element, a cascading style
 * for external references, or the node two levels up when inheritance is on. SaveValue writes an
 * editor's value back, and the checkbox handler switches editors between an own value and an
 * inherited one.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Drawing;

using Shared.Dynamics;
using Shared.Controls;


namespace Shared
{
	public class PropertyShared
	{
		/// <summary>
		/// Private, so the class is used only through its static members.
		/// </summary>
		private PropertyShared()
		{}

		/// <summary>
		/// Fetches the value from a control, and stores it back to the correct node.
		/// IF the value exist, sets the value,
		/// IF the node is not inheritable and the value does not exist, creates new Property, appends to Properties node, and sets the value
		/// where value attribute type of Property node is XmlNode, and value of the control can be ReferenceType or ValueType(both has tostring method defined)
		/// </summary>
		/// <param name="sender"></param>
		public static void SaveValue(Control sender)
		{
			// The first match wins: a parent IPropertyForm's owner window, then the grandparent,
			// then the great-grandparent.
			IPropertiesWindow owner = null;

			//can be directly be placed inside a PropertiesWindow
			if(sender.Parent is IPropertyForm)
			{
				owner = ((IPropertyForm)sender.Parent).OwnerPropertiesWindow;
			}
			else if(sender.Parent.Parent is IPropertiesWindow)
			{
				owner = (IPropertiesWindow)sender.Parent.Parent;
			}
			else if(sender.Parent.Parent.Parent is IPropertiesWindow)
			{
				owner = (IPropertiesWindow)sender.Parent.Parent.Parent;
			}

			// The Tag must hold the property's DataRow; PropertyName selects the element and
			// PropertyID is compared with the default property below.
			DataRow row = (DataRow)sender.Tag;
			XmlNode curNode = owner.CurXmlNode;

			string propertyName = row["PropertyName"].ToString();
			// The name goes inside a quoted XPath literal, so it must not contain a single quote.
			XmlNode propertyNode = curNode.SelectSingleNode(String.Format("Properties/Property[@Name='{0}']", propertyName));
			
			//doesn't inherit parent
			if((propertyNode == null) && !((bool)owner.CurDataRow["Inheritable"]))
			{
				// An element is created only for non-inheritable rows; for an inheritable node
				// without one, the edit is not written.
				propertyNode = PropertyShared.CreatePropertyNode(curNode.OwnerDocument, propertyName);
				
				//adding "Property" node to "Properties" node
				curNode.SelectSingleNode("Properties").AppendChild(propertyNode); 
			}

			//save value
			if((propertyNode != null) && (propertyNode.Attributes["value"] != null))
			{
				// Requires a value attribute, which CreatePropertyNode always adds.
				propertyNode.Attributes["value"].Value = ((IPropertyChild)sender).GetValueToSave();
			}

			//if it is default property, notify treenode to update text
			owner.Document.HasChanges = true;
			// HasChanges is set even if nothing was written. Example: if the type given by NID has
			// default property 7 and this row's PropertyID is 7, the selected tree node is
			// relabelled.
			int defaultPropertyType = DynamicContent.GetDefaultProperty(int.Parse(owner.CurXmlNode.Attributes["NID"].Value));
			if(defaultPropertyType == int.Parse(row["PropertyID"].ToString()))
			{
				// This branch requires the document to be a NodeTreeView whose selected node is
				// the one being edited.
				NodeTreeView tvStructure = (NodeTreeView)owner.Document;
				TreeNode node = tvStructure.SelectedNode;
				node.Text = NodeShared.GetNodeName(owner.CurXmlNode);
			}
		}

		/// <param name="sender"></param>
		/// <param name="e"></param>
		public static void InheritParentCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if(!(sender is CheckBox))
			{
				return;
			}
			
			// The checkbox's grandparent must be the properties window, and its Tag must hold the
			// labels and editors it governs.
			XmlNode curNode = ((IPropertiesWindow)((Control)sender).Parent.Parent).CurXmlNode;
			CheckBox ckbInheritParent = (CheckBox)sender;
			Control[] governedControls = (Control[])((Control)sender).Tag;

			XmlNode propertyNode;
			XmlNode removePropertyNode;
			IPropertiesWindow owner;
			foreach(Control control in governedControls)
			{
				// With a null e only enabled state and label colours are refreshed; labels never
				// change data.
				if((e != null) && !(control is Label))
				{
					// Checked gives the node its own value: the shown value, possibly inherited,
					// is loaded first so SaveValue copies it from the control into the new
					// element.
					if(ckbInheritParent.Checked)
					{
						//get the current value
						LoadValue(curNode, control, (DataRow)control.Tag, true);
						
						//adds a new node to replace this
						propertyNode = PropertyShared.CreatePropertyNode(curNode.OwnerDocument, ((DataRow)control.Tag)["PropertyName"].ToString());
						// Appended before SaveValue so it finds this element by name and writes
						// into it.
						curNode.SelectSingleNode("Properties").AppendChild(propertyNode); 
						SaveValue(control);
					}
					else
					{
						// Unchecked removes the own element, so the reload with inheritParent true
						// falls through to the parent's value.
						removePropertyNode = curNode.SelectSingleNode(String.Format("Properties/Property[@Name='{0}']", ((DataRow)control.Tag)["PropertyName"].ToString()));
						if(removePropertyNode != null)
						{
							curNode.SelectSingleNode("Properties").RemoveChild(removePropertyNode);
						}
						LoadValue(curNode, control, (DataRow)control.Tag, true);
						// Only the parent form and the grandparent are checked here, one level
						// fewer than in SaveValue.
						owner = null;
						if(control.Parent is IPropertyForm)
						{
							owner = ((IPropertyForm)control.Parent).OwnerPropertiesWindow;
						}
						else if(control.Parent.Parent is IPropertiesWindow)
						{
							owner = (IPropertiesWindow)control.Parent.Parent;
						}
						owner.Document.HasChanges = true;
					}
				}

				// Unchecked leaves labels grey and editors disabled, so inherited values are shown
				// but not editable.
				if(control is Label)
				{
					control.ForeColor = (ckbInheritParent.Checked) ? Color.Black : Constants.disabledColor;
				}
				else
				{
					control.Enabled = ckbInheritParent.Checked;
				}
			}
		}

		/// <param name="xmlDoc"></param>
		/// <param name="propertyName"></param>
		public static XmlNode CreatePropertyNode(XmlDocument xmlDoc, string propertyName)
		{
			// Builds a detached Property element with a Name and an unset value attribute; callers
			// append it under Properties.
			XmlElement Property = xmlDoc.CreateElement("Property");
			XmlAttribute Name = xmlDoc.CreateAttribute("Name");
			Name.Value = propertyName;
			XmlAttribute Value = xmlDoc.CreateAttribute("value");

			Property.Attributes.Append(Name);
			Property.Attributes.Append(Value);
		
			return Property;
		}

		/// <summary>
		/// Loads the property value into the target control, using the styles of the properties window that holds the control.
		/// </summary>
		/// <param name="curNode"></param>
		/// <param name="target"></param>
		/// <param name="propertyRow"></param>
		/// <param name="inheritParent"></param>
		public static void LoadValue(XmlNode curNode, Control target, DataRow propertyRow, bool inheritParent)
		{
			XmlNamespaceManager nsmgr = null;
			XmlNode styleNode = null;
			
			// A control not yet placed in a window loads nothing; if no owner is found, the styles
			// stay null.
			if(target.Parent != null)
			{
				if(target.Parent is IPropertiesWindow)
				{
					nsmgr = ((IPropertiesWindow)target.Parent).StylesNamespaceManager;
					styleNode = ((IPropertiesWindow)target.Parent).StyleNode;
				}
				else if(target.Parent is IPropertyForm)
				{
					nsmgr = ((IPropertyForm)target.Parent).OwnerPropertiesWindow.StylesNamespaceManager;
					styleNode = ((IPropertyForm)target.Parent).OwnerPropertiesWindow.StyleNode;
				}
				else if((target.Parent.Parent != null) && (target.Parent.Parent is IPropertiesWindow))
				{
					nsmgr = ((IPropertiesWindow)target.Parent.Parent).StylesNamespaceManager;
					styleNode = ((IPropertiesWindow)target.Parent.Parent).StyleNode;
				}
				else if((target.Parent.Parent != null) && (target.Parent.Parent.Parent != null) && (target.Parent.Parent.Parent is IPropertiesWindow))
				{
					nsmgr = ((IPropertiesWindow)target.Parent.Parent.Parent).StylesNamespaceManager;
					styleNode = ((IPropertiesWindow)target.Parent.Parent.Parent).StyleNode;
				}
			}
			else
			{
				return;
			}

			// The returned string is dropped, since with a target GetValue fills the control
			// instead.
			PropertyShared.GetValue(curNode, styleNode, propertyRow, nsmgr, target, inheritParent);
		}

		/// <summary>
		/// Gets the property value of the current node; if inheritance is enabled and no value is found, looks up the parents.
		/// If a target control is given, the value is shown in it.
		/// </summary>
		/// <param name="curNode"></param>
		/// <param name="styleNode"></param>
		/// <param name="propertyRow"></param>
		/// <param name="xmlnsmgrStyles"></param>
		/// <param name="target"></param>
		/// <param name="inheritParent"></param>
		/// <returns></returns>
		public static string GetValue(XmlNode curNode, XmlNode styleNode, DataRow propertyRow, XmlNamespaceManager xmlnsmgrStyles, Control target, bool inheritParent)
		{
			// Null when no style node is known; the xsi prefix must be defined in the given
			// namespace manager.
			XmlNode xmlCascadingStyles = ((styleNode != null) ? styleNode.SelectSingleNode("xsi:cascadingstyles", xmlnsmgrStyles) : null);
			XmlNode propertiesNode = curNode.SelectSingleNode("Properties");
			XmlNode propertyNode = null;
			
			// An ExternalReference node with inheritance on takes its value only from the style at
			// the row's MappingStylePath, ignoring its own elements; other nodes use their own
			// Property element.
			if((curNode.Attributes["Type"].Value == "ExternalReference") && (inheritParent != false))
			{
				if(propertyRow["MappingStylePath"] != DBNull.Value)
				{
					string mappingStylePath = propertyRow["MappingStylePath"].ToString(); 
					propertyNode = xmlCascadingStyles.SelectSingleNode(mappingStylePath, xmlnsmgrStyles);
				}
			}
			else 
			{
				if(propertiesNode != null)
				{
					propertyNode = propertiesNode.SelectSingleNode(String.Format("Property[@Name='{0}']", propertyRow["PropertyName"]));
				}
			}

			// With a target the value goes into the control and null is returned; without one the
			// value is returned.
			if(target != null)
			{
				if(propertyNode != null)
				{
					((IPropertyChild)target).PopulateControl(propertyNode.Attributes["value"].Value);
				}
				else
				{
                    // An unresolved ExternalReference shows null and never climbs to ancestors.
                    if (curNode.Attributes["Type"].Value == "ExternalReference")
                    {
                        ((IPropertyChild)target).PopulateControl(null);
                    }
					else if(inheritParent)
					{
						// Inheritance moves to the node two levels up and repeats through
						// LoadValue until an ancestor has the element or is an ExternalReference.
						// Example: node C lacks it and its grandparent B holds "12", so C's
						// control shows "12".
						PropertyShared.LoadValue(curNode.ParentNode.ParentNode, target, propertyRow, inheritParent);
					}
					else if(propertyRow["InitialValue"] != null)
					{
						((IPropertyChild)target).PopulateControl(propertyRow["InitialValue"]);
					}
					else 
					{
						((IPropertyChild)target).PopulateControl(null);
					}
				}
			}
			else
			{
				// Same order as above, but recursion calls GetValue directly and keeps the given
				// style node.
				if(propertyNode != null)
				{
					return propertyNode.Attributes["value"].Value.ToString();
				}
				else
				{
                    if (curNode.Attributes["Type"].Value == "ExternalReference")
                    {
                        return null;
                    }
                    else if (inheritParent)
                    {
                        return GetValue(curNode.ParentNode.ParentNode, styleNode, propertyRow, xmlnsmgrStyles, null, inheritParent);
                    }
                    else if (propertyRow["InitialValue"] != null)
                    {
                        return propertyRow["InitialValue"].ToString();
                    }
				}
			}
			return null;
		}

		/// <summary>
		/// Returns PropertyID translated in Globalization, if not found, returns PropertyName
		/// </summary>
		/// <param name="propertyRow"></param>
		/// <returns></returns>
		public static string GetPropertyName(DataRow propertyRow)
		{
			// A null or empty translation falls back to the raw PropertyName.
			string strPropertyName = Globalization.Utilities.GetPropertyName(propertyRow["PropertyID"].ToString());
			
			if(strPropertyName != null && strPropertyName.Length > 0)
			{
				return strPropertyName;
			}
			else
			{
				return propertyRow["PropertyName"].ToString();
			}
		}
	}
}
