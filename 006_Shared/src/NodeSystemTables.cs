/*
 * Declares the typed tables of NodeSystem other than the columns of Properties, and the members of
 * PropertiesDataTable that its own file leaves out. Each table names itself, builds its columns in
 * InitClass, re-reads them by name in InitVars and enumerates its rows. Only the columns the code
 * reads are declared, every one mapped as an element, as NodeSystem.set writes them. Rows are plain
 * DataRows: nothing uses typed rows. Nodes and Properties carry the primary keys that Rows.Find
 * needs; the other key columns are made unique by the foreign keys NodeSystem adds. Flag columns
 * have defaults, so a row that leaves a flag out still reads a bool, never DBNull.
 */
#pragma warning disable 1591

namespace Shared {
    
    
    public partial class NodeSystem {

        public delegate void PropertiesRowChangeEventHandler(object sender, global::System.Data.DataRowChangeEventArgs e);

        /// <summary>
        /// What every typed table shares: the name, the copy of a stored table's settings used
        /// when NodeSystem rebuilds from a schema, row enumeration and the column helper.
        /// </summary>
        [global::System.Diagnostics.DebuggerStepThroughAttribute()]
        public abstract class NodeSystemDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {

            protected NodeSystemDataTable(string tableName) : 
                    base(tableName) {
            }

            /// <summary>
            /// Builds an empty table named and configured like a stored one. Its columns and rows
            /// are not copied and no InitClass runs, so the column fields stay null until InitVars
            /// finds the columns by name once they exist.
            /// </summary>
            protected NodeSystemDataTable(global::System.Data.DataTable table) : 
                    base(table.TableName) {
                CopySettings(this, table);
            }

            /// <summary>
            /// Copies CaseSensitive, Locale and Namespace only where the stored table overrides its
            /// DataSet, so a table that took them from its DataSet goes on taking them from the
            /// DataSet it joins. The stored table must belong to a DataSet, or reading
            /// table.DataSet.CaseSensitive throws NullReferenceException.
            /// </summary>
            internal static void CopySettings(global::System.Data.DataTable target, global::System.Data.DataTable table) {
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    target.CaseSensitive = table.CaseSensitive;
                }
                // Locales are compared by name, so two separate CultureInfo objects for en-US
                // count as equal and nothing is copied.
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    target.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    target.Namespace = table.Namespace;
                }
                // Prefix and MinimumCapacity are copied whatever the DataSet holds.
                target.Prefix = table.Prefix;
                target.MinimumCapacity = table.MinimumCapacity;
            }

            /// <summary>
            /// DataTable itself does not implement IEnumerable, so this is what lets foreach over a
            /// table yield its DataRow objects, in Rows order.
            /// </summary>
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }

            /// <summary>
            /// Adds an element-mapped column; a non-null defaultValue also makes the column
            /// non-nullable.
            /// </summary>
            internal static global::System.Data.DataColumn AddColumn(global::System.Data.DataTable table, string name, global::System.Type type, object defaultValue) {
                // A null expression makes a plain stored column, and MappingType.Element writes
                // each value as a child element of its row in XML rather than as an attribute.
                global::System.Data.DataColumn column = new global::System.Data.DataColumn(name, type, null, global::System.Data.MappingType.Element);
                // Without a default the column allows DBNull, and new rows hold DBNull there. With
                // one, as in AddColumn(t, "Enabled", typeof(bool), true), a new row reads true and
                // storing DBNull in that column is refused with NoNullAllowedException.
                if ((defaultValue != null)) {
                    column.DefaultValue = defaultValue;
                    column.AllowDBNull = false;
                }
                // Columns.Add throws DuplicateNameException on a name the table already has, so
                // InitClass must run only once per table; only the parameterless constructors call
                // it.
                table.Columns.Add(column);
                return column;
            }

            /// <summary>
            /// Always passes a null default, so every column it adds is nullable; a column that
            /// needs a default goes through the static overload, as InheritParent does.
            /// </summary>
            protected global::System.Data.DataColumn AddColumn(string name, global::System.Type type) {
                return AddColumn(this, name, type, null);
            }
        }

        public partial class PropertiesDataTable {

            /// <summary>
            /// Does what the NodeSystemDataTable(DataTable) constructor does: it takes the stored
            /// table's name and settings, copies no columns and leaves the column fields to
            /// InitVars.
            /// </summary>
            internal PropertiesDataTable(global::System.Data.DataTable table) : 
                    base(table.TableName) {
                NodeSystemDataTable.CopySettings(this, table);
            }

            internal global::System.Data.DataColumn PropertyIDColumn {
                get {
                    return this.columnPropertyID;
                }
            }

            /// <summary>
            /// Lets foreach over the Properties table yield its DataRow objects in Rows order, as
            /// NodeSystemDataTable.GetEnumerator does for the other tables.
            /// </summary>
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }

            /// <summary>
            /// Points each column field at the column of that name. The Columns indexer returns
            /// null for a name the table lacks, so a stored schema without, say, MinValue leaves
            /// columnMinValue null instead of throwing. InitClass sets the same fields as it adds
            /// the columns, so a freshly built table does not need this.
            /// </summary>
            internal void InitVars() {
                this.columnPropertyID = base.Columns["PropertyID"];
                this.columnPropertyName = base.Columns["PropertyName"];
                this.columnPropertyParent = base.Columns["PropertyParent"];
                this.columnControlTypeID = base.Columns["ControlTypeID"];
                this.columnDataTypeID = base.Columns["DataTypeID"];
                this.columnMinValue = base.Columns["MinValue"];
                this.columnMaxValue = base.Columns["MaxValue"];
                this.columnInitialValue = base.Columns["InitialValue"];
                this.columnEnabled = base.Columns["Enabled"];
                this.columnVisible = base.Columns["Visible"];
                this.columnHasCheckBox = base.Columns["HasCheckBox"];
                this.columnAlternateArguments = base.Columns["AlternateArguments"];
                this.columnInheritable = base.Columns["Inheritable"];
                this.columnNewLine = base.Columns["NewLine"];
                this.columnHasLabel = base.Columns["HasLabel"];
                this.columnMappingStylePath = base.Columns["MappingStylePath"];
                this.columnArguments = base.Columns["Arguments"];
                this.columnOutputName = base.Columns["OutputName"];
                this.columnDynamicContent = base.Columns["DynamicContent"];
                this.columnRelatedProperty = base.Columns["RelatedProperty"];
                this.columnIsDefaultProperty = base.Columns["IsDefaultProperty"];
            }

            /// <summary>
            /// Layout flags default to shown (Enabled, Visible, NewLine, HasLabel); HasCheckBox,
            /// Inheritable and IsDefaultProperty default to false.
            /// </summary>
            private void InitClass() {
                // PropertyID is added nullable here; setting PrimaryKey at the end of this method
                // makes it non-null and unique.
                this.columnPropertyID = NodeSystemDataTable.AddColumn(this, "PropertyID", typeof(int), null);
                this.columnPropertyName = NodeSystemDataTable.AddColumn(this, "PropertyName", typeof(string), null);
                // PropertyParent and the other int columns without a default hold DBNull, not 0,
                // in a row that does not set them.
                this.columnPropertyParent = NodeSystemDataTable.AddColumn(this, "PropertyParent", typeof(int), null);
                this.columnControlTypeID = NodeSystemDataTable.AddColumn(this, "ControlTypeID", typeof(int), null);
                this.columnDataTypeID = NodeSystemDataTable.AddColumn(this, "DataTypeID", typeof(int), null);
                this.columnMinValue = NodeSystemDataTable.AddColumn(this, "MinValue", typeof(string), null);
                this.columnMaxValue = NodeSystemDataTable.AddColumn(this, "MaxValue", typeof(string), null);
                this.columnInitialValue = NodeSystemDataTable.AddColumn(this, "InitialValue", typeof(string), null);
                // With these defaults, a row given only PropertyID and PropertyName reads Enabled,
                // Visible, NewLine and HasLabel as true, and HasCheckBox, Inheritable and
                // IsDefaultProperty as false.
                this.columnEnabled = NodeSystemDataTable.AddColumn(this, "Enabled", typeof(bool), true);
                this.columnVisible = NodeSystemDataTable.AddColumn(this, "Visible", typeof(bool), true);
                this.columnHasCheckBox = NodeSystemDataTable.AddColumn(this, "HasCheckBox", typeof(bool), false);
                this.columnAlternateArguments = NodeSystemDataTable.AddColumn(this, "AlternateArguments", typeof(string), null);
                this.columnInheritable = NodeSystemDataTable.AddColumn(this, "Inheritable", typeof(bool), false);
                this.columnNewLine = NodeSystemDataTable.AddColumn(this, "NewLine", typeof(bool), true);
                this.columnHasLabel = NodeSystemDataTable.AddColumn(this, "HasLabel", typeof(bool), true);
                this.columnMappingStylePath = NodeSystemDataTable.AddColumn(this, "MappingStylePath", typeof(string), null);
                this.columnArguments = NodeSystemDataTable.AddColumn(this, "Arguments", typeof(string), null);
                this.columnOutputName = NodeSystemDataTable.AddColumn(this, "OutputName", typeof(string), null);
                this.columnDynamicContent = NodeSystemDataTable.AddColumn(this, "DynamicContent", typeof(string), null);
                // RelatedProperty has no default, so a property that names no related property
                // holds DBNull here.
                this.columnRelatedProperty = NodeSystemDataTable.AddColumn(this, "RelatedProperty", typeof(int), null);
                this.columnIsDefaultProperty = NodeSystemDataTable.AddColumn(this, "IsDefaultProperty", typeof(bool), false);
                // With PropertyID as the key, adding a row whose PropertyID is already present
                // throws ConstraintException, and one whose PropertyID is DBNull throws
                // NoNullAllowedException. The key is set while the table is still empty, so
                // setting it here cannot fail.
                this.PrimaryKey = new global::System.Data.DataColumn[] {
                            this.columnPropertyID};
            }
        }

        public partial class NodesDataTable : NodeSystemDataTable {

            /// <summary>
            /// Only NodeID is kept in a field; NodeName, InheritParent and CategoryID are reached
            /// by name.
            /// </summary>
            private global::System.Data.DataColumn columnNodeID;

            /// <summary>
            /// Builds the Nodes table from scratch; the constructor taking a DataTable is the one
            /// used for a stored schema.
            /// </summary>
            internal NodesDataTable() : 
                    base("Nodes") {
                this.InitClass();
            }

            internal NodesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal global::System.Data.DataColumn NodeIDColumn {
                get {
                    return this.columnNodeID;
                }
            }

            /// <summary>
            /// Re-reads only NodeID, the one Nodes column with a field; a stored schema without it
            /// leaves the field null.
            /// </summary>
            internal void InitVars() {
                this.columnNodeID = base.Columns["NodeID"];
            }

            /// <summary>
            /// InheritParent is cast to bool by its readers, so it defaults to false.
            /// </summary>
            private void InitClass() {
                // Added nullable; the PrimaryKey set below makes NodeID non-null and unique.
                this.columnNodeID = this.AddColumn("NodeID", typeof(int));
                this.AddColumn("NodeName", typeof(string));
                // The static overload is used here because the instance AddColumn cannot pass a
                // default, and the default also makes InheritParent non-nullable.
                AddColumn(this, "InheritParent", typeof(bool), false);
                // CategoryID has no default, so a node that names no category holds DBNull here.
                this.AddColumn("CategoryID", typeof(int));
                this.PrimaryKey = new global::System.Data.DataColumn[] {
                            this.columnNodeID};
            }
        }

        /// <summary>
        /// The children a node type may hold; MaxNodeCount -1 means any number.
        /// </summary>
        public partial class NodeFamiliesDataTable : NodeSystemDataTable {

            /// <summary>
            /// NodeFamilies sets no PrimaryKey, so one ParentNodeID may appear in many rows, one
            /// for each child it allows.
            /// </summary>
            private global::System.Data.DataColumn columnParentNodeID;

            internal NodeFamiliesDataTable() : 
                    base("NodeFamilies") {
                this.InitClass();
            }

            internal NodeFamiliesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal global::System.Data.DataColumn ParentNodeIDColumn {
                get {
                    return this.columnParentNodeID;
                }
            }

            internal void InitVars() {
                this.columnParentNodeID = base.Columns["ParentNodeID"];
            }

            private void InitClass() {
                this.columnParentNodeID = this.AddColumn("ParentNodeID", typeof(int));
                this.AddColumn("ChildNodeID", typeof(int));
                // MaxNodeCount has no default: a row that leaves it out holds DBNull, not -1.
                this.AddColumn("MaxNodeCount", typeof(int));
            }
        }

        public partial class CategoriesDataTable : NodeSystemDataTable {

            internal CategoriesDataTable() : 
                    base("Categories") {
                this.InitClass();
            }

            internal CategoriesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            /// <summary>
            /// Categories keeps no column fields, so there is nothing to re-read.
            /// </summary>
            internal void InitVars() {
            }

            private void InitClass() {
                // CategoryID matches the Nodes column CategoryID in both name and int type.
                this.AddColumn("CategoryID", typeof(int));
                this.AddColumn("CategoryName", typeof(string));
            }
        }

        public partial class NodeRelationsDataTable : NodeSystemDataTable {

            /// <summary>
            /// RelationID is the only NodeRelations column declared, and the only one kept in a
            /// field.
            /// </summary>
            private global::System.Data.DataColumn columnRelationID;

            internal NodeRelationsDataTable() : 
                    base("NodeRelations") {
                this.InitClass();
            }

            internal NodeRelationsDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal global::System.Data.DataColumn RelationIDColumn {
                get {
                    return this.columnRelationID;
                }
            }

            internal void InitVars() {
                this.columnRelationID = base.Columns["RelationID"];
            }

            private void InitClass() {
                this.columnRelationID = this.AddColumn("RelationID", typeof(int));
            }
        }

        public partial class RelationDetailsDataTable : NodeSystemDataTable {

            /// <summary>
            /// RelationDetails has its own RelationID column and field, because a DataColumn
            /// belongs to one table and the NodeRelations column cannot be shared.
            /// </summary>
            private global::System.Data.DataColumn columnRelationID;

            internal RelationDetailsDataTable() : 
                    base("RelationDetails") {
                this.InitClass();
            }

            internal RelationDetailsDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal global::System.Data.DataColumn RelationIDColumn {
                get {
                    return this.columnRelationID;
                }
            }

            internal void InitVars() {
                this.columnRelationID = base.Columns["RelationID"];
            }

            private void InitClass() {
                this.columnRelationID = this.AddColumn("RelationID", typeof(int));
            }
        }

        public partial class ConditionsDataTable : NodeSystemDataTable {

            internal ConditionsDataTable() : 
                    base("Conditions") {
                this.InitClass();
            }

            internal ConditionsDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal void InitVars() {
            }

            private void InitClass() {
                // ConditionID is the only Conditions column declared, and no key is set on it.
                this.AddColumn("ConditionID", typeof(int));
            }
        }

        /// <summary>
        /// Names the editor class in Shared.Controls for each ControlTypeID; 1 is a group (tab),
        /// not an editor.
        /// </summary>
        public partial class ControlTypesDataTable : NodeSystemDataTable {

            internal ControlTypesDataTable() : 
                    base("ControlTypes") {
                this.InitClass();
            }

            internal ControlTypesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal void InitVars() {
            }

            private void InitClass() {
                // ControlTypeID has the same name and int type as the Properties column
                // ControlTypeID.
                this.AddColumn("ControlTypeID", typeof(int));
                this.AddColumn("ControlTypeName", typeof(string));
            }
        }

        public partial class DataTypesDataTable : NodeSystemDataTable {

            internal DataTypesDataTable() : 
                    base("DataTypes") {
                this.InitClass();
            }

            internal DataTypesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal void InitVars() {
            }

            private void InitClass() {
                // DataTypeID is the only column declared; it matches the Properties column
                // DataTypeID in both name and type.
                this.AddColumn("DataTypeID", typeof(int));
            }
        }

        /// <summary>
        /// The entries of an AdComboBox property; ValueName is the stored value.
        /// </summary>
        public partial class PossibleValuesDataTable : NodeSystemDataTable {

            internal PossibleValuesDataTable() : 
                    base("PossibleValues") {
                this.InitClass();
            }

            internal PossibleValuesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal void InitVars() {
            }

            private void InitClass() {
                this.AddColumn("ValueID", typeof(int));
                // PropertyID carries no uniqueness here, so several value rows can belong to one
                // property, one for each entry in its list.
                this.AddColumn("PropertyID", typeof(int));
                this.AddColumn("ValueName", typeof(string));
            }
        }

        /// <summary>
        /// The tabs of a node type, shown in descending Order.
        /// </summary>
        public partial class NodePropertiesDataTable : NodeSystemDataTable {

            /// <summary>
            /// NodeID is kept in a field; PropertyID and Order are reached by name.
            /// </summary>
            private global::System.Data.DataColumn columnNodeID;

            internal NodePropertiesDataTable() : 
                    base("NodeProperties") {
                this.InitClass();
            }

            internal NodePropertiesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal global::System.Data.DataColumn NodeIDColumn {
                get {
                    return this.columnNodeID;
                }
            }

            internal void InitVars() {
                this.columnNodeID = base.Columns["NodeID"];
            }

            private void InitClass() {
                this.columnNodeID = this.AddColumn("NodeID", typeof(int));
                this.AddColumn("PropertyID", typeof(int));
                // Order is an int, so sorting is numeric: tabs with Order 3, 2 and 10 show as 10,
                // 3, 2, where a text sort would give 3, 2, 10.
                this.AddColumn("Order", typeof(int));
            }
        }

        /// <summary>
        /// The properties under a tab, shown in ascending Order.
        /// </summary>
        public partial class PropertyFamiliesDataTable : NodeSystemDataTable {

            internal PropertyFamiliesDataTable() : 
                    base("PropertyFamilies") {
                this.InitClass();
            }

            internal PropertyFamiliesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal void InitVars() {
            }

            private void InitClass() {
                // ParentPropertyID is the tab and ChildPropertyID a property under it; neither is
                // a key here, so a tab has one row for each of its children.
                this.AddColumn("ParentPropertyID", typeof(int));
                this.AddColumn("ChildPropertyID", typeof(int));
                // Order is an int, so children with Order 1, 2 and 10 show in that sequence,
                // rather than 1, 10, 2 as a text sort would give.
                this.AddColumn("Order", typeof(int));
            }
        }

        public partial class LanguagesDataTable : NodeSystemDataTable {

            private global::System.Data.DataColumn columnLanguageID;

            internal LanguagesDataTable() : 
                    base("Languages") {
                this.InitClass();
            }

            internal LanguagesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal global::System.Data.DataColumn LanguageIDColumn {
                get {
                    return this.columnLanguageID;
                }
            }

            internal void InitVars() {
                this.columnLanguageID = base.Columns["LanguageID"];
            }

            private void InitClass() {
                // LanguageID has the same name and int type as the LanguageID columns of
                // NodeLanguages and PropertyLanguages.
                this.columnLanguageID = this.AddColumn("LanguageID", typeof(int));
                this.AddColumn("LanguageName", typeof(string));
            }
        }

        /// <summary>
        /// Node captions (tree labels, New menu items) and tooltips; NLID is the NodeID.
        /// </summary>
        public partial class NodeLanguagesDataTable : NodeSystemDataTable {

            /// <summary>
            /// NLID and LanguageID together pick one caption. Both are kept in fields, while Text
            /// and Help are reached by name.
            /// </summary>
            private global::System.Data.DataColumn columnNLID;

            private global::System.Data.DataColumn columnLanguageID;

            internal NodeLanguagesDataTable() : 
                    base("NodeLanguages") {
                this.InitClass();
            }

            internal NodeLanguagesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal global::System.Data.DataColumn NLIDColumn {
                get {
                    return this.columnNLID;
                }
            }

            internal global::System.Data.DataColumn LanguageIDColumn {
                get {
                    return this.columnLanguageID;
                }
            }

            /// <summary>
            /// Re-reads both fields; either stays null if the stored schema lacks that column.
            /// </summary>
            internal void InitVars() {
                this.columnNLID = base.Columns["NLID"];
                this.columnLanguageID = base.Columns["LanguageID"];
            }

            private void InitClass() {
                this.columnNLID = this.AddColumn("NLID", typeof(int));
                this.columnLanguageID = this.AddColumn("LanguageID", typeof(int));
                // Text and Help have no default, so a row without a tooltip holds DBNull in Help,
                // not an empty string.
                this.AddColumn("Text", typeof(string));
                this.AddColumn("Help", typeof(string));
            }
        }

        /// <summary>
        /// Property captions and tooltips; PLID is the PropertyID.
        /// </summary>
        public partial class PropertyLanguagesDataTable : NodeSystemDataTable {

            /// <summary>
            /// As in NodeLanguages, PLID and LanguageID together pick one caption, and only these
            /// two columns are kept in fields.
            /// </summary>
            private global::System.Data.DataColumn columnPLID;

            private global::System.Data.DataColumn columnLanguageID;

            internal PropertyLanguagesDataTable() : 
                    base("PropertyLanguages") {
                this.InitClass();
            }

            internal PropertyLanguagesDataTable(global::System.Data.DataTable table) : 
                    base(table) {
            }

            internal global::System.Data.DataColumn PLIDColumn {
                get {
                    return this.columnPLID;
                }
            }

            internal global::System.Data.DataColumn LanguageIDColumn {
                get {
                    return this.columnLanguageID;
                }
            }

            internal void InitVars() {
                this.columnPLID = base.Columns["PLID"];
                this.columnLanguageID = base.Columns["LanguageID"];
            }

            private void InitClass() {
                this.columnPLID = this.AddColumn("PLID", typeof(int));
                this.columnLanguageID = this.AddColumn("LanguageID", typeof(int));
                // Text and Help may hold DBNull here too, since neither has a default.
                this.AddColumn("Text", typeof(string));
                this.AddColumn("Help", typeof(string));
            }
        }
    }
}

#pragma warning restore 1591
