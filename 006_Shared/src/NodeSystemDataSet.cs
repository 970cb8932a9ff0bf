/*
 * Defines NodeSystem, a typed DataSet with fifteen tables (nodes, properties, categories,
 * relations, conditions, control and data types, possible values, families, languages and
 * translations), joined by foreign keys and navigable relations. A new instance builds its schema
 * in InitClass. A deserialized instance, or one filled through ReadXmlSerializable, rebuilds from
 * a stored schema or XML instead: it wraps each known table in its typed class, merges in the rest
 * and then calls InitVars. The typed table and relation fields are a cache over Tables and
 * Relations. InitVars keeps that cache pointing at the current objects, so it must run after
 * anything that replaces or removes them, such as Clone, a read, or a removal caught by
 * SchemaChanged.
 */
#pragma warning disable 1591

namespace Shared {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Diagnostics.DebuggerStepThrough()]
    public partial class NodeSystem : global::System.Data.DataSet {
        /// <summary>
        /// Typed references to the tables held in Tables. InitClass sets them for a fresh set, and
        /// InitVars re-reads them by name after deserializing, reading, cloning or a removal.
        /// </summary>
        private PropertiesDataTable tableProperties;

        private NodesDataTable tableNodes;

        private NodeFamiliesDataTable tableNodeFamilies;

        private CategoriesDataTable tableCategories;

        private NodeRelationsDataTable tableNodeRelations;

        private RelationDetailsDataTable tableRelationDetails;

        private ConditionsDataTable tableConditions;

        private ControlTypesDataTable tableControlTypes;

        private DataTypesDataTable tableDataTypes;

        private PossibleValuesDataTable tablePossibleValues;

        private NodePropertiesDataTable tableNodeProperties;

        private PropertyFamiliesDataTable tablePropertyFamilies;

        private LanguagesDataTable tableLanguages;

        private NodeLanguagesDataTable tableNodeLanguages;

        private PropertyLanguagesDataTable tablePropertyLanguages;

        /// <summary>
        /// Relations used to walk from a parent row to its children. The matching foreign keys are
        /// created separately in InitClass and carry the cascade rules.
        /// </summary>
        private global::System.Data.DataRelation relationNodes2ChildNodes;

        private global::System.Data.DataRelation relationNodeRelations2RelationDetails;

        private global::System.Data.DataRelation relationLanguages2NodeLanguages;

        private global::System.Data.DataRelation relationLanguages2PropertyLanguages;

        private global::System.Data.DataRelation relationProperties2PropertyLanguages;

        private global::System.Data.DataRelation relationNodes2NodeLanguages;

        private global::System.Data.DataRelation relationNodes2NodeProperties;
        /// <summary>
        /// The full schema is built before SchemaChanged is hooked, so the adds made by InitClass
        /// run without the handler. After that, only removals from either collection refresh the
        /// typed fields.
        /// </summary>
        public NodeSystem() {
            this.InitClass();
            global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler1 = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
            this.Tables.CollectionChanged += schemaChangedHandler1;
            this.Relations.CollectionChanged += schemaChangedHandler1;
        }

        /// <summary>
        /// Deserialization constructor. The stored XmlSchema string picks the path: with a schema,
        /// the tables are recreated from it; without one, the default schema from InitClass is
        /// used. Either way, GetSerializationData then loads the serialized content into whatever
        /// schema was built.
        /// </summary>
        protected NodeSystem(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) {
            // GetValue throws if no XmlSchema entry was stored at all. A stored null selects the
            // InitClass path.
            string strSchema = ((string)(info.GetValue("XmlSchema", typeof(string))));
            if ((strSchema != null)) {
                // The schema is read into a plain DataSet first, so each table found there can be
                // handed to the constructor of its typed class. A table absent from the schema is
                // simply not added here.
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXmlSchema(new global::System.Xml.XmlTextReader(new global::System.IO.StringReader(strSchema)));
                // Tables are looked up by the fixed names the typed properties use. The same list
                // appears in ReadXmlSerializable, InitVars and InitClass, so a new table has to be
                // added in all four places.
                if ((ds.Tables["Properties"] != null)) {
                    this.Tables.Add(new PropertiesDataTable(ds.Tables["Properties"]));
                }
                if ((ds.Tables["Nodes"] != null)) {
                    this.Tables.Add(new NodesDataTable(ds.Tables["Nodes"]));
                }
                if ((ds.Tables["NodeFamilies"] != null)) {
                    this.Tables.Add(new NodeFamiliesDataTable(ds.Tables["NodeFamilies"]));
                }
                if ((ds.Tables["Categories"] != null)) {
                    this.Tables.Add(new CategoriesDataTable(ds.Tables["Categories"]));
                }
                if ((ds.Tables["NodeRelations"] != null)) {
                    this.Tables.Add(new NodeRelationsDataTable(ds.Tables["NodeRelations"]));
                }
                if ((ds.Tables["RelationDetails"] != null)) {
                    this.Tables.Add(new RelationDetailsDataTable(ds.Tables["RelationDetails"]));
                }
                if ((ds.Tables["Conditions"] != null)) {
                    this.Tables.Add(new ConditionsDataTable(ds.Tables["Conditions"]));
                }
                if ((ds.Tables["ControlTypes"] != null)) {
                    this.Tables.Add(new ControlTypesDataTable(ds.Tables["ControlTypes"]));
                }
                if ((ds.Tables["DataTypes"] != null)) {
                    this.Tables.Add(new DataTypesDataTable(ds.Tables["DataTypes"]));
                }
                if ((ds.Tables["PossibleValues"] != null)) {
                    this.Tables.Add(new PossibleValuesDataTable(ds.Tables["PossibleValues"]));
                }
                if ((ds.Tables["NodeProperties"] != null)) {
                    this.Tables.Add(new NodePropertiesDataTable(ds.Tables["NodeProperties"]));
                }
                if ((ds.Tables["PropertyFamilies"] != null)) {
                    this.Tables.Add(new PropertyFamiliesDataTable(ds.Tables["PropertyFamilies"]));
                }
                if ((ds.Tables["Languages"] != null)) {
                    this.Tables.Add(new LanguagesDataTable(ds.Tables["Languages"]));
                }
                if ((ds.Tables["NodeLanguages"] != null)) {
                    this.Tables.Add(new NodeLanguagesDataTable(ds.Tables["NodeLanguages"]));
                }
                if ((ds.Tables["PropertyLanguages"] != null)) {
                    this.Tables.Add(new PropertyLanguagesDataTable(ds.Tables["PropertyLanguages"]));
                }
                // These settings are copied from the stored schema so that name, prefix,
                // namespace, culture, case rule and constraint checking match the stored form
                // rather than the InitClass defaults.
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                // Merge with MissingSchemaAction.Add brings in whatever the typed wrapping did not
                // add, such as relations, constraints or tables with other names. preserveChanges
                // false lets the incoming state win where both sides hold the same item.
                this.Merge(ds, false, System.Data.MissingSchemaAction.Add);
                // This path never ran InitClass, so the typed fields are still unset until
                // InitVars binds them to the tables just added.
                this.InitVars();
            }
            else {
                this.InitClass();
            }
            // This runs after both branches so that a schema exists before the serialized content
            // is loaded into it.
            this.GetSerializationData(info, context);
            global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler1 = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
            this.Tables.CollectionChanged += schemaChangedHandler1;
            this.Relations.CollectionChanged += schemaChangedHandler1;
        }

        /// <summary>
        /// Each typed table property returns the cached field instead of searching Tables. It is
        /// only as current as the last InitClass or InitVars, and it is null if that table was
        /// absent or has been removed. The attributes keep it out of the property grid while still
        /// letting the designer serialize the table's content.
        /// </summary>
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public PropertiesDataTable Properties {
            get {
                return this.tableProperties;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public NodesDataTable Nodes {
            get {
                return this.tableNodes;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public NodeFamiliesDataTable NodeFamilies {
            get {
                return this.tableNodeFamilies;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public CategoriesDataTable Categories {
            get {
                return this.tableCategories;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public NodeRelationsDataTable NodeRelations {
            get {
                return this.tableNodeRelations;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public RelationDetailsDataTable RelationDetails {
            get {
                return this.tableRelationDetails;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public ConditionsDataTable Conditions {
            get {
                return this.tableConditions;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public ControlTypesDataTable ControlTypes {
            get {
                return this.tableControlTypes;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public DataTypesDataTable DataTypes {
            get {
                return this.tableDataTypes;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public PossibleValuesDataTable PossibleValues {
            get {
                return this.tablePossibleValues;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public NodePropertiesDataTable NodeProperties {
            get {
                return this.tableNodeProperties;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public PropertyFamiliesDataTable PropertyFamilies {
            get {
                return this.tablePropertyFamilies;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public LanguagesDataTable Languages {
            get {
                return this.tableLanguages;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public NodeLanguagesDataTable NodeLanguages {
            get {
                return this.tableNodeLanguages;
            }
        }
        
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Browsable(false)]
        public PropertyLanguagesDataTable PropertyLanguages {
            get {
                return this.tablePropertyLanguages;
            }
        }
        
        /// <summary>
        /// The base clone is a NodeSystem that has the schema but no rows. InitVars makes its typed
        /// properties return the clone's own tables and relations.
        /// </summary>
        public override global::System.Data.DataSet Clone() {
            NodeSystem cln = ((NodeSystem)(base.Clone()));
            cln.InitVars();
            return cln;
        }

        /// <summary>
        /// Returning false stops the Tables collection from being written as a designer property.
        /// The tables are reached through the typed properties instead.
        /// </summary>
        protected override bool ShouldSerializeTables() {
            return false;
        }
        
        /// <summary>
        /// Same as ShouldSerializeTables, applied to the Relations collection.
        /// </summary>
        protected override bool ShouldSerializeRelations() {
            return false;
        }
        
        /// <summary>
        /// Replaces the whole content from XML. Reset clears the tables and relations first, so the
        /// typed fields refer to discarded objects until InitVars runs at the end, and nothing in
        /// between may use them.
        /// </summary>
        protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {
            this.Reset();
            global::System.Data.DataSet ds = new global::System.Data.DataSet();
            // ReadXml loads the reader's content into a plain DataSet. That set then supplies the
            // tables for the typed wrappers and, through Merge, everything else.
            ds.ReadXml(reader);
            if ((ds.Tables["Properties"] != null)) {
                this.Tables.Add(new PropertiesDataTable(ds.Tables["Properties"]));
            }
            if ((ds.Tables["Nodes"] != null)) {
                this.Tables.Add(new NodesDataTable(ds.Tables["Nodes"]));
            }
            if ((ds.Tables["NodeFamilies"] != null)) {
                this.Tables.Add(new NodeFamiliesDataTable(ds.Tables["NodeFamilies"]));
            }
            if ((ds.Tables["Categories"] != null)) {
                this.Tables.Add(new CategoriesDataTable(ds.Tables["Categories"]));
            }
            if ((ds.Tables["NodeRelations"] != null)) {
                this.Tables.Add(new NodeRelationsDataTable(ds.Tables["NodeRelations"]));
            }
            if ((ds.Tables["RelationDetails"] != null)) {
                this.Tables.Add(new RelationDetailsDataTable(ds.Tables["RelationDetails"]));
            }
            if ((ds.Tables["Conditions"] != null)) {
                this.Tables.Add(new ConditionsDataTable(ds.Tables["Conditions"]));
            }
            if ((ds.Tables["ControlTypes"] != null)) {
                this.Tables.Add(new ControlTypesDataTable(ds.Tables["ControlTypes"]));
            }
            if ((ds.Tables["DataTypes"] != null)) {
                this.Tables.Add(new DataTypesDataTable(ds.Tables["DataTypes"]));
            }
            if ((ds.Tables["PossibleValues"] != null)) {
                this.Tables.Add(new PossibleValuesDataTable(ds.Tables["PossibleValues"]));
            }
            if ((ds.Tables["NodeProperties"] != null)) {
                this.Tables.Add(new NodePropertiesDataTable(ds.Tables["NodeProperties"]));
            }
            if ((ds.Tables["PropertyFamilies"] != null)) {
                this.Tables.Add(new PropertyFamiliesDataTable(ds.Tables["PropertyFamilies"]));
            }
            if ((ds.Tables["Languages"] != null)) {
                this.Tables.Add(new LanguagesDataTable(ds.Tables["Languages"]));
            }
            if ((ds.Tables["NodeLanguages"] != null)) {
                this.Tables.Add(new NodeLanguagesDataTable(ds.Tables["NodeLanguages"]));
            }
            if ((ds.Tables["PropertyLanguages"] != null)) {
                this.Tables.Add(new PropertyLanguagesDataTable(ds.Tables["PropertyLanguages"]));
            }
            this.DataSetName = ds.DataSetName;
            this.Prefix = ds.Prefix;
            this.Namespace = ds.Namespace;
            this.Locale = ds.Locale;
            this.CaseSensitive = ds.CaseSensitive;
            this.EnforceConstraints = ds.EnforceConstraints;
            // Merge pulls the rows, the relations and any tables without a typed class from ds
            // into this set, adding schema items this set lacks.
            this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
            // Rebinds the typed fields to the tables and relations added above.
            this.InitVars();
        }

        /// <summary>
        /// Produces the schema as an XmlSchema object by writing it to memory and reading it back.
        /// Position is reset to 0 because writing leaves the stream at its end, and the reader
        /// would otherwise start with no input.
        /// </summary>
        protected override global::System.Xml.Schema.XmlSchema GetSchemaSerializable() {
            global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
            this.WriteXmlSchema(new global::System.Xml.XmlTextWriter(stream, null));
            stream.Position = 0;
            return global::System.Xml.Schema.XmlSchema.Read(new global::System.Xml.XmlTextReader(stream), null);
        }

        /// <summary>
        /// Re-reads every typed field by table or relation name and lets each table it finds rebind
        /// its own column fields. A lookup that finds nothing leaves that field null and skips the
        /// table call, so a set that lacks some tables still rebinds the rest. Nothing here creates
        /// tables or relations.
        /// </summary>
        internal void InitVars() {
            this.tableProperties = ((PropertiesDataTable)(base.Tables["Properties"]));
            if ((this.tableProperties != null)) {
                this.tableProperties.InitVars();
            }
            this.tableNodes = ((NodesDataTable)(base.Tables["Nodes"]));
            if ((this.tableNodes != null)) {
                this.tableNodes.InitVars();
            }
            this.tableNodeFamilies = ((NodeFamiliesDataTable)(base.Tables["NodeFamilies"]));
            if ((this.tableNodeFamilies != null)) {
                this.tableNodeFamilies.InitVars();
            }
            this.tableCategories = ((CategoriesDataTable)(base.Tables["Categories"]));
            if ((this.tableCategories != null)) {
                this.tableCategories.InitVars();
            }
            this.tableNodeRelations = ((NodeRelationsDataTable)(base.Tables["NodeRelations"]));
            if ((this.tableNodeRelations != null)) {
                this.tableNodeRelations.InitVars();
            }
            this.tableRelationDetails = ((RelationDetailsDataTable)(base.Tables["RelationDetails"]));
            if ((this.tableRelationDetails != null)) {
                this.tableRelationDetails.InitVars();
            }
            this.tableConditions = ((ConditionsDataTable)(base.Tables["Conditions"]));
            if ((this.tableConditions != null)) {
                this.tableConditions.InitVars();
            }
            this.tableControlTypes = ((ControlTypesDataTable)(base.Tables["ControlTypes"]));
            if ((this.tableControlTypes != null)) {
                this.tableControlTypes.InitVars();
            }
            this.tableDataTypes = ((DataTypesDataTable)(base.Tables["DataTypes"]));
            if ((this.tableDataTypes != null)) {
                this.tableDataTypes.InitVars();
            }
            this.tablePossibleValues = ((PossibleValuesDataTable)(base.Tables["PossibleValues"]));
            if ((this.tablePossibleValues != null)) {
                this.tablePossibleValues.InitVars();
            }
            this.tableNodeProperties = ((NodePropertiesDataTable)(base.Tables["NodeProperties"]));
            if ((this.tableNodeProperties != null)) {
                this.tableNodeProperties.InitVars();
            }
            this.tablePropertyFamilies = ((PropertyFamiliesDataTable)(base.Tables["PropertyFamilies"]));
            if ((this.tablePropertyFamilies != null)) {
                this.tablePropertyFamilies.InitVars();
            }
            this.tableLanguages = ((LanguagesDataTable)(base.Tables["Languages"]));
            if ((this.tableLanguages != null)) {
                this.tableLanguages.InitVars();
            }
            this.tableNodeLanguages = ((NodeLanguagesDataTable)(base.Tables["NodeLanguages"]));
            if ((this.tableNodeLanguages != null)) {
                this.tableNodeLanguages.InitVars();
            }
            this.tablePropertyLanguages = ((PropertyLanguagesDataTable)(base.Tables["PropertyLanguages"]));
            if ((this.tablePropertyLanguages != null)) {
                this.tablePropertyLanguages.InitVars();
            }
            // Relation fields are assigned without a check; a relation that is not in Relations
            // leaves its field null.
            this.relationNodes2ChildNodes = base.Relations["Nodes2ChildNodes"];
            this.relationNodeRelations2RelationDetails = base.Relations["NodeRelations2RelationDetails"];
            this.relationLanguages2NodeLanguages = base.Relations["Languages2NodeLanguages"];
            this.relationLanguages2PropertyLanguages = base.Relations["Languages2PropertyLanguages"];
            this.relationProperties2PropertyLanguages = base.Relations["Properties2PropertyLanguages"];
            this.relationNodes2NodeLanguages = base.Relations["Nodes2NodeLanguages"];
            this.relationNodes2NodeProperties = base.Relations["Nodes2NodeProperties"];
        }
        
        /// <summary>
        /// Builds the default schema for a new set in this order: set-level settings, every table,
        /// the foreign keys, then the relations. Tables must be added first because the constraints
        /// and relations refer to their columns, and those columns must belong to this set.
        /// </summary>
        private void InitClass() {
            base.DataSetName = "NodeSystem";
            base.Prefix = "";
            base.Namespace = "http://tempuri.org/NodeSystem.xsd";
            // A fixed en-US culture with case-insensitive comparison governs sorting, filtering,
            // Select and unique checks on string columns, so "abc" and "ABC" count as equal.
            base.Locale = new System.Globalization.CultureInfo("en-US");
            base.CaseSensitive = false;
            // With EnforceConstraints on, each foreign key below rejects a child row whose
            // non-null key has no matching parent row.
            base.EnforceConstraints = true;
            this.tableProperties = new PropertiesDataTable();
            base.Tables.Add(this.tableProperties);
            this.tableNodes = new NodesDataTable();
            base.Tables.Add(this.tableNodes);
            this.tableNodeFamilies = new NodeFamiliesDataTable();
            base.Tables.Add(this.tableNodeFamilies);
            this.tableCategories = new CategoriesDataTable();
            base.Tables.Add(this.tableCategories);
            this.tableNodeRelations = new NodeRelationsDataTable();
            base.Tables.Add(this.tableNodeRelations);
            this.tableRelationDetails = new RelationDetailsDataTable();
            base.Tables.Add(this.tableRelationDetails);
            this.tableConditions = new ConditionsDataTable();
            base.Tables.Add(this.tableConditions);
            this.tableControlTypes = new ControlTypesDataTable();
            base.Tables.Add(this.tableControlTypes);
            this.tableDataTypes = new DataTypesDataTable();
            base.Tables.Add(this.tableDataTypes);
            this.tablePossibleValues = new PossibleValuesDataTable();
            base.Tables.Add(this.tablePossibleValues);
            this.tableNodeProperties = new NodePropertiesDataTable();
            base.Tables.Add(this.tableNodeProperties);
            this.tablePropertyFamilies = new PropertyFamiliesDataTable();
            base.Tables.Add(this.tablePropertyFamilies);
            this.tableLanguages = new LanguagesDataTable();
            base.Tables.Add(this.tableLanguages);
            this.tableNodeLanguages = new NodeLanguagesDataTable();
            base.Tables.Add(this.tableNodeLanguages);
            this.tablePropertyLanguages = new PropertyLanguagesDataTable();
            base.Tables.Add(this.tablePropertyLanguages);
            // Each foreign key cascades deletes and key updates from the parent to the child.
            // AcceptRejectRule None means that AcceptChanges or RejectChanges on a parent row does
            // not also accept or reject its child rows. For example, deleting the Nodes row with
            // NodeID 7 deletes the NodeFamilies rows with ParentNodeID 7, the NodeProperties rows
            // with NodeID 7 and the NodeLanguages rows with NLID 7. Changing that NodeID to 8
            // rewrites those columns to 8.
            global::System.Data.ForeignKeyConstraint fkc;
            fkc = new global::System.Data.ForeignKeyConstraint("Nodes2ChildNodes", new global::System.Data.DataColumn[] {
                        this.tableNodes.NodeIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableNodeFamilies.ParentNodeIDColumn});
            // The key is added to the child table's Constraints; its rules are set right after and
            // take effect from then on.
            this.tableNodeFamilies.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            // Deleting a NodeRelations row removes the RelationDetails rows that share its
            // RelationID.
            fkc = new global::System.Data.ForeignKeyConstraint("NodeRelations2RelationDetails", new global::System.Data.DataColumn[] {
                        this.tableNodeRelations.RelationIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableRelationDetails.RelationIDColumn});
            this.tableRelationDetails.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Nodes2NodeProperties", new global::System.Data.DataColumn[] {
                        this.tableNodes.NodeIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableNodeProperties.NodeIDColumn});
            this.tableNodeProperties.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            // Through this key and Languages2PropertyLanguages, removing a language takes both its
            // node translations and its property translations with it.
            fkc = new global::System.Data.ForeignKeyConstraint("Languages2NodeLanguages", new global::System.Data.DataColumn[] {
                        this.tableLanguages.LanguageIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableNodeLanguages.LanguageIDColumn});
            this.tableNodeLanguages.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            // NodeLanguages is tied to Nodes through its NLID column and to Languages through
            // LanguageID. With constraints enforced, a row needs a matching parent in both tables.
            fkc = new global::System.Data.ForeignKeyConstraint("Nodes2NodeLanguages", new global::System.Data.DataColumn[] {
                        this.tableNodes.NodeIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableNodeLanguages.NLIDColumn});
            this.tableNodeLanguages.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            fkc = new global::System.Data.ForeignKeyConstraint("Languages2PropertyLanguages", new global::System.Data.DataColumn[] {
                        this.tableLanguages.LanguageIDColumn}, new global::System.Data.DataColumn[] {
                        this.tablePropertyLanguages.LanguageIDColumn});
            this.tablePropertyLanguages.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            // PropertyLanguages works the same way: it matches a property through PLID and a
            // language through LanguageID.
            fkc = new global::System.Data.ForeignKeyConstraint("Properties2PropertyLanguages", new global::System.Data.DataColumn[] {
                        this.tableProperties.PropertyIDColumn}, new global::System.Data.DataColumn[] {
                        this.tablePropertyLanguages.PLIDColumn});
            this.tablePropertyLanguages.Constraints.Add(fkc);
            fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
            fkc.DeleteRule = global::System.Data.Rule.Cascade;
            fkc.UpdateRule = global::System.Data.Rule.Cascade;
            // Relations are created with createConstraints false, so they add no keys of their
            // own. The foreign keys above already enforce and cascade; these relations only let
            // code walk from parent rows to child rows, for example through GetChildRows.
            this.relationNodes2ChildNodes = new global::System.Data.DataRelation("Nodes2ChildNodes", new global::System.Data.DataColumn[] {
                        this.tableNodes.NodeIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableNodeFamilies.ParentNodeIDColumn}, false);
            base.Relations.Add(this.relationNodes2ChildNodes);
            this.relationNodeRelations2RelationDetails = new global::System.Data.DataRelation("NodeRelations2RelationDetails", new global::System.Data.DataColumn[] {
                        this.tableNodeRelations.RelationIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableRelationDetails.RelationIDColumn}, false);
            base.Relations.Add(this.relationNodeRelations2RelationDetails);
            this.relationLanguages2NodeLanguages = new global::System.Data.DataRelation("Languages2NodeLanguages", new global::System.Data.DataColumn[] {
                        this.tableLanguages.LanguageIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableNodeLanguages.LanguageIDColumn}, false);
            base.Relations.Add(this.relationLanguages2NodeLanguages);
            this.relationLanguages2PropertyLanguages = new global::System.Data.DataRelation("Languages2PropertyLanguages", new global::System.Data.DataColumn[] {
                        this.tableLanguages.LanguageIDColumn}, new global::System.Data.DataColumn[] {
                        this.tablePropertyLanguages.LanguageIDColumn}, false);
            base.Relations.Add(this.relationLanguages2PropertyLanguages);
            this.relationProperties2PropertyLanguages = new global::System.Data.DataRelation("Properties2PropertyLanguages", new global::System.Data.DataColumn[] {
                        this.tableProperties.PropertyIDColumn}, new global::System.Data.DataColumn[] {
                        this.tablePropertyLanguages.PLIDColumn}, false);
            base.Relations.Add(this.relationProperties2PropertyLanguages);
            this.relationNodes2NodeLanguages = new global::System.Data.DataRelation("Nodes2NodeLanguages", new global::System.Data.DataColumn[] {
                        this.tableNodes.NodeIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableNodeLanguages.NLIDColumn}, false);
            base.Relations.Add(this.relationNodes2NodeLanguages);
            this.relationNodes2NodeProperties = new global::System.Data.DataRelation("Nodes2NodeProperties", new global::System.Data.DataColumn[] {
                        this.tableNodes.NodeIDColumn}, new global::System.Data.DataColumn[] {
                        this.tableNodeProperties.NodeIDColumn}, false);
            base.Relations.Add(this.relationNodes2NodeProperties);
        }
        
        /// <summary>
        /// Per-table counterparts of ShouldSerializeTables. Each returns false so that the designer
        /// does not write the matching typed property.
        /// </summary>
        private bool ShouldSerializeProperties() {
            return false;
        }
        
        private bool ShouldSerializeNodes() {
            return false;
        }
        
        private bool ShouldSerializeNodeFamilies() {
            return false;
        }
        
        private bool ShouldSerializeCategories() {
            return false;
        }
        
        private bool ShouldSerializeNodeRelations() {
            return false;
        }
        
        private bool ShouldSerializeRelationDetails() {
            return false;
        }
        
        private bool ShouldSerializeConditions() {
            return false;
        }
        
        private bool ShouldSerializeControlTypes() {
            return false;
        }
        
        private bool ShouldSerializeDataTypes() {
            return false;
        }
        
        private bool ShouldSerializePossibleValues() {
            return false;
        }
        
        private bool ShouldSerializeNodeProperties() {
            return false;
        }
        
        private bool ShouldSerializePropertyFamilies() {
            return false;
        }
        
        private bool ShouldSerializeLanguages() {
            return false;
        }
        
        private bool ShouldSerializeNodeLanguages() {
            return false;
        }
        
        private bool ShouldSerializePropertyLanguages() {
            return false;
        }
        
        /// <summary>
        /// Only Remove matters here. Otherwise a removed table or relation would stay referenced by
        /// its typed field; InitVars re-reads every field by name, so the removed one becomes null.
        /// Additions refresh nothing, so a table added later under a known name is picked up only
        /// by the next InitVars.
        /// </summary>
        private void SchemaChanged(object sender, global::System.ComponentModel.CollectionChangeEventArgs e) {
            if ((e.Action == global::System.ComponentModel.CollectionChangeAction.Remove)) {
                this.InitVars();
            }
        }
    }
}

#pragma warning restore 1591
