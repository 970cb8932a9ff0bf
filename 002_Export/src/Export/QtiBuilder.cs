/*
 * Converts the authored node tree held in an XmlDocument into one XML test package. Build opens
 * the output file, makes sure the assessment has a BackgroundNode, derives the assessment's
 * identifiers and hands the top assessment node to GenerateXmlFromNode. That method takes a
 * per-type template from the resource set chosen in the constructor, expands its
 * asterisk-delimited tags by recursing into child nodes, then lets AddPropertyValues route the
 * node to one Add...Properties method that fills the template's numbered placeholders from
 * property rows. Score nodes, question pages and the feedback builders also append to shared
 * string fields (qmOutcomes, scoreCalculations, endOfQuiz) that later tags and the report page
 * read, so the order of generation matters.
 */
namespace Export
{
	using System;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Data;
    using System.Resources;
    using System.Collections;
    using System.Windows.Forms;
    using System.Reflection;
	
	using Shared;
    using Shared.DAL;
    using Shared.Dynamics;
    using Shared.Miscellenous;
    using Shared.Controls;
    using static Shared.Controls.CheckAnswerControl;

    /// <summary>
    /// Builds the export XML for a quiz from its node structure.
    /// </summary>
    public class QtiBuilder
    {
        /// <summary>
        /// The authored project document. Lookups reach the assessment through
        /// Structure/Node/Nodes/Node and shared settings through Style. Build changes it for the
        /// length of one run by appending a background node, and removes that node again
        /// afterwards.
        /// </summary>
        private XmlDocument xmlDoc;
        /// <summary>
        /// Holds one template string per node type name. GenerateXmlFromNode looks up the template
        /// by the node's Type attribute, and a type with no entry yields null.
        /// </summary>
        private ResourceManager rmQti;
        /// <summary>
        /// Created and closed inside Build. The whole generated package goes through it in a single
        /// WriteRaw call, after the declaration.
        /// </summary>
        private XmlTextWriter writer;
        private XmlNamespaceManager xmlnsmgr;
        /// <summary>
        /// The export flavour chosen at construction. It selects the template set and switches
        /// several branches: jump and some score actions are dropped, answer checks are limited to
        /// their own page, and width and height attributes are suppressed for QtiExport.
        /// </summary>
        private BuildType buildType;

        /// <summary>
        /// Maps each character that EscapeString replaces to its entity form. It is static and is
        /// filled once by the static constructor.
        /// </summary>
        private static System.Collections.Specialized.ListDictionary htCharacters;
        private string fileName;
        /// <summary>
        /// Non-null only while Build runs on a document that had no BackgroundNode directly under
        /// the assessment. Build's finally block detaches that node and resets this field.
        /// </summary>
        private XmlNode backgroundTempNode;
        /// <summary>
        /// Dot-prefixed form of hiddenSectionIdent2. It is inserted before the first dot of
        /// resolved ident chains so that variable and response references point inside the
        /// generated section. The defaults stand until Build derives the real values.
        /// </summary>
        private string hiddenSectionIdent = ".none";
        private string hiddenSectionIdent2 = "none";
        /// <summary>
        /// Display identifier of the assessment, set by Build and written into placeholder {1} of
        /// the assessment template.
        /// </summary>
        private string assessmentID = "blank";

        /// <summary>
        /// May be null; in that case ignored nodes are neither reported nor flagged in
        /// ignoredNodes.
        /// </summary>
        private ICompilationStatusHandler compilationHandler;
        /// <summary>
        /// Set by SendMessage when a node produced empty output and a handler was present. Nothing
        /// in this class clears it.
        /// </summary>
        private bool ignoredNodes = false;
        /// <summary>
        /// Accumulates OUTCOME entries from every ScoreNode processed. The next *Var-QMOUTCOMES*
        /// tag expanded by GenerateXmlFromNode takes the whole text and clears it, so only score
        /// nodes generated before that tag is reached are included.
        /// </summary>
        private string qmOutcomes = "";
        /// <summary>
        /// Collects the feedback items of question pages when the feedback mode is End Of Quiz, in
        /// the order getQuestionPage is called.
        /// </summary>
        private string endOfQuiz = "";
        /// <summary>
        /// Grows by two response conditions per question page through addFinalScoreCalculations.
        /// generateReportPage embeds the whole text, so the report page has to be built after every
        /// question page.
        /// </summary>
        private string scoreCalculations = "";
		/// <summary>
		/// Set by each getQuestionPage call from the assessment setting. Later lookups that pass it
		/// decide whether author text is taken as HTML or has its whitespace converted to markup.
		/// Until the first question page is built it stays false.
		/// </summary>
		private bool treatAsHTML = false;
        /// <summary>
        /// Counts the question pages built so far. Each question page takes the count as its
        /// question number before it is raised, so the first question is number 0; the report page
        /// receives the final count.
        /// </summary>
        private int numberOfQuestions = 0;

        /// <summary>
        /// Stores the document and output path and picks the resource base name for the build type;
        /// PagePreview shares the XanderExport templates. The ResourceManager reads from the
        /// executing assembly, so the named resource sets must be embedded there.
        /// </summary>
        public QtiBuilder(XmlDocument xmlDoc, XmlNamespaceManager xmlnsmgr, string fileName, BuildType buildType, 
            ICompilationStatusHandler compilationHandler)
        {
            this.xmlDoc = xmlDoc;
            this.fileName = fileName;
            this.xmlnsmgr = xmlnsmgr;
            this.buildType = buildType;

            string resource_object = "";
            this.compilationHandler = compilationHandler;

            if (buildType == BuildType.XanderExport || buildType == BuildType.PagePreview)
            {
                resource_object = "Export.Generics.XanderExport";
            }
            else if (buildType == BuildType.QtiExport)
            {
                resource_object = "Export.Generics.QtiExport";
            }
            else if (buildType == BuildType.Qti2Export)
            {
                resource_object = "Export.Generics.Qti2Export";
            }
            else if (buildType == BuildType.QMLExport)
            {
                resource_object = "Export.Generics.QMLExport";
            }

            this.rmQti = new ResourceManager(resource_object, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Reports whether any node was announced to the compilation handler as ignored during a
        /// build. The setter lets callers reset it between builds.
        /// </summary>
        public bool IgnoredNodes
        {
            get { return this.ignoredNodes; }
            set { ignoredNodes = value; }
        }

        /// <summary>
        /// Adds the five XML special characters and the asterisk. The asterisk becomes a numeric
        /// character reference because GenerateXmlFromNode treats a bare asterisk in already
        /// expanded child output as the start of a template tag.
        /// </summary>
        private static void InitializeHashtable()
        {
            htCharacters.Add("&", "&amp;");
            htCharacters.Add("<", "&lt;");
            htCharacters.Add(">", "&gt;");
            htCharacters.Add("'", "&apos;");
            htCharacters.Add("\"", "&quot;");
            htCharacters.Add("*", "&#42;");
        }

        /// <summary>
        /// Runs before any static or instance member is used, so EscapeString always finds the
        /// table filled.
        /// </summary>
        static QtiBuilder()
        {
            QtiBuilder.htCharacters = new System.Collections.Specialized.ListDictionary();
            QtiBuilder.InitializeHashtable();
        }

        /// <summary>
        /// Replaces every occurrence of each table key with its entity, one key at a time in the
        /// order the keys were added, '&' first, and returns the new string. A null target makes the
        /// StringBuilder start empty, so the result is an empty string; callers rely on this when
        /// they test Length right after escaping.
        /// </summary>
        public static string EscapeString(string target)
        {
            StringBuilder sb = new StringBuilder(target);
            foreach (string str in htCharacters.Keys)
            {
                sb.Replace(str, htCharacters[str].ToString());
            }
            return sb.ToString();
        }

  
        /// <summary>
        /// Build the QTI export file.
        /// </summary>
        public void Build(BuildType buildType)
        {
            // The XmlTextWriter only creates the UTF-8 file and its declaration. Everything after
            // that goes in as raw text, which the writer does not check for well-formedness.
            this.writer = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
            this.writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"");

            // Must run before generation so the assessment template always finds a BackgroundNode
            // to expand. The finally block below undoes the change.
            CheckBackgroundNode();

            try
            {
                // The first Node under Structure/Node/Nodes is treated as the assessment
                // throughout the class; every ...ForAssessment helper reads from this same node.
                XmlNode topNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
                // Dots and apostrophes are stripped from the assessment's default name before
                // escaping, and the node id is put in front: id 3 with name "Unit 1.a" gives
                // "3Unit 1a". Removing dots keeps this value from adding extra segments when it is
                // spliced into dot-separated ident chains.
                this.hiddenSectionIdent2 = topNode.Attributes["id"].Value + EscapeString(DynamicContent.GetDefaultName(topNode, xmlDoc.DocumentElement.SelectSingleNode("Style"), xmlnsmgr).Replace(".", "").Replace("'",""));
                // The leading dot lets an Insert at a chain's first dot add exactly one segment:
                // "S.P" with ".3Unit 1a" becomes "S.3Unit 1a.P".
                this.hiddenSectionIdent = "." + hiddenSectionIdent2;
                // Same cleaned name with " #" and the id appended, giving "Unit 1a #3" for the
                // example above.
                this.assessmentID = EscapeString(DynamicContent.GetDefaultName(topNode, xmlDoc.DocumentElement.SelectSingleNode("Style"), xmlnsmgr).Replace(".", "").Replace("'","")) + " #" + topNode.Attributes["id"].Value;

                // Index 0 because the assessment is the root of the recursion. The returned text
                // already has every descendant expanded and formatted.
                string contents = GenerateXmlFromNode(topNode, 0);
                writer.WriteRaw(contents);
            }
            catch (Exception ex)
            {
                // The user is told first; the exception is then passed to
                // Messages.ThrowGeneralError, and the finally block still restores the document
                // and closes the file.
                MessageBox.Show("There was a problem creating your preview, Quiz or Assessment. Please save your work and try restarting the program.");
                Messages.ThrowGeneralError(ex);
            }
            finally
            {
                if (backgroundTempNode != null)
                {
                    // Removes the node CheckBackgroundNode added, so the in-memory project is left
                    // as it was. A BackgroundNode the author created is never touched, because
                    // this field stays null for it.
                    xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node/Nodes").RemoveChild(backgroundTempNode);
                    backgroundTempNode = null;   
                }
                
                // Closing here flushes the file even after a failure. Content is written in one
                // piece only after generation succeeds, so after a failure the file holds just the
                // XML declaration.
                this.writer.Close();
            }
        }

        /// <summary>
        /// Adds a BackgroundNode as the last child of the assessment when none exists among its
        /// direct children, and remembers it in backgroundTempNode. The new id is the assessment
        /// id, a dash and the child count plus one: an assessment "3" with four children gets
        /// "3-5". Removal happens only in Build, so a call from anywhere else leaves the node
        /// attached.
        /// </summary>
        public void CheckBackgroundNode()
        {
            XmlNode topNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
            
            // Only direct children are searched; a background nested under a section does not
            // count.
            XmlNode BgNode = topNode.SelectSingleNode(string.Format("Nodes/Node[@Type='{0}']", "BackgroundNode"));

            if (BgNode == null)
            {
                string newNodeID = topNode.Attributes["id"].Value + "-" + (topNode.SelectSingleNode("Nodes").ChildNodes.Count + 1);
                this.backgroundTempNode = NodeShared.CreateNewNode(this.xmlDoc, newNodeID, "7", "BackgroundNode");

                // append to the assessment
                topNode.SelectSingleNode("Nodes").AppendChild(this.backgroundTempNode);    
            }
        }


        /// <summary>
        /// Recursively generates the XML for the specified XmlNode.
        /// </summary>
        /// <param name="node">The XmlNode that is being used to generate XML.</param>
        /// <param name="nodeIndexNumber">The index number, within the parent node, for the
        /// node being outputted.</param>
        /// <returns>Returns the generated XML for the passed in XmlNode.</returns>
        private string GenerateXmlFromNode(XmlNode node, int nodeIndexNumber)
        {
            // The Type attribute both selects the template and names the node in the nodesLoaded
            // bookkeeping, so every node reached here must carry it.
            string nodeType = node.Attributes["Type"].Value;
            string nodeFormat = rmQti.GetString(nodeType);
            // Type names already emitted for this node. *Load-Childs* skips children of these
            // types, so content produced by a named or recursive tag is not output twice.
            ArrayList nodesLoaded = new ArrayList(5);

            // For QtiExport these types are pre-marked on the assessment and on sections, so
            // *Load-Childs* never emits them among the ordinary children.
            if (this.buildType == BuildType.QtiExport)
            {
                if (nodeType == "AssessmentNode")
                {
                    nodesLoaded.AddRange(new string[] {"BackgroundNode", "LoadingNode", "TransmissionNode", "FinishNode"});
                }
                else if (nodeType == "SectionNode")
                {
                    nodesLoaded.Add("BackgroundNode");
                }

            }

            // Each pass finds one tag and replaces every occurrence of it, so the loop ends when
            // no unescaped asterisk is left. An empty or missing template skips it entirely.
            while ( (nodeFormat != null) && (nodeFormat.Length >= 1) )
            {
                // Three asterisks in a row are an escaped literal and are skipped three characters
                // at a time until a lone asterisk is found or none remain. In "a***b*Tag*" the
                // scan starts at 1, jumps past the triple to 4 and lands on the asterisk at 5
                // before Tag.
                int startIndex = 0;
                
                // GOTO first '*' found
                startIndex = nodeFormat.IndexOf("*", startIndex);
                // now check to see if this '*' is escaped (if len < 3, this must be an invalid escape)
                while (nodeFormat[startIndex+1] == '*' && nodeFormat[startIndex+2] == '*') 
                {
                    // increment 3 to look for next starIndex
                    startIndex += 3;

                    // guard against no remaining terms
                    if (startIndex >= nodeFormat.Length)
                    {
                        // Running past the end means only escaped triples were left.
                        startIndex = -1;
                        break;
                    }

                    startIndex = nodeFormat.IndexOf("*", startIndex);

                    if (startIndex == -1)
                        break;
                }

                // No tag remains, so template expansion is finished.
                if (startIndex == -1)
                    break    ;         

                // A recursive load tag anywhere after the current position takes priority over
                // earlier tags. Descendant content, and any shared state it fills such as
                // qmOutcomes, therefore exists before tags to its left are expanded.
                int tagOffsetIndex = nodeFormat.IndexOf("*LoadR-", startIndex);

                // primarily looking for these :(*Tag*) (^T) not a recursive load
                if (tagOffsetIndex == -1) 
                {
                    tagOffsetIndex = nodeFormat.IndexOf("*", startIndex);
                }
                
                // The tag name is the text between the chosen asterisk and the next one: in
                // "<x>*Load-Childs*</x>" it is "Load-Childs". Names are matched with IndexOf
                // below, so the order of the checks decides which kind a tag is.
                string tagName = nodeFormat.Substring(tagOffsetIndex + 1, nodeFormat.IndexOf("*", tagOffsetIndex + 1) - tagOffsetIndex - 1);
                if (tagName.IndexOf("Var-QMOUTCOMES") != -1)
                {
                    // Inserts every outcome gathered so far and clears the buffer, so a later
                    // *Var-QMOUTCOMES* tag gets only outcomes added after this point.
                    nodeFormat = nodeFormat.Replace(string.Format("*{0}*", "Var-QMOUTCOMES"), this.qmOutcomes);
                    this.qmOutcomes = "";
                }
                else if (tagName.IndexOf("Load-") != -1)
                {
                    StringBuilder sb = new StringBuilder();
                    string typeToLoad = tagName.Substring("Load-".Length);
                    
                    // Children are visited in document order and keep their position among all
                    // siblings as their index, even when earlier siblings are skipped. The node
                    // must have a Nodes element for this tag.
                    if (typeToLoad == "Childs")
                    {
                        XmlNodeList childs = node.SelectSingleNode("Nodes").ChildNodes;
                        for (int i = 0; i < childs.Count; i++)
                        {
                            if (!nodesLoaded.Contains(childs[i].Attributes["Type"].Value))
                            {
                                sb.Append(GenerateXmlFromNode(childs[i], i));
                            }
                        }
                        
                        nodeFormat = nodeFormat.Replace(string.Format("*{0}*", "Load-Childs"), sb.ToString());
                    }
                    else // <<Load after recursion.
                    {

                        // Only direct children of the named type, numbered 0, 1, 2 among
                        // themselves. The type is not added to nodesLoaded, so a *Load-Childs*
                        // expanded afterwards still includes these children.
                        XmlNodeList nodeListType = node.SelectNodes(string.Format("Nodes/Node[@Type='{0}']", typeToLoad));
                        
                        for (int i = 0; i < nodeListType.Count; i++)
                        {
                            sb.Append(GenerateXmlFromNode(nodeListType[i], i));
                        }
                        
                        nodeFormat = nodeFormat.Replace(string.Format("*{0}*", "Load-" + typeToLoad), sb.ToString());
                    }
                }
                else if (tagName.IndexOf("LoadR-") != -1)
                {
                    StringBuilder sb = new StringBuilder();
                    string typeToLoad = tagName.Substring("LoadR-".Length);
                    
                    // Marked before recursing, so a *Load-Childs* expanded later in this template
                    // leaves direct children of this type out.
                    nodesLoaded.Add(typeToLoad);
                    
                    // descendant:: searches every depth below this node, so nodes of the type
                    // nested inside sections or pages are all gathered here, in document order.
                    XmlNodeList nodeListType = node.SelectNodes(string.Format("descendant::Node[@Type='{0}']", typeToLoad));
                    
                    for (int i = 0; i < nodeListType.Count; i++)
                    {
                        sb.Append(GenerateXmlFromNode(nodeListType[i], i));
                    }
                    
                    nodeFormat = nodeFormat.Replace(string.Format("*{0}*", "LoadR-" + typeToLoad), sb.ToString());
                }
                else // <<Load none.
                {
                    // Any other tag names a child type to embed once. Only the first direct child
                    // of that type is used, and an absent child leaves nothing in place of the
                    // tag.
                    XmlNode childNodeToLoad = node.SelectSingleNode(string.Format("Nodes/Node[@Type='{0}']", tagName));

                    if (childNodeToLoad != null)
                    {
                       
                        nodeFormat = nodeFormat.Replace(string.Format("*{0}*", tagName), GenerateXmlFromNode(childNodeToLoad, 0));
                    }
                    else
                    {
                        // blank if tagname not found...
                        nodeFormat = nodeFormat.Replace(string.Format("*{0}*", tagName), "");
                    }
                    // Recorded even when no child was found; there is then no direct child of that
                    // type for *Load-Childs* to skip anyway.
                    nodesLoaded.Add(tagName);
                }
            }

            // Child output inserted above had its braces doubled by its own AddPropertyValues
            // call, so the string.Format done there for this node turns them back into single
            // braces while filling this node's placeholders.
            AddPropertyValues(node, ref nodeFormat, nodeIndexNumber);

            // An Add...Properties method that sets rawXml to empty (missing file name, empty
            // action, failed page check) drops the node, which is then reported as ignored. A null
            // result is not reported.
            if ((nodeFormat != null) && (nodeFormat.Length < 1))
            {
                SendMessage(node, null);
            }

            // Null is returned for a type with no template. StringBuilder.Append and
            // String.Replace in the callers treat null as empty text.
            return nodeFormat;
        }

        /// <summary>
        /// Maps the node's Type name to a case number and calls the matching method, which rewrites
        /// rawXml with string.Format. Types missing from the table are left unformatted.
        /// TitleTextNode shares the text handler, and Row, Column and Position share one handler.
        /// </summary>
        private void AddPropertyValues(XmlNode target, ref string rawXml, int nodeIndexNumber)
        {
            Hashtable h = new Hashtable(56,0.5f);
            h.Add("AssessmentNode", 0);
            h.Add("SectionNode", 1);
            h.Add("PageNode", 2);
            h.Add("LoadingNode", 3);
            h.Add("TransmissionNode", 4);
            h.Add("FinishNode", 5);
            h.Add("BackgroundNode", 6);
            h.Add("TitleTextNode", 7);
            h.Add("TextNode", 8);
            h.Add("ImageNode", 9);
            h.Add("FlashNode", 10);
            h.Add("ChoiceQuestionNode", 11);
            h.Add("OptionNode", 12);
            h.Add("RowNode", 13);
            h.Add("ColumnNode", 14);
            h.Add("PositionNode", 15);
            h.Add("AudioNode", 16);
            h.Add("VideoNode", 17);
            h.Add("FreeTextQuestionNode", 18);
            h.Add("FlashQuestionNode", 19);
            h.Add("EvaluateNode", 20);
            h.Add("ScoreNode", 21);
            h.Add("ActionNode", 22);
            h.Add("CheckAnswerNode", 23);
            h.Add("CheckDurationNode", 24);
            h.Add("CheckScoreNode", 25);
            h.Add("DisplayScoreNode", 26);
            h.Add("FeedbackNode", 27);
            h.Add("QEMultipleChoiceQuestion", 28);
            h.Add("QEMultipleResponseQuestion", 29);
            h.Add("QEFIBQuestion", 30);
            h.Add("QESequencingQuestion", 31);
            h.Add("QEMatchingQuestion", 32);
            h.Add("QETrueFalseQuestion", 33);
            h.Add("QEPartialCreditQuestion", 34);
            h.Add("QEEssayQuestion", 35);

            // An unknown type gives null from the Hashtable indexer and becomes -1, which no case
            // matches.
            object typeIndex = h[target.Attributes["Type"].Value];
            switch ((typeIndex == null) ? -1 : (int) typeIndex) 
            {
                case 0 :  AddAssessmentNodeProperties(target, ref rawXml); break;
                    // assessment
                case 1 :  AddSectionNodeProperties(target, ref rawXml); break;
                    // section
                case 2 :  AddPageNodeProperties(target, ref rawXml); break;
                    // page
                case 3 :  AddLoadingNodeProperties(target, ref rawXml); break;
                case 4 :  AddTransmissionNodeProperties(target, ref rawXml); break;
                case 5 :  AddFinishNodeProperties(target, ref rawXml); break;
                case 6 :  AddBackgroundNodeProperties(target, ref rawXml); break;
                case 7 :  
                case 8 :  AddTextNodeProperties(target, ref rawXml); break;
                case 9 :  AddImageNodeProperties(target, ref rawXml); break;
                case 10 :  AddFlashNodeProperties(target, ref rawXml); break;
                case 11 :  AddChoiceQuestionNodeProperties(target, ref rawXml); break;
                case 12 :  AddOptionNodeProperties(target, ref rawXml); break;
                case 13 : 
                case 14 :
                case 15 :  AddRowColumnPositionNodeProperties(target, ref rawXml); break;
                case 16 :  AddAudioVideoNodeProperties(target, ref rawXml, true); break;
                case 17 :  AddAudioVideoNodeProperties(target, ref rawXml, false); break;
                case 18 :  AddFreeTextQuestionNodeProperties(target, ref rawXml); break;
                case 19 :  AddFlashQuestionNodeProperties(target, ref rawXml); break;
                case 20 : AddEvaulateNodeProperties(target, ref rawXml); break;
                case 21 : AddScoreNodeProperties(target, ref rawXml); break;
                case 22 : AddActionNodeProperties(target, ref rawXml); break;
                case 23 : AddCheckAnswerNodeProperties(target, ref rawXml); break;
                case 24 : AddCheckDurationNodeProperties(target, ref rawXml); break;
                case 25 : AddCheckScoreNodeProperties(target, ref rawXml); break;
                case 26 : AddDisplayScoreNodeProperties(target, ref rawXml); break;
                case 27 : AddFeedbackNodeProperties(target, ref rawXml); break;
                case 28 :
                case 29 :
                case 30 :
                case 31 :
                case 32 :
                case 33 :
                case 34 :
                case 35 : AddQuestionNodeProperties(target, ref rawXml); break;
            }
            
            // Doubles every brace so the parent's string.Format turns them back into single
            // braces: a child emitting "f{x}" becomes "f{{x}}", and after the parent formats it
            // reads "f{x}" again. The assessment is the root and nobody formats it again, so its
            // braces stay single. A null rawXml makes Replace throw, and the empty catch leaves it
            // null.
            try
            {
                if (target.Attributes["Type"].Value != "AssessmentNode")
                {
                    rawXml = rawXml.Replace("{", "{{").Replace("}", "}}");
                }
            }
            catch (Exception)
            {
                // silent exit
            }
        }

        #region Add Assessment node properties.
        /// <summary>
        /// Add Assessment node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Assessment node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddAssessmentNodeProperties(XmlNode target, ref string rawXml)
        {
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");

            string identName = target.Attributes["id"].Value;
            // The title is field 0 of property 25 read from the assessment. It fills both
            // placeholders {0} and {3}.
            string title = getEscapedValueForAssessment(styleNode, 25, false, ";", 0);
            string width = getEscapedValueForAssessment(styleNode, 33, true);
            string height = getEscapedValueForAssessment(styleNode, 32, true);

            // The duration setting is read from the assessment and turned into whole seconds. A
            // disabled or empty setting gives -1 and no duration element.
            DataRow drDuration = DataAccess.dsNodeSystem.Properties.Rows.Find(226);
            string duration = PropertyShared.GetValue(target, styleNode, drDuration, this.xmlnsmgr, null, false);
            int durationInSeconds = GetDurationFromString(duration);

            string durationsXml = "";
            string calculatorXml = "";
            string evaluateXml = "";
            string helpXml = "";
            string declarationXml = "";

            // ISO 8601 duration form: 90 seconds becomes <duration>PT90S</duration>.
            if (durationInSeconds > 0)
            {
                durationsXml = string.Format("<duration>PT{0}S</duration>", durationInSeconds);
            }

            // The children are expanded before this runs, so every question page has added its
            // score calculations, and in End Of Quiz mode its feedback, by now. The report page
            // and those feedback items go in the hidden section after the questions; the
            // questions' random selection is read from that section too. A preview computes the
            // scores without showing the report.
            if (this.numberOfQuestions > 0)
            {
                string hiddenSectionLocation = this.assessmentID + this.hiddenSectionIdent;
                calculatorXml = generateReportPage(styleNode, target.SelectNodes("descendant::Node[@NID >= 42 and @NID <= 49]"), this.numberOfQuestions, hiddenSectionLocation, hiddenSectionLocation, hiddenSectionLocation, hiddenSectionLocation, this.buildType == BuildType.PagePreview);
                evaluateXml = this.endOfQuiz;
            }

            // The quiz's own font overrides go beside the movie's other styles.
            if (this.buildType == BuildType.XanderExport || this.buildType == BuildType.PagePreview)
            {
                QuizAddOverridenStyles(styleNode);
            }

            // Placeholders in order: {0} title, {1} assessmentID, {2} node id, {3} title, {4}
            // hiddenSectionIdent2, {5} duration element or empty, {6} and {7} the style values of
            // properties 33 and 32, {9} the report page and {10} the End Of Quiz feedback items
            // (both empty without questions), and {8} and {11} empty strings.
            rawXml = string.Format(rawXml, 
                title,
                this.assessmentID, 
                identName, 
                title, 
                this.hiddenSectionIdent2, 
                durationsXml, 
                width, 
                height, 
                declarationXml, 
                calculatorXml, 
                evaluateXml, 
                helpXml);
            // The closing tag is appended after formatting, so the assessment template must leave
            // its root element open.
            rawXml = rawXml + "</assessment>";
        }

        /// <summary>
        /// Builds the CalculationPage item. Its outcomes declare the score variables, the
        /// accumulated scoreCalculations sum each selected question, then PERCENTAGESCORE and
        /// PASSFAIL are derived and, unless dontShowReport is set, the GeneralReport,
        /// FooterFeedback and pass or fail blocks are shown. Its text depends on scoreCalculations
        /// and treatAsHTML, which getQuestionPage sets, so it belongs after the last question page.
        /// </summary>
        public string generateReportPage(XmlNode styleNode, XmlNodeList pageNodes, int numberOfQuestions, string randomID, string pagesLocation, string introLocation, string calculateLocation, bool dontShowReport)
        {
            string s = "";

            string textPass1 = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 398, false, this.treatAsHTML);
            string textFail1 = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 399, false, this.treatAsHTML);
            string textPass2 = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 356, false, ";", 1, this.treatAsHTML);
            string textFail2 = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 356, false, ";", 2, this.treatAsHTML);
            // Property 356 packs three ';' fields: field 0 switches the result comment on, fields
            // 1 and 2 are the pass and fail comment texts read above.
            bool showResultComment = this.getEscapedValueForAssessment(styleNode, 356, false, ";", 0).ToLower().Equals("true");
            bool showHtmlResult = this.getEscapedValueForAssessment(styleNode, 359, false).ToLower().Equals("true");
            bool showEmailResult = this.getEscapedValueForAssessment(styleNode, 358, false, ";", 0).ToLower().Equals("true");
            bool showPercentageToPass = this.getEscapedValueForAssessment(styleNode, 355, false).ToLower().Equals("true");
            bool showPercentage = this.getEscapedValueForAssessment(styleNode, 401, false).ToLower().Equals("true");
            bool showMarscore = this.getEscapedValueForAssessment(styleNode, 402, false).ToLower().Equals("true");
            bool doPassFail = this.getEscapedValueForAssessment(styleNode, 403, false).ToLower().Equals("true");
            bool showTotalPossible = this.getEscapedValueForAssessment(styleNode, 409, false).ToLower().Equals("true");
            bool showCandidateInfoBeforePass = this.getEscapedValueForAssessment(styleNode, 400, false).ToLower().Equals("true");
            // Parsed with the current culture's number format. The value becomes both
            // PERCENTAGEPASS's default and the pass threshold compared below; an empty value makes
            // double.Parse throw.
            double percentage = double.Parse(getEscapedValueForAssessment(styleNode, 349, false));
						
            
            s = s + "<item ident=\"CalculationPage\" title=\"CalculationPage\" class=\"reportpage\">";
            s = s + "<resprocessing>";
            s = s + "<outcomes>";
            s = s + "<decvar defaultval=\"0\" minvalue=\"0\" varname=\"OVERALLSCORE\" vartype=\"Decimal\"/>";
            s = s + "<decvar defaultval=\"0\" minvalue=\"0\" varname=\"TOTALPOSSIBLESCORE\" vartype=\"Decimal\"/>";
            s = s + "<decvar defaultval=\"0\" minvalue=\"0\" maxvalue=\"100\" varname=\"PERCENTAGESCORE\" vartype=\"Integer\"/>";
            s = s + "<decvar defaultval=\"0\" varname=\"PERCENTAGESCORESTRING\" vartype=\"String\"/>";
            // The double is concatenated with its default ToString, so 70 is written as "70" and
            // 62.5 as "62.5" under a culture that uses a dot.
            s = s + "<decvar defaultval=\"" + percentage + "\" varname=\"PERCENTAGEPASS\" vartype=\"String\"/>";
            s = s + "<decvar defaultval=\"FAIL\" varname=\"PASSFAIL\" vartype=\"String\"/>";
            s = s + "</outcomes>";
            // One pair of conditions per question page, added by addFinalScoreCalculations,
            // accumulates OVERALLSCORE and TOTALPOSSIBLESCORE before the percentage steps below
            // run.
            s = s + this.scoreCalculations;
			
            // PERCENTAGESCORE starts at 0, gets OVERALLSCORE added, is multiplied by 100 and
            // divided by TOTALPOSSIBLESCORE: 7 out of 10 gives 7, then 700, then 70. Multiplying
            // before dividing keeps the intermediate value at a whole 700 instead of 0.7 for this
            // integer variable.
            s = s + "<respcondition continue=\"Yes\">";

            s = s + "<setvar varname=\"PERCENTAGESCORE\" sourcevarname=\"OVERALLSCORE\" action=\"Add\"></setvar>";
            s = s + "<setvar varname=\"PERCENTAGESCORE\" action=\"Multiply\">100</setvar>";
            s = s + "<setvar varname=\"PERCENTAGESCORE\" sourcevarname=\"TOTALPOSSIBLESCORE\" action=\"Divide\"></setvar>";
            s = s + "</respcondition>";
            s = s + "<respcondition continue=\"Yes\">";

            // PASSFAIL starts as FAIL and becomes PASS when the percentage is at least the
            // threshold, so 70 against a threshold of 70 passes.
            s = s + "<conditionvar><and><vargte varname=\"PERCENTAGESCORE\">" + percentage + "</vargte></and></conditionvar>";
            s = s + "<setvar varname=\"PASSFAIL\" action=\"Set\">PASS</setvar>";
            s = s + "</respcondition>";
            // With dontShowReport the item still computes the scores but declares and displays no
            // report feedback.
            if (!dontShowReport)
            {
                s = s + "<respcondition continue=\"Yes\">";
                s = s + "<conditionvar><and><varequal varname=\"PASSFAIL\">PASS</varequal></and></conditionvar>";
                s = s + "<displayfeedback linkrefid=\"GeneralReport\"/>";
                s = s + "<displayfeedback linkrefid=\"FooterFeedback\"/>";
                s = s + "<displayfeedback linkrefid=\"PassFeedback\"/>";
                s = s + "</respcondition>";
                s = s + "<respcondition continue=\"Yes\">";
                s = s + "<conditionvar><and><varequal varname=\"PASSFAIL\">FAIL</varequal></and></conditionvar>";
                s = s + "<displayfeedback linkrefid=\"GeneralReport\"/>";
                s = s + "<displayfeedback linkrefid=\"FooterFeedback\"/>";
                s = s + "<displayfeedback linkrefid=\"FailFeedback\"/>";
                s = s + "</respcondition>";
            }
            s = s + "</resprocessing>";
            
            //generalreport page
            string reportTitle = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 25, false, this.treatAsHTML);
            string reportTitleText = this.getEscapedValueForAssessment(styleNode, 25, false);
            
            string headerText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 386, false, this.treatAsHTML);
            string printText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 390, false, this.treatAsHTML);
            string printParameter = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 397, false, this.treatAsHTML);
            string emailText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 391, false, this.treatAsHTML);
            // Property 362 carries two fields, an embed-font flag and a charset, which both go to
            // the candidate matvar. With embedding switched off, the print parameter is forced to
            // "false".
            string embedFont = this.getEscapedValueForAssessment(styleNode, 362, false, ";", 0);
            string charset = this.getEscapedValueForAssessment(styleNode, 362, false, ";", 1);
            if (embedFont.ToLower().Equals("false"))
            {
                printParameter = "false";
            }

            // Paths are built from calculateLocation so the report's matvar elements read this
            // item's outcome variables, for example "S.CalculationPage.OVERALLSCORE" for location
            // "S".
            string calculatorString = calculateLocation + ".CalculationPage";
            string totalMarksText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 389, false, this.treatAsHTML);

            string mscoreString = "<matvar varname=\"" + calculatorString + ".OVERALLSCORE\" rows=\"1\" columns=\"30\" embedfont=\"true\" charset=\"US-ASCII\"/>";

            string scoreText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 393, false, this.treatAsHTML);

            string percentageString = "<matvar varname=\"" + calculatorString + ".PERCENTAGESCORE\" rows=\"1\" columns=\"4\" embedfont=\"true\" charset=\"US-ASCII\"/><mattext>%</mattext>";

            string totalPossibleText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 394, false, this.treatAsHTML);

            string totalPossibleString = "<matvar varname=\"" + calculatorString + ".TOTALPOSSIBLESCORE\" rows=\"1\" columns=\"30\" embedfont=\"true\" charset=\"US-ASCII\"/>";
			
            string passingPercentageText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 388, false, this.treatAsHTML);

            string passingPercentageString = "<matvar varname=\"" + calculatorString + ".PERCENTAGEPASS\" rows=\"1\" columns=\"4\" embedfont=\"true\" charset=\"US-ASCII\"/><mattext>%</mattext>";
            string passFailText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 387, false, this.treatAsHTML);
            string resultCommentText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 392, false, this.treatAsHTML);
            string footerText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 395, false, this.treatAsHTML);
            string nameString = Shared.Miscellenous.Utilities.GetAuthorInfo();
            string printPageText = this.getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 396, false, this.treatAsHTML);
            // The candidate field refers to the response named Candidate on the InstructionsPage
            // item under introLocation.
            string textToPrint = "<matvar respident=\"" + introLocation + ".InstructionsPage.Candidate\" rows=\"1\" columns=\"60\" embedfont=\"" + embedFont + "\" charset=\"" + charset + "\"/>";

            if (!dontShowReport)
            {

                // GeneralReport reserves its area and holds the print and email controls, the
                // title and header, and the score rows picked by the show flags.
                s = s + "<itemfeedback ident=\"GeneralReport\" reservearea=\"true\">";

                // Logo & Email
                s = s + "<flow class=\"backtotop\">";
                // The label is wrapped in an escaped font tag, so after XML parsing the mattext
                // holds HTML markup. The print setting is passed to the embedded application as
                // its _rotate parameter.
                if (showHtmlResult)
                {
                    s = s + "<flow class=\"position\">" +
                    "<material class=\"rightalign\">" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + printText + "&lt;br/&gt;&lt;/font&gt;</mattext>" +
                    "<matapplication uri=\"cqprintV1_1.swf\" height=\"28\" width=\"28\" parameters=\"_rotate=" + printParameter + "\" background=\"False\" alignment=\"Right\" embed=\"true\"/>" +
                    "</material>" + 
                    "</flow>";
                }
                if(showEmailResult)
                {
                    // Field 1 of property 358 is the recipient, lower-cased and escaped. The
                    // "&amp;" in the attribute becomes a plain "&" after parsing, separating
                    // _recipient from _subject.
                    string recipient = this.getEscapedValueForAssessment(styleNode, 358, false, ";", 1).ToLower();
                    
                    s = s + "<flow class=\"position\">" +
                    "<material class=\"rightalign\">" + 
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + emailText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "<matapplication uri=\"CQEmailV1_0.swf\" height=\"28\" width=\"28\"  parameters=\"_recipient=" + EscapeString(recipient) + "&amp;_subject=TestResults\" background=\"False\" alignment=\"Right\" embed=\"true\"/></material>" +
                    "</flow>";
                }
                s = s + "</flow>";

                // Title and header sit in a vertical flow next to an empty flow, inside one
                // horizontal row.
                s = s + "<flow class=\"horizontal,backtotop\">";
                s = s + "<flow class=\"vertical\">" +
                    "<material>" +
                        "<matemtext texttype=\"text/html\">" + reportTitle + "&lt;br/&gt;</matemtext>" +
                    "</material>" +
                    "<material>" +
                        "<mattext texttype=\"text/html\">" + headerText + "</mattext>" +
                    "</material>" +
                "</flow>";

                s = s + "<flow>" +
                "</flow>";
                s = s + "</flow>";

                // Each score row is a horizontal flow with up to two labelled values and a
                // trailing empty flow; a row whose flags are both off is still written, empty.
                s = s + "<flow class=\"horizontal\">"; 
                if (showMarscore)
                {
                    s = s + "<flow class=\"position\">" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + totalMarksText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "</material>" +
                    "<material>" +
                    mscoreString +
                    "</material>" +
                    "</flow>";
                }

                if (showPercentage)
                {
                    s = s + "<flow class=\"position\">" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + scoreText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "</material>" +
                    "<material>" +
                    percentageString +
                    "</material>" +
                    "</flow>";
                }
                s = s + "<flow>" +
                "</flow>" +
                "</flow>";

                s = s + "<flow class=\"horizontal\">";
                if (showTotalPossible)
                {

                    s = s + "<flow class=\"position\">" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + totalPossibleText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "</material>" +
                    "<material>" +
                    totalPossibleString +
                    "</material>" +
                    "</flow>";
                }
                if (showPercentageToPass)
                {

                    s = s + "<flow class=\"position\">" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + passingPercentageText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "</material>" +
                    "<material>" +
                    passingPercentageString +
                    "</material>" +
                    "</flow>";
                }

                s = s + "<flow>" +
                "</flow>" +
                "</flow>";

                // The candidate row, when enabled, shows the response typed on the instructions
                // page, padded with two empty flows.
                if (showCandidateInfoBeforePass)
                {

                    s = s + "<flow class=\"horizontal\">" +
                    "<flow class=\"position\">" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + printPageText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "</material>" +
                    "<material>" +
                    textToPrint +
                    "</material>" +
                    "</flow>" +
                    "<flow></flow>" +
                    "<flow></flow>" +
                    "</flow>";
                }

                s = s + "</itemfeedback>";

                // PassFeedback does not reserve its area, while GeneralReport, FailFeedback and
                // FooterFeedback do. Both result blocks repeat the pass/fail line and the comment
                // under the same two flags.
                s = s + "<itemfeedback ident=\"PassFeedback\" reservearea=\"false\">";
                if (doPassFail)
                {

                    s = s + "<flow class=\"horizontal\">" +
                    "<flow class=\"position\">" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + passFailText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "</material>" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">" + textPass1 + "</mattext>" +
                    "</material>" +
                    "</flow>" +
                    "<flow></flow>" +
                    "<flow></flow>" +
                    "</flow>";
                }
                if (showResultComment)
                {

                    s = s + "<flow class=\"horizontal\">" +
                    "<flow class=\"position\">" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + resultCommentText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "</material>" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">" + textPass2 + "</mattext>" +
                    "</material>" +
                    "</flow>" +
                    "</flow>";
                }
                s = s + "</itemfeedback>";

                s = s + "<itemfeedback ident=\"FailFeedback\" reservearea=\"true\">";
                if (doPassFail)
                {
                    s = s + "<flow class=\"horizontal\">" +
                    "<flow class=\"position\">" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + passFailText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "</material>" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">" + textFail1 + "</mattext>" +
                    "</material>" +
                    "</flow>" +
                    "<flow></flow>" +
                    "<flow></flow>" +
                    "</flow>";
                }
                if (showResultComment)
                {
                    s = s + "<flow class=\"horizontal\">" +
                    "<flow class=\"position\">" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + resultCommentText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "</material>" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">" + textFail2 + "</mattext>" +
            
                    "</material>" +
                    "</flow>" +
                    "</flow>";
                }
                s = s + "</itemfeedback>";
                //footerfeedback
                s = s + "<itemfeedback ident=\"FooterFeedback\" reservearea=\"true\">";
                // Footer content is written only when Utilities.IsAcademic or Utilities.IsTrial
                // returns true; otherwise FooterFeedback is an empty block that is still
                // displayed.
                bool academic = Shared.Miscellenous.Utilities.IsAcademic() || Shared.Miscellenous.Utilities.IsTrial();
                if (academic)
                {
                    s = s + "<flow class=\"horizontal\">" +
                    "<flow class=\"position\">" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + footerText + "&lt;/font&gt;&lt;br/&gt;</mattext>" +
                    "</material>" +
                    "<material>" +
                    "<mattext texttype=\"text/html\">" + nameString + "</mattext>" +
                    "</material>" +
                    "</flow>" +
                    "</flow>";
					}
                s = s + "</itemfeedback>";
            }
            s = s + "</item>";
            return s;
        }
		
        /// <summary>
        /// Expects "enabled;amount;unit", where unit names a DurationType member; the result is the
        /// amount times that member's numeric value, truncated to int. With a member worth 60,
        /// "true;1.5;&lt;unit&gt;" gives 90. Null or empty input, "false" in the first field or an
        /// empty amount give -1, while a non-boolean first field, a non-numeric amount or an
        /// unknown unit name throw.
        /// </summary>
        private int GetDurationFromString(string strDuration)
        {
            int result = -1;

            if (strDuration != null && strDuration.Length > 0)
            {
                string[] values = strDuration.Split(';');

                if (!bool.Parse(values[0]) || values[1].Length < 1)
                {
                    return -1;
                }

                DurationType durType = (DurationType)System.Enum.Parse(typeof(DurationType), values[2]);

                result = (int)(double.Parse(values[1]) * (double)durType);
            }
            
            return result;
        }

        /// <summary>
        /// Writes a styles.xml holding one quizoverrides style into styles\QuizOverriden inside the
        /// output file's folder, creating the folder and overwriting any earlier file. Each
        /// override is switched on by field 0 of its property and takes its font from field 1.
        /// </summary>
        private void QuizAddOverridenStyles(XmlNode styleNode)
        {
            string projectPath = Directory.GetParent(fileName).FullName;

            System.IO.Directory.CreateDirectory(projectPath + "\\styles\\QuizOverriden");
            StreamWriter writer = System.IO.File.CreateText(projectPath + "\\styles\\QuizOverriden\\styles.xml");

            writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>");
            writer.WriteLine("<cascadingstyles xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ");
            writer.WriteLine("xmlns=\"http://www.quizplayer.example/qtistyle\">");
            writer.WriteLine("<style id=\"quizoverrides\">");

            string overrideTextFont = getEscapedValueForAssessment(styleNode, 421, false, ";", 0);
            if (overrideTextFont.ToLower().Equals("true"))
            {
                // One font value is applied to six text element kinds; property 422 below sets
                // only matemtextfont.
                writer.WriteLine("<pair name=\"mattextfont\" value=\"" + getEscapedValueForAssessment(styleNode, 421, false, ";", 1) + "\" />");
                writer.WriteLine("<pair name=\"matvartextfont\" value=\"" + getEscapedValueForAssessment(styleNode, 421, false, ";", 1) + "\" />");
                writer.WriteLine("<pair name=\"backbuttontextfont\" value=\"" + getEscapedValueForAssessment(styleNode, 421, false, ";", 1) + "\" />");
                writer.WriteLine("<pair name=\"nextbuttontextfont\" value=\"" + getEscapedValueForAssessment(styleNode, 421, false, ";", 1) + "\" />");
                writer.WriteLine("<pair name=\"renderfibtextfont\" value=\"" + getEscapedValueForAssessment(styleNode, 421, false, ";", 1) + "\" />");
                writer.WriteLine("<pair name=\"durationtextfont\" value=\"" + getEscapedValueForAssessment(styleNode, 421, false, ";", 1) + "\" />");
            }

            string overrideTitleFont = getEscapedValueForAssessment(styleNode, 422, false, ";", 0);
            if (overrideTitleFont.ToLower().Equals("true"))
            {
                writer.WriteLine("<pair name=\"matemtextfont\" value=\"" + getEscapedValueForAssessment(styleNode, 422, false, ";", 1) + "\" />");
            }

            writer.WriteLine("</style>");
            writer.WriteLine("</cascadingstyles>");

            writer.Close();
        }
        #endregion
        #region Add Section node properties.
        /// <summary>
        /// Add Section node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Section node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddSectionNodeProperties(XmlNode target, ref string rawXml)
        {
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");

            string identName = target.Attributes["id"].Value;
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(107);
            // The title is escaped before GetIdentName receives it, so the ident is built from the
            // escaped form.
            string title = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            title = EscapeString(title);

            DataRow drDuration = DataAccess.dsNodeSystem.Properties.Rows.Find(264);
            string duration = PropertyShared.GetValue(target, styleNode, drDuration, this.xmlnsmgr, null, false);
            int durationInSeconds = GetDurationFromString(duration);

            // Stays -1, and the choose attribute is left out, unless property 412 reads "true;N":
            // "true;3" gives choose="3". A missing field or a non-numeric N throws inside the try
            // and also leaves -1.
            int choose = -1;
            try
            {
                DataRow theDataRow = DataAccess.dsNodeSystem.Properties.Rows.Find(412);
                string propertyValue = PropertyShared.GetValue(target, styleNode, theDataRow, xmlnsmgr, null, false);

                string[] properties = propertyValue.Split(";".ToCharArray());

                if (properties[0] != null && properties[0].ToLower().Equals("true"))
                    choose = System.Convert.ToInt32(properties[1]);
            }
            catch (Exception)
            {
                //blank exit
            }

            // Placeholders: {0} ident from GetIdentName, {1} title, {2} node id, {3} duration
            // element or empty, {4} choose attribute with its leading space or empty.
            rawXml = string.Format(rawXml, 
                DynamicContent.GetIdentName(title, identName), 
                title, 
                identName, 
                (durationInSeconds > 0) ? string.Format("<duration>PT{0}S</duration>", durationInSeconds) : "",
                (choose > -1) ? " choose=\"" + choose + "\"" : "");
        }
        #endregion
        #region Add Page node properties.
        /// <summary>
        /// Add Page node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Page node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddPageNodeProperties(XmlNode target, ref string rawXml)
        {
            // target.FirstChild is the page's first child node, whatever it is. When it holds
            // exactly one child whose NID is "22", the whole presentation block is cut from the
            // template.
            XmlNode child = target.FirstChild; // gets the first node
            // if the first child holds a single node whose NID is 22, drop the presentation block
            if (child.ChildNodes.Count == 1 && child.FirstChild.Attributes["NID"].Value == "22")
            {
                string end_tag_name = "presentation";
                int start_index = rawXml.IndexOf("<" + end_tag_name + ">");
                int end_index = rawXml.IndexOf("</" + end_tag_name + ">");
                // The cut keeps everything before the opening tag and after the closing one. The 3
                // covers "</" and ">", so end_index + 12 + 3 skips the 15-character closing tag.
                // Both bare tags must be present, or IndexOf gives -1 and Substring throws.
                rawXml = rawXml.Substring(0, start_index) + rawXml.Substring(end_index + end_tag_name.Length + 3);
            }
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");

            string identName = target.Attributes["id"].Value;
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(110);
            string title = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            title = EscapeString(title);

            DataRow drDuration = DataAccess.dsNodeSystem.Properties.Rows.Find(263);
            string duration = PropertyShared.GetValue(target, styleNode, drDuration, this.xmlnsmgr, null, false);
            int durationInSeconds = GetDurationFromString(duration);

            // Placeholders: {0} ident, {1} title, {2} node id, {3} duration element or empty.
            rawXml = string.Format(rawXml, 
                DynamicContent.GetIdentName(title, identName), 
                title, 
                identName,
                (durationInSeconds > 0) ? string.Format("<duration>PT{0}S</duration>", durationInSeconds) : "");
        }
        #endregion
        #region Add Loading Node Properties.
        /// <summary>
        /// Add Loading node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Loading node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddLoadingNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            // Title, width and height come from the assessment node with isStyle true rather than
            // from the node itself, so every loading, transmission and finish screen shares them.
            XmlNode parentNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(223);
            string title = PropertyShared.GetValue(parentNode, styleNode, dr, xmlnsmgr, null, true);
            title = EscapeString(title);
            DataRow drWidth = DataAccess.dsNodeSystem.Properties.Rows.Find(33);
            string width = PropertyShared.GetValue(parentNode, styleNode, drWidth, xmlnsmgr, null, true);
            DataRow drHeight = DataAccess.dsNodeSystem.Properties.Rows.Find(32);
            string height = PropertyShared.GetValue(parentNode, styleNode, drHeight, xmlnsmgr, null, true);

            // Placeholders: {0} node id, {1} title, {2} and {3} the style values of properties 33
            // and 32.
            rawXml = string.Format(rawXml, identName, title, width, height);
        }
        #endregion
        #region Add Transmission Node Properties.
        /// <summary>
        /// Add Transmission node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Transmission node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddTransmissionNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode parentNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(223);
            string title = PropertyShared.GetValue(parentNode, styleNode, dr, xmlnsmgr, null, true);
            title = EscapeString(title);
            DataRow drWidth = DataAccess.dsNodeSystem.Properties.Rows.Find(33);
            string width = PropertyShared.GetValue(parentNode, styleNode, drWidth, xmlnsmgr, null, true);
            DataRow drHeight = DataAccess.dsNodeSystem.Properties.Rows.Find(32);
            string height = PropertyShared.GetValue(parentNode, styleNode, drHeight, xmlnsmgr, null, true);
            // Only field 0 of property 330 is used, already escaped, and it fills {4}.
            string actionsXml = this.getEscapedValueForAssessment(styleNode, 330, false, ";", 0);

            rawXml = string.Format(rawXml, identName, title, width, height, actionsXml);
        }
        #endregion
        #region Add Finish Node Properties.
        /// <summary>
        /// Add Finish node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Finish node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddFinishNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode parentNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(223);
            string title = PropertyShared.GetValue(parentNode, styleNode, dr, xmlnsmgr, null, true);
            title = EscapeString(title);
            DataRow drWidth = DataAccess.dsNodeSystem.Properties.Rows.Find(33);
            string width = PropertyShared.GetValue(parentNode, styleNode, drWidth, xmlnsmgr, null, true);
            DataRow drHeight = DataAccess.dsNodeSystem.Properties.Rows.Find(32);
            string height = PropertyShared.GetValue(parentNode, styleNode, drHeight, xmlnsmgr, null, true);
            // Same layout as the transmission node, with field 0 of property 331 in {4}.
            string actionsXml = this.getEscapedValueForAssessment(styleNode, 331, false, ";", 0);
            
            rawXml = string.Format(rawXml, identName, title, width, height, actionsXml);
        }
        #endregion
        #region Add Background Node Properties.
        /// <summary>
        /// Add Background node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Background node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddBackgroundNodeProperties(XmlNode target, ref string rawXml)
        {
            // The image comes from property 222 of the assessment, so every background uses the
            // same one.
            XmlNode parentNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(222);
            string imageUrl = PropertyShared.GetValue(parentNode, styleNode, dr, xmlnsmgr, null, true);
            imageUrl = EscapeString(imageUrl);
            DataRow drWidth = DataAccess.dsNodeSystem.Properties.Rows.Find(33);
            string width = PropertyShared.GetValue(parentNode, styleNode, drWidth, xmlnsmgr, null, true);
            DataRow drHeight = DataAccess.dsNodeSystem.Properties.Rows.Find(32);
            string height = PropertyShared.GetValue(parentNode, styleNode, drHeight, xmlnsmgr, null, true);

            string titleXml = "";
            string identName = target.Attributes["id"].Value;
            // The template holds three '|' markers bounding two alternative parts. The part
            // between the first and second marker is kept for a background directly under the
            // assessment, the part between the second and third for any other. Positions are taken
            // once, before any edit.
            int startIndex = rawXml.IndexOf("|");
            int nextIndex = rawXml.IndexOf("|", startIndex + 1);
            int nextNextIndex = rawXml.IndexOf("|", nextIndex + 1);

            // The parent's parent is the Node that owns the Nodes list holding this background.
            if (target.ParentNode.ParentNode.Attributes["Type"].Value == "AssessmentNode")
            {
                // Trace with "A|B|C|D": the markers sit at 1, 3 and 5, so "|C|" is removed,
                // leaving "A|BD", and the remaining '|' becomes a space, giving "A BD". Replace
                // removes every copy of the cut text, not just the one at nextIndex. Five
                // placeholders follow: id, image, width, height, empty title.
                rawXml = rawXml.Replace(rawXml.Substring(nextIndex, nextNextIndex - nextIndex + 1),"");
                rawXml = rawXml.Replace(rawXml[startIndex],' ');
                rawXml = string.Format(rawXml, identName, imageUrl, width, height, titleXml);



                return;
            }

            // For a nested background every '|' first becomes a space; lengths do not change, so
            // the saved positions still hold: "A B C D". Then " B " at positions 1 to 3 is
            // removed, leaving "AC D". Only {0} id and an empty {1} are filled, so the kept part
            // may use no higher placeholders.
            rawXml = rawXml.Replace(rawXml[nextNextIndex],' ');
            rawXml = rawXml.Replace(rawXml.Substring(startIndex, nextIndex - startIndex + 1), "");
            rawXml = string.Format(rawXml, identName, titleXml);
        }
        #endregion
        #region Add Text Node Properties.
        /// <summary>
        /// Add Text node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Text node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddTextNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            // NID must be an integer; 15 selects property 265 and any other value 309.
            int NID = int.Parse(target.Attributes["NID"].Value);
            
            int propertyId = -1;

            if (NID == 15)
            {
                propertyId = 265;
            }
            else
            {
                propertyId = 309;
            }

            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(propertyId);
            string text = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, true);
            
            // We need to retrieve the value for the hasHtml attribute and parse against it. true/false
            if (text != null && text.IndexOf(';') != -1)
            {
                // The text after the last ';' is the HTML flag: "Hello world;false" splits into
                // "Hello world" and "false". Earlier semicolons in the author's text stay in the
                // text, because only the last one splits.
                string hasHtmlString = text.Substring(text.LastIndexOf(';')+1);
                text = text.Substring(0, text.LastIndexOf(';'));

                bool hasHtml = true;

                try
                {
                    // A flag that is not a boolean restores the full unsplit value, trailing field
                    // included, and treats it as HTML.
                    hasHtml = bool.Parse(hasHtmlString);
                }
                catch
                {
                    // problem parsing boolean value....use default..
                    text = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, true);
                    hasHtml = true; 
                }

                if (!hasHtml) // <<Iff not html replace spaces with nbsp(&#160;), escape for flash translated back to html
                {
                    // Plain text is escaped, given HTML line breaks and non-breaking spaces, and
                    // escaped again by htmlizeString. The XML thus carries two levels of escaping:
                    // one the XML parser removes and one left for HTML rendering.
                    text = htmlizeString(EscapeString(text));
                }
                else
                {
                    text = EscapeString(text);
                }
            }
            else
            {
                // A value without ';' is taken as HTML and escaped once.
                text = EscapeString(text);
            }

            rawXml = string.Format(rawXml, identName, text);
        }

        /// <summary>
        /// Turns each CRLF pair into "&lt;BR&gt;" and every space into "&amp;nbsp;", then escapes
        /// the result; lone CR or LF characters are left as they are. "a b" becomes "a&amp;nbsp;b"
        /// before that final escape.
        /// </summary>
        private string htmlizeString(string strText)
        {
            strText = strText.Replace("\r\n", "<BR>");
            strText = strText.Replace(" ", "&nbsp;");
            strText = EscapeString(strText);
            return strText;
        }
        #endregion

        #region Add Image Node Properties.
        /// <summary>
        /// Add Image node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Image node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddImageNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(118);
            string fileName = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            fileName = EscapeString(fileName);

            // if the filename has no content, exit here
            if (fileName.Length < 1)
            {
                // An empty file name empties the whole output, so GenerateXmlFromNode reports the
                // node as ignored and the parent gets nothing for it.
                rawXml = "";
                return;
            }

            DataRow brDim = DataAccess.dsNodeSystem.Properties.Rows.Find(228);
            string strDim = PropertyShared.GetValue(target, styleNode, brDim, xmlnsmgr, null, false);
            // The dimension value is ';'-separated and needs at least five fields; field 3 fills
            // width and field 4 height, so "a;b;c;120;80" gives height="80" width="120". A null or
            // empty value passes through and formats as empty text.
            if (strDim != null && strDim.Length > 0)
            {
                string[] dimesions = strDim.Split(';');
                strDim = string.Format("height=\"{1}\" width=\"{0}\"", dimesions[3], dimesions[4]);
            }

            DataRow brESAL = DataAccess.dsNodeSystem.Properties.Rows.Find(185);
            string strESAL = PropertyShared.GetValue(target, styleNode, brESAL, xmlnsmgr, null, false);
            strESAL = EscapeString(strESAL);
            // A non-empty label becomes a label attribute; an empty one stays empty.
            if (strESAL.Length > 0)
                strESAL = string.Format("label=\"{0}\"", strESAL);

            DataRow brESAL2 = DataAccess.dsNodeSystem.Properties.Rows.Find(186);
            string strESAL2 = PropertyShared.GetValue(target, styleNode, brESAL2, xmlnsmgr, null, false);
            DataRow brESAL3 = DataAccess.dsNodeSystem.Properties.Rows.Find(104);
            string strESAL3 = PropertyShared.GetValue(target, styleNode, brESAL3, xmlnsmgr, null, false);

            // Placeholders: {0} id, {1} file, {2} dimensions, {3} label attribute, {4} and {5} the
            // unescaped values of properties 186 and 104.
            rawXml = string.Format(rawXml, identName, fileName, strDim, strESAL, strESAL2, strESAL3);

        }
        #endregion

        #region Add Flash Node Properties.
        /// <summary>
        /// Add Flash node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Flash node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddFlashNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(123);
            string fileName = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            fileName = EscapeString(fileName);

            // if the filename has no content, exit here
            if (fileName.Length < 1)
            {
                rawXml = "";
                return;
            }

            DataRow brDim = DataAccess.dsNodeSystem.Properties.Rows.Find(228);
            string strDim = PropertyShared.GetValue(target, styleNode, brDim, xmlnsmgr, null, false);
            if (strDim != null && strDim.Length > 0)
            {
                string[] dimesions = strDim.Split(';');
                strDim = string.Format("height=\"{1}\" width=\"{0}\"", dimesions[3], dimesions[4]);
            }

            DataRow flVid = DataAccess.dsNodeSystem.Properties.Rows.Find(188);
            string strFlVid = PropertyShared.GetValue(target, styleNode, flVid, xmlnsmgr, null, false);
            strFlVid = EscapeString(strFlVid);
            if (strFlVid.Length > 0)
                strFlVid = string.Format("label=\"{0}\"", strFlVid);

            DataRow flVid2 = DataAccess.dsNodeSystem.Properties.Rows.Find(115);
            string strFlVid2 = PropertyShared.GetValue(target, styleNode, flVid2, xmlnsmgr, null, false);
            strFlVid2 = EscapeString(strFlVid2);
            DataRow flVid3 = DataAccess.dsNodeSystem.Properties.Rows.Find(189);
            string strFlVid3 = PropertyShared.GetValue(target, styleNode, flVid3, xmlnsmgr, null, false);

            DataRow flVid4 = DataAccess.dsNodeSystem.Properties.Rows.Find(105);
            string strFlVid4 = PropertyShared.GetValue(target, styleNode, flVid4, xmlnsmgr, null, false);

            DataRow flVid5 = DataAccess.dsNodeSystem.Properties.Rows.Find(337);
            string strFlVid5 = PropertyShared.GetValue(target, styleNode, flVid5, xmlnsmgr, null, false);
            
            // Placeholders: {0} id, {1} file, {2} dimensions, {3} label attribute, {4} escaped
            // value of 115, then the raw values of 189, 105 and 337 in {5} to {7}.
            rawXml = string.Format(rawXml, identName, fileName, strDim, strFlVid, strFlVid2, strFlVid3, strFlVid4, strFlVid5);
        }
        #endregion

        #region Add Position and Row Column Node Properties.
        /// <summary>
        /// Add Position and RowColumn node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Position or RowColumn node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddRowColumnPositionNodeProperties(XmlNode target, ref string rawXml)
        {
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");

			// Only a value equal to "true" in any letter case gives "true"; anything else,
			// including a lookup failure caught below, leaves "false".
			string debugString = "false";
			try
			{
				DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(341);
				debugString = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
				debugString = EscapeString(debugString);
				if(debugString != null && debugString.ToLower().Equals("true")){

					debugString = "true";

				} else {
					debugString = "false";
				}
			}
			catch (Exception)
			{
				//silent exit
			}

			// Any non-empty value of property 270 selects "scroller", whatever it contains; an
			// empty value or a failed lookup gives "noscroller".
			string scrollString = "noscroller";
			try
			{
				DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(270);
				scrollString = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
				scrollString = EscapeString(scrollString);
				if(scrollString != null && !scrollString.Equals("")){

					scrollString = "scroller";

				} else {
					scrollString = "noscroller";
				}
			}
			catch (Exception)
			{
				//silent exit
			}
			
            // Placeholders: {0} node id, {1} debug flag, {2} scroller class.
            rawXml = string.Format(rawXml, target.Attributes["id"].Value, debugString, scrollString);
        }
        #endregion

        #region Add Choice Question Node Properties.
        /// <summary>
        /// Add Choice Question node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Choice Question node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddChoiceQuestionNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(113);
            string title = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            title = EscapeString(title);
            
            // An empty minimum falls back to the InitialValue column of the property's own row;
            // the maximum below does the same.
            DataRow drMinSelection = DataAccess.dsNodeSystem.Properties.Rows.Find(191);
            string minSelection = PropertyShared.GetValue(target, styleNode, drMinSelection, xmlnsmgr, null, false);
            if (minSelection.Length < 1)
            {
                minSelection = drMinSelection["InitialValue"].ToString();
            }
            
            DataRow drMaxSelection = DataAccess.dsNodeSystem.Properties.Rows.Find(192);
            string maxSelection = PropertyShared.GetValue(target, styleNode, drMaxSelection, xmlnsmgr, null, false);
            if (maxSelection.Length < 1)
            {
                maxSelection = drMaxSelection["InitialValue"].ToString();
            }

            // Placeholders: {0} ident, {1} node id, {2} minimum, {3} maximum selections.
            rawXml = string.Format(rawXml,
                DynamicContent.GetIdentName(title, identName), 
                identName, 
                minSelection,
                maxSelection);

        }
        #endregion

        #region Add Option Node Properties.
        /// <summary>
        /// Add Option node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Option node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddOptionNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(117);
            string title = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            title = EscapeString(title);

            rawXml = string.Format(rawXml, DynamicContent.GetIdentName(title, identName), identName);
        }
        #endregion
        #region Add Audio and Video Node Properties.
        /// <summary>
        /// Add Audio and Video node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Audio or Video node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        /// <param name="isAudio">Specifies if the node is an Audio node or Video node.</param>
        private void AddAudioVideoNodeProperties(XmlNode target, ref string rawXml, bool isAudio)
        {

            // Parallel property id lists: element 0 is the file, 3 the label and 4 the value
            // placed in {5}; element 5 is the same property for both kinds.
            int[] AudPropertyIDs = new int[]{274, 275, 276, 277, 278, 337};
            int[] VidPropertyIDs = new int[]{279, 280, 281, 282, 283, 337};

            int[] NodeProperties = isAudio ? AudPropertyIDs : VidPropertyIDs;

            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(NodeProperties[0]);
            string fileName = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            fileName = EscapeString(fileName);

            // if the filename has no content, exit here
            if (fileName.Length < 1)
            {
                rawXml = "";
                return;
            }

            string strDim ="";

            // Only video reads dimensions, with the same field 3 and field 4 layout as images;
            // audio leaves {2} empty.
            if (!isAudio)
            {
                DataRow brDim = DataAccess.dsNodeSystem.Properties.Rows.Find(338);
                strDim = PropertyShared.GetValue(target, styleNode, brDim, xmlnsmgr, null, false);
                if (strDim != null && strDim.Length >  0)
                {
                    string[] dimesions = strDim.Split(';');
                    strDim = string.Format("height=\"{1}\" width=\"{0}\"", dimesions[3], dimesions[4]);
                }
            }

            DataRow avAELL = DataAccess.dsNodeSystem.Properties.Rows.Find(NodeProperties[3]);
            string strAVAELL = PropertyShared.GetValue(target, styleNode, avAELL, xmlnsmgr, null, false);
            if (strAVAELL.Length > 0)
                strAVAELL = string.Format("label=\"{0}\"", EscapeString(strAVAELL));

            DataRow avAELL2 = DataAccess.dsNodeSystem.Properties.Rows.Find(NodeProperties[4]);
            string strAVAELL2 = PropertyShared.GetValue(target, styleNode, avAELL2, xmlnsmgr, null, false);


            string strAVAELL3 = "true";
            DataRow avAELL3 = DataAccess.dsNodeSystem.Properties.Rows.Find(NodeProperties[5]);
            strAVAELL3 = PropertyShared.GetValue(target, styleNode, avAELL3, xmlnsmgr, null, false);
            // A null lookup is written as empty text.
            if (strAVAELL3 == null)
            {
                strAVAELL3 = "";
            }
            
            // {3} is always empty. Order: id, file, dimensions, empty, label attribute, value from
            // element 4, value from element 5.
            rawXml = string.Format(rawXml, identName, fileName, strDim, "", strAVAELL, strAVAELL2, strAVAELL3);
        }
        #endregion

        #region Add Text Input Question Node Properties.
        /// <summary>
        /// Add Text Input Question node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Text Input Question node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddFreeTextQuestionNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(114);
            string title = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            title = EscapeString(title);

            DataRow iotypeDR = DataAccess.dsNodeSystem.Properties.Rows.Find(319);
            // bool.Parse accepts only "True" or "False" in any case, so the property must hold one
            // of them; true picks the numeric response element name.
            bool isNumber = bool.Parse(PropertyShared.GetValue(target, styleNode, iotypeDR, xmlnsmgr, null, false));
            string numOrStr;
            if (isNumber)
            {
                numOrStr = "response_num";
            }
            else
            {
                numOrStr = "response_str";
            }

            DataRow drWidth = DataAccess.dsNodeSystem.Properties.Rows.Find(213);
            string width = PropertyShared.GetValue(target, styleNode, drWidth, xmlnsmgr, null, false);
            width = GetUnit(width);

            DataRow drHeight = DataAccess.dsNodeSystem.Properties.Rows.Find(214);
            string height = PropertyShared.GetValue(target, styleNode, drHeight, xmlnsmgr, null, false);
            height = GetUnit(height);

            DataRow drMinChar = DataAccess.dsNodeSystem.Properties.Rows.Find(194);
            string minChar = PropertyShared.GetValue(target, styleNode, drMinChar, xmlnsmgr, null, false);
            if (minChar.Length < 1)
            {
                minChar = drMinChar["InitialValue"].ToString();
            }
            
            DataRow drMaxChar = DataAccess.dsNodeSystem.Properties.Rows.Find(195);
            string maxChar = PropertyShared.GetValue(target, styleNode, drMaxChar, xmlnsmgr, null, false);
            // An empty maximum leaves the maxchars attribute out entirely instead of writing a
            // default.
            if (maxChar.Length < 1)
            {
                maxChar = "";
            }
            else
            {
                maxChar = string.Format("maxchars=\"{0}\"", maxChar);
            }

            DataRow drCharType = DataAccess.dsNodeSystem.Properties.Rows.Find(215);
            string strCharType = PropertyShared.GetValue(target, styleNode, drCharType, xmlnsmgr, null, false);
            // The character-type value must contain a ';'; field 0 goes to {6} and field 1 to {7}.
            string[] strCharType2 = strCharType.Split(';');
            string strCharType3 = strCharType2[0];
            strCharType = strCharType2[1];

            // Placeholders: {0} ident, {1} id, {2} minimum characters, {3} width, {4} height, {5}
            // maxchars attribute, {6} and {7} character-type fields, {8} title, {9} response
            // element name.
            rawXml = string.Format(rawXml, 
                DynamicContent.GetIdentName(title, identName),
                identName, 
                minChar,
                width,
                height,
                maxChar,
                strCharType3,
                strCharType,
                title,
                numOrStr);
        }

        /// <summary>
        /// Turns "Name;value" into a lower-cased attribute: "Width;200" gives width="200". Empty
        /// input or a value without ';' gives empty text, and for QtiExport the Width and Height
        /// names are suppressed as well; other names pass through.
        /// </summary>
        private string GetUnit(string target)
        {
            string[] output = target.Split(';');

            if (target.Length < 1 || output.Length < 2
                || ((output[0] == "Width" || output[0] == "Height") && this.buildType == BuildType.QtiExport))  
                return "";

            return string.Format("{0}=\"{1}\"", output[0].ToLower(), output[1]);
        }        
        #endregion

        #region Add Flash Input Question Node Properties.
        /// <summary>
        /// Add Flash Input Question node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Flash Input Question node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddFlashQuestionNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(285);
            string title = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            title = EscapeString(title);

            DataRow drMedia = DataAccess.dsNodeSystem.Properties.Rows.Find(196);
            string media = PropertyShared.GetValue(target, styleNode, drMedia, xmlnsmgr, null, false);
            media = EscapeString(media);
            // if the filename has no content, exit here
            if (media.Length < 1)
            {
                rawXml = "";
                return;
            }

            DataRow drParam = DataAccess.dsNodeSystem.Properties.Rows.Find(197);
            string param = PropertyShared.GetValue(target, styleNode, drParam, xmlnsmgr, null, false);
            param = EscapeString(param);

            DataRow drOutputLocation = DataAccess.dsNodeSystem.Properties.Rows.Find(198);
            string outputAMLocation = PropertyShared.GetValue(target, styleNode, drOutputLocation, xmlnsmgr, null, false);

            DataRow drHeight = DataAccess.dsNodeSystem.Properties.Rows.Find(199);
            string dimH = PropertyShared.GetValue(target, styleNode, drHeight, xmlnsmgr, null, false);

            // Height and width are separate properties here, each wrapped in its own attribute
            // only when non-empty.
            if (dimH.Length > 0)
            {
                dimH = string.Format("height=\"{0}\"", dimH);
            }

            DataRow drWidth = DataAccess.dsNodeSystem.Properties.Rows.Find(200);
            string dimW = PropertyShared.GetValue(target, styleNode, drWidth, xmlnsmgr, null, false);
            if (dimW.Length > 0)
            {
                dimW = string.Format("width=\"{0}\"", dimW);
            }

            DataRow drCheckboxText = DataAccess.dsNodeSystem.Properties.Rows.Find(284);
            string checkboxText = PropertyShared.GetValue(target, styleNode, drCheckboxText, xmlnsmgr, null, false);
            checkboxText = EscapeString(checkboxText);

            DataRow drCheckBoxLabel = DataAccess.dsNodeSystem.Properties.Rows.Find(204);
            string checkBoxLabel = PropertyShared.GetValue(target, styleNode, drCheckBoxLabel, xmlnsmgr, null, false);

            DataRow drMinSelection = DataAccess.dsNodeSystem.Properties.Rows.Find(205);
            string minSelection = PropertyShared.GetValue(target, styleNode, drMinSelection, xmlnsmgr, null, false);
            if (minSelection.Length < 1)
            {
                minSelection = drMinSelection["InitialValue"].ToString();
            }

            DataRow drMaxSelection = DataAccess.dsNodeSystem.Properties.Rows.Find(206);
            string maxSelection = PropertyShared.GetValue(target, styleNode, drMaxSelection, xmlnsmgr, null, false);
            if (maxSelection.Length < 1)
            {
                maxSelection = drMaxSelection["InitialValue"].ToString();
            }

            DataRow drFlashObject = DataAccess.dsNodeSystem.Properties.Rows.Find(334);
            string flashObject = PropertyShared.GetValue(target, styleNode, drFlashObject, xmlnsmgr, null, false);

            DataRow drFlashVariable = DataAccess.dsNodeSystem.Properties.Rows.Find(335);
            string flashVariable = PropertyShared.GetValue(target, styleNode, drFlashVariable, xmlnsmgr, null, false);

            DataRow drFlashFunction = DataAccess.dsNodeSystem.Properties.Rows.Find(336);
            string flashFunction = PropertyShared.GetValue(target, styleNode, drFlashFunction, xmlnsmgr, null, false);

            // Placeholders: {0} ident, {1} id, {2} media, {3} parameters, {4} output location, {5}
            // height, {6} width, {7} checkbox text, {8} checkbox label, {9} minimum, {10} maximum,
            // {11} variable, {12} object, {13} function. Variable comes before object.
            rawXml = string.Format(rawXml, 
                DynamicContent.GetIdentName(title, identName), 
                identName, 
                media, 
                param, 
                outputAMLocation, 
                dimH, 
                dimW, 
                checkboxText, 
                checkBoxLabel, 
                minSelection,
                maxSelection,
                flashVariable,
                flashObject,
                flashFunction);
        }
        #endregion
        #region Add Evaluate Node Properties.
        /// <summary>
        /// Add Evaluate node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Evaluate node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddEvaulateNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(289);
            // The answer goes in unescaped as the template's only placeholder.
            string answer = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            rawXml = string.Format(rawXml, answer);
        }
        #endregion

        #region Add Score Node Properties.
        /// <summary>
        /// Add Score node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Score node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddScoreNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(208);
            string title = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            string eleeAnswer = "";
            string eleeCriteria = "";

            DataRow dr2 = DataAccess.dsNodeSystem.Properties.Rows.Find(211);
            string varname = PropertyShared.GetValue(target, styleNode, dr2, xmlnsmgr, null, false);
            // GetScoreName derives the variable name from the property and the node id. Two forms
            // follow: varname escaped as it is, and varname2 reduced by qmCleanString before
            // escaping.
            varname = DynamicContent.GetScoreName(varname, identName);
            string varname2 = qmCleanString(varname);
            varname2 = EscapeString(varname2);
            varname = EscapeString(varname);
            DataRow scoreType = DataAccess.dsNodeSystem.Properties.Rows.Find(212);
            string typeValue = PropertyShared.GetValue(target, styleNode, scoreType, xmlnsmgr, null, false);
			// "number" in any letter case becomes "Decimal"; any other type text passes through
			// unchanged.
			if (typeValue.ToLower() == "number")
			{
				typeValue = "Decimal";
			}

            // Each score node adds two outcomes to the shared buffer: "<name>C" adding 1 when the
            // variable matches "1", and "<name>W" adding 0 when it matches "0". A variable cleaned
            // to "q1" gives the ids "q1C" and "q1W". They wait there until a *Var-QMOUTCOMES* tag
            // consumes them.
            this.qmOutcomes = qmOutcomes + "<OUTCOME ID=\"" + varname2 + "C\" ADD=\"1\" CONTINUE=\"TRUE\"><CONDITION >\"" + varname2 + "\" MATCHES \"1\"</CONDITION><CONTENT TYPE=\"text/plain\">" + varname2 + " Correct</CONTENT></OUTCOME>" +
                "<OUTCOME ID=\"" + varname2 + "W\" ADD=\"0\" CONTINUE=\"TRUE\"><CONDITION >\"" + varname2 + "\" MATCHES \"0\"</CONDITION><CONTENT TYPE=\"text/plain\">" + varname2 + " Incorrect</CONTENT></OUTCOME>";

            // Placeholders: {0} unescaped title, {1} and {2} empty, {3} varname, {4} type, {5}
            // cleaned name.
            rawXml = string.Format(rawXml, 
                title, 
                eleeAnswer, 
                eleeCriteria, 
                varname,
                typeValue,
                varname2);
        }
        #endregion

        /// <summary>
        /// Keeps a restricted character set: A to Z are lowered, while digits, '-' and codes 94 to
        /// 122 (covering '^', '_', '`' and a to z) are kept; everything else is dropped. "Q1
        /// Score!" becomes "q1score". Only the last 48 characters survive, so a 60-character result
        /// loses its first 12.
        /// </summary>
        private string qmCleanString(string inputString)
        {
            string returnString = "";

            char[] charInputString = inputString.ToCharArray();

            for (int i = 0; i < charInputString.Length; i++)
            {
                int x = charInputString[i];
                if (x > 64 && x < 91)
                {
                    returnString = returnString + ((char)(x + 32));
                }
                else
                    if (x > 47 && x < 58 || (x > 93 && x < 123) || (x == 45))
                {
                    returnString = returnString + charInputString[i];
                }
            }
            if (returnString.Length > 48)
                returnString = returnString.Substring(returnString.Length - 48, 48);
            return returnString;
        }
        #region Add Action Node Properties.
        /// <summary>
        /// Add Action node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Action node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddActionNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(303);
            string actionData = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            string actionXml = "";

            // The value has the form "Type-argument": the part before the first '-' names an
            // ActionType member, matched without regard to case, and the rest is its argument. An
            // empty value fills the placeholder with empty text.
            if (actionData.Length > 0)
            {
                ActionType actionType = (ActionType)System.Enum.Parse(typeof(ActionType), actionData.Substring(0, actionData.IndexOf("-")), true);                
                string actionValue = actionData.Substring(actionData.IndexOf("-") + 1);

                // An empty argument drops the node entirely.
                if (actionValue.Length < 1)
                {
                    // action value was empty
                    rawXml = "";
                    return;
                }

                // The argument is an id chain translated to an ident chain; a chain that does not
                // resolve is written as Constants.referenceNotAvailable.
                if (actionType == ActionType.ShowFeedback)
                {
                    string ident = DynamicContent.GetIdentChainFromIDChain(actionValue, this.xmlDoc, styleNode, xmlnsmgr);

                    if (ident == null)
                    {
                        ident = Constants.referenceNotAvailable;
                    }
                    actionXml = string.Format("<displayfeedback linkrefid=\"{0}\"/>", EscapeString(ident));
                }
                else if (actionType == ActionType.BranchToPage)
                {
                    // QtiExport gets no branch element. Otherwise only the last '.' segment of the
                    // argument is translated, so "4.9.12" branches to the ident found for "12".
                    if (this.buildType == BuildType.QtiExport)
                    {
                        actionXml = "";
                    }
                    else
                    {
                        string[] values = actionValue.Split('.');
                        string ident = DynamicContent.GetIdentChainFromIDChain(values[ values.Length - 1 ], this.xmlDoc, styleNode, xmlnsmgr);
                        
                        if (ident == null)
                        {
                            ident = Constants.referenceNotAvailable;
                        }

                        actionXml = string.Format("<branch target=\"{0}\"/>", EscapeString(ident));
                    }
                }
                else if (actionType == ActionType.SetScore)
                {
                    // SetScore arguments are ';'-separated: 0 the SetScoreType name, 1 the id of
                    // the score's node, 2 the setvar action, 3 the operand. An empty id drops the
                    // node.
                    string[] values = actionValue.Split(';');

                    if (values[1].Length < 1)
                    {
                        // id was empty
                        rawXml = "";
                        return;
                    }

                    SetScoreType setScoreType = (SetScoreType)System.Enum.Parse(typeof(SetScoreType), values[0]);
                    string varname = values[1];
                    string varOp = values[2];
                    
                    // The score node is found anywhere in the document by its id attribute, and
                    // its variable name comes from GetScoreName applied to that node's default
                    // name and id; a node that is not found gives Constants.referenceNotAvailable.
                    XmlNode node = xmlDoc.DocumentElement.SelectSingleNode(string.Format("//Node[@id='{0}']", varname));
                    if (node != null)
                    {
                        varname = DynamicContent.GetDefaultName(node, styleNode, xmlnsmgr);
                        varname = EscapeString(DynamicContent.GetScoreName(varname, node.Attributes["id"].Value));
                    }
                    else
                    {
                        varname = Constants.referenceNotAvailable;
                    }

                    switch (setScoreType)
                    {
                        // A static operand becomes the element's text: action "Add", name "s" and
                        // operand "2" give <setvar action="Add" varname="s">2</setvar>.
                        case SetScoreType.Constant:
                            string staticValue = EscapeString(values[3]);
                            actionXml = string.Format("<setvar action=\"{0}\" varname=\"{1}\">{2}</setvar>", varOp, varname, staticValue);
                            break;
                        case SetScoreType.Question:
                            if (this.buildType == BuildType.QtiExport)
                            {
                                actionXml = "";
                                break;
                            }
                            string index = values[3];
                            if (index.Length < 1)
                            {
                                // index was empty
                                rawXml = "";
                                return;
                            }
                            string indexValue = "";
                            string tempString = index;

                            // An operand starting with 'I' carries an index: the text after the
                            // last '.' minus its first character is the index, and the chain lies
                            // between the first two characters and that dot. "Ix3.5.r2" gives
                            // index "2" and chain "3.5". Any other operand just loses its first
                            // character.
                            if (tempString[0] == 'I')
                            {
                                indexValue = tempString.Substring(tempString.LastIndexOf(".") + 2);
                                tempString = tempString.Substring(2, tempString.LastIndexOf(".") - 2);
                            }
                            else
                            {
                                tempString = tempString.Substring(1);
                            }

                            if (indexValue.Length > 0)
                                indexValue = string.Format("index=\"{0}\"", indexValue);

                            string respIdent = DynamicContent.GetIdentChainFromIDChain(tempString,this.xmlDoc, styleNode, xmlnsmgr);

                            if (respIdent != null)
                            {
                                // The hidden section segment goes before the first dot of the
                                // resolved chain, so the respident points inside the generated
                                // section; the chain needs a dot for this.
                                respIdent = respIdent.Insert(respIdent.IndexOf("."), this.hiddenSectionIdent);
                                respIdent = EscapeString(respIdent);
                            }
                            else
                            {
                                respIdent = Constants.referenceNotAvailable;
                            }
                            actionXml = string.Format("<setvar action=\"{0}\" varname=\"{1}\" respident=\"{2}\" {3}/>", varOp, varname, respIdent, indexValue);
                            break;
                        case SetScoreType.Score:
                            if (this.buildType == BuildType.QtiExport)
                            {
                                actionXml = "";
                                break;
                            }

                            string sourceVarname = values[3];
                            if (sourceVarname.Length < 1)
                            {
                                // id was empty
                                rawXml = "";
                                return;
                            }

                            // The operand is "chain.variable": all but the last segment are
                            // translated and given the hidden section segment, then the variable
                            // name is reattached, so "3.5.SCORE" resolves "3.5" and keeps "SCORE".
                            string[] varParsed = sourceVarname.Split(new char [] {'.'});
                            string identChain = string.Join(".", varParsed, 0, varParsed.Length - 1);
                            string identChainTranslated = DynamicContent.GetIdentChainFromIDChain(identChain, this.xmlDoc, styleNode, xmlnsmgr);
                            
                            if (identChainTranslated != null)
                            {
                                identChainTranslated = identChainTranslated.Insert(identChainTranslated.IndexOf("."), this.hiddenSectionIdent);
                                sourceVarname = EscapeString(identChainTranslated + "." + varParsed[varParsed.Length - 1]);
                            }
                            else
                            {
                                sourceVarname = Constants.referenceNotAvailable;
                            }

                            actionXml = string.Format("<setvar action=\"{0}\" varname=\"{1}\" sourcevarname=\"{2}\"/>", varOp, varname, sourceVarname);
                            break;
                    }
                }
            }
            // Every path that keeps the node ends here and fills the template's single
            // placeholder, possibly with empty text.
            rawXml = string.Format(rawXml, actionXml);
        }
        #endregion
        #region Add CheckAnswer Node Properties.
        /// <summary>
        /// Add CheckAnswer node property values into the xml for export.
        /// </summary>
        /// <param name="target">The CheckAnswer node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddCheckAnswerNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(323);
            string actionData = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            string returnXml = "";
            string idVariable1 = "";
            string idVariable2 = "";
            string indexValue = "";
            // The value has the form "Type-field0;field1;field2". The part after the first '-' is
            // split before the emptiness check, which is harmless for empty input because
            // Substring(0) returns it unchanged.
            string action = actionData.Substring(actionData.IndexOf("-")+1);
            string[] actionParsed = action.Split(';');

            if (actionData.Length > 0)
            {
                // The part before the first '-' names a CheckType member; here the match is
                // case-sensitive, unlike the action node.
                CheckType checkType = (CheckType)System.Enum.Parse(typeof(CheckType), actionData.Substring(0, actionData.IndexOf("-")));

                // Field 0 names the answer being checked, in the same prefixed form as score index
                // operands: "Ix3.5.r2" gives chain "3.5" with index="2", and other forms just drop
                // their first character. An empty field drops the node.
                idVariable1 = actionParsed[0];
                indexValue = "";
                if (idVariable1.Length < 1)
                {
                    rawXml = "";
                    return;
                }

                if (idVariable1[0] == 'I')
                {
                    indexValue = idVariable1.Substring(idVariable1.LastIndexOf(".") + 2);
                    idVariable1 = idVariable1.Substring(2, idVariable1.LastIndexOf(".") - 2);
                }
                else
                {
                    idVariable1 = idVariable1.Substring(1);
                }

                if (indexValue.Length > 0)
                    indexValue = string.Format("index=\"{0}\"", indexValue);

                // For QtiExport the check is kept only inside the answer's page: the
                // second-to-last segment of the chain is taken as that page's id and compared with
                // the nearest enclosing PageNode, found by stepping up two levels at a time (Node
                // to Nodes to Node). A different page drops the node.
                if (this.buildType == BuildType.QtiExport)
                {
                    // we only want to write the text if the variable is in the current page
                    string[] values = idVariable1.Split('.');
                    string pageId = values[values.Length - 2];
                    
                    XmlNode parent = target.ParentNode.ParentNode;

                    for(;parent != null; parent = parent.ParentNode.ParentNode)
                    {
                        if (parent.Attributes["Type"].Value == "PageNode")
                        {
                            if (parent.Attributes["id"].Value == pageId)
                            {
                                break;
                            }
                            else
                            {
                                rawXml = "";
                                return;
                            }
                        }
                    }
                }

                // Option compares the answer with a second item given in field 1, also translated
                // to an ident chain; an empty field writes no condition.
                if (checkType == CheckType.Option)
                {
                    idVariable2 = actionParsed[1];
                    idVariable2 = EscapeString(idVariable2);
                    
                    if (idVariable1 == "" || idVariable2 == "")
                    {
                        returnXml = "";
                    }
                    else
                    {
                        idVariable1 = DynamicContent.GetIdentChainFromIDChain(idVariable1, this.xmlDoc, styleNode, xmlnsmgr);
                        if (idVariable1 != null)
                        {
                            idVariable1 = idVariable1.Insert(idVariable1.IndexOf("."), this.hiddenSectionIdent);
                        }
                        else
                        {
                            idVariable1 = Constants.referenceNotAvailable;
                        }

                        idVariable2 = DynamicContent.GetIdentChainFromIDChain(idVariable2, this.xmlDoc, styleNode, xmlnsmgr);

                        if (this.buildType == BuildType.QtiExport)
                        {
                            // QtiExport keeps only the last segment of the first identifier.
                            idVariable1 = idVariable1.Substring(idVariable1.LastIndexOf(".") + 1);
                        }
                        if (idVariable2 == null)
                        {
                            idVariable2 = Constants.referenceNotAvailable;
                        }

                        returnXml = string.Format("<varequal respident=\"{0}\" {1}>{2}</varequal>", EscapeString(idVariable1), indexValue, EscapeString(idVariable2));
                    }
                }
                else
                {
                    // Other check types map the field 1 wording to a comparison element. Wording
                    // outside this list leaves the template empty, so no condition is written.
                    // Field 2 is the comparison value, escaped into the element text.
                    switch (actionParsed[1])
                    {
                        case "Answer is greater than":
                            returnXml = "<vargt respident=\"{0}\" {1}>{2}</vargt>";
                            break;
                        case "Answer is greater or equal to":
                            returnXml = "<vargte respident=\"{0}\" {1}>{2}</vargte>";
                            break;
                        case "Answer is less than":
                            returnXml = "<varlt respident=\"{0}\" {1}>{2}</varlt>";
                            break;
                        case "Answer is less than or equal to":
                            returnXml = "<varlte respident=\"{0}\" {1}>{2}</varlte>";
                            break;
                        case "Answer equals":
                            returnXml = "<varequal respident=\"{0}\" {1}>{2}</varequal>";
                            break;
                        case "Answer contains":
                            returnXml = "<varsubstring respident=\"{0}\" {1}>{2}</varsubstring>";
                            break;
                    }
                    
                    // we need to interpret this in order to place it inside the outer quotes.
                    string identifier = DynamicContent.GetIdentChainFromIDChain(idVariable1, this.xmlDoc, styleNode, xmlnsmgr);
                    if (identifier != null)
                    {
                        identifier = identifier.Insert(identifier.IndexOf("."), this.hiddenSectionIdent);
                        if (this.buildType == BuildType.QtiExport)
                        {
                            identifier = identifier.Substring(identifier.LastIndexOf(".") + 1);
                        }
                    }
                    else
                    {
                        identifier = Constants.referenceNotAvailable;
                    }
                    // For "Answer is greater than" with value 5 the result reads like <vargt
                    // respident="S.3Unit 1a.P" index="2">5</vargt> outside QtiExport; the value is the rest of
                    // the fields, so a ";" it holds is kept, as CheckAnswerControl reloads it.
                    returnXml = string.Format(returnXml, EscapeString(identifier), indexValue, EscapeString(string.Join(";", actionParsed, 2, actionParsed.Length - 2)));
                }
            }
            rawXml = string.Format(rawXml, returnXml);
        }
        #endregion
        #region Add CheckDuration Node Properties.
        /// <summary>
        /// Add CheckDuration node property values into the xml for export.
        /// </summary>
        /// <param name="target">The CheckDuration node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddCheckDurationNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(299);
            string value = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            DataRow dr2 = DataAccess.dsNodeSystem.Properties.Rows.Find(298);
            string type = PropertyShared.GetValue(target, styleNode, dr2, xmlnsmgr, null, false);

            string returnString = "";

            // The type wording picks the comparison; the value goes through GetDurationFromString
            // and is written in ISO 8601 form, so 90 seconds becomes PT90S. An empty type or an
            // unknown wording leaves the placeholder empty.
            if (type.Length > 0)
            {
                switch (type)
                {
                    case "Page duration greater than":
                        returnString = "<durgt>{0}</durgt>";
                        break;
                    case "Page duration greater or equal to":
                        returnString = "<durgte>{0}</durgte>";
                        break;
                    case "Page duration less than":
                        returnString = "<durlt>{0}</durlt>";
                        break;
                    case "Page duration less than or equal to":
                        returnString = "<durlte>{0}</durlte>";
                        break;
                    case "Page duration equal to":
                        returnString = "<durequal>{0}</durequal>";
                        break;

                }
                returnString = string.Format(returnString, "PT" + this.GetDurationFromString(value) + "S");

            }
            rawXml = string.Format(rawXml, returnString);
        }
        #endregion
        #region Add CheckScore Node Properties.
        /// <summary>
        /// Add CheckScore node property values into the xml for export.
        /// </summary>
        /// <param name="target">The CheckScore node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddCheckScoreNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(301);
            string type = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            DataRow dr2 = DataAccess.dsNodeSystem.Properties.Rows.Find(302);
            string value = PropertyShared.GetValue(target, styleNode, dr2, xmlnsmgr, null, false);

            // An empty value falls back to the InitialValue column of the property's row.
            if (value.Length < 1)
            {
                value = dr2["InitialValue"].ToString();
            }

            DataRow dr3 = DataAccess.dsNodeSystem.Properties.Rows.Find(300);
            string varname = PropertyShared.GetValue(target, styleNode, dr3, xmlnsmgr, null, false);

            // Without a variable the node is dropped.
            if (varname.Length < 1)
            {
                rawXml = "";
                return;
            }

            // Same "chain.variable" form as in score actions: "3.5.SCORE" resolves "3.5", gets the
            // hidden section segment and keeps "SCORE".
            string[] varParsed = varname.Split('.');
            string identChain = String.Join(".", varParsed, 0, varParsed.Length - 1);
            string identChain2 = DynamicContent.GetIdentChainFromIDChain(identChain, this.xmlDoc, styleNode, xmlnsmgr);

            if (identChain2 != null)
            {
                identChain2 = identChain2.Insert(identChain2.IndexOf("."), this.hiddenSectionIdent);
                varname = identChain2 + "." + varParsed[varParsed.Length - 1];
            }
            else
            {
                varname = Constants.referenceNotAvailable;
            }
            
            varname = EscapeString(varname);

            string returnString = "";

            if (type.Length > 0)
            {
                // The wording maps to an element keyed by varname rather than respident; the value
                // is inserted unescaped. An unknown wording leaves the placeholder empty.
                switch (type)
                {
                    case "Equal to":
                        returnString = "<varequal varname=\"{0}\">{1}</varequal>";
                        break;
                    case "Greater than":
                        returnString = "<vargt varname =\"{0}\">{1}</vargt>";
                        break;
                    case "Greater than or equal":
                        returnString = "<vargte varname =\"{0}\">{1}</vargte>";
                        break;
                    case "Less than":
                        returnString = "<varlt varname =\"{0}\">{1}</varlt>";
                        break;
                    case "Less than or equal":
                        returnString = "<varlte varname=\"{0}\">{1}</varlte>";
                        break;
                    case "Contains":
                        returnString = "<varsubstring varname=\"{0}\">{1}</varsubstring>";
                        break;
                }

                returnString = string.Format(returnString, varname, value);
            }
            rawXml = string.Format(rawXml, returnString);
        }
        #endregion
        #region Add DisplayScore Node Properties.
        /// <summary>
        /// Add DisplayScore node property values into the xml for export.
        /// </summary>
        /// <param name="target">The DisplayScore node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddDisplayScoreNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(308);
            string displayData = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            // An empty setting fills all five placeholders with empty text.
            if (displayData.Length < 1)
            {
                rawXml = string.Format(rawXml, "", "", "", "", "");
                return;
            }
            // The part before the first '-' is an ActionType member; only Variable and Index are
            // handled, and any other member leaves the source attribute empty.
            ActionType actionType = (ActionType)System.Enum.Parse(typeof(ActionType), displayData.Substring(0, displayData.IndexOf("-")), true);
            string actionData = displayData.Substring(displayData.IndexOf("-") + 1);
            string sourceAttributeXml = "";

            if (actionType == ActionType.DisplayScore)
            {
                string varname = actionData;
                string[] varParsed = varname.Split(new char [] {'.'});

                string identChain = string.Join(".", varParsed, 0, varParsed.Length - 1);
                string identChainTranslated = DynamicContent.GetIdentChainFromIDChain(identChain, this.xmlDoc, styleNode, xmlnsmgr);
                
                if (identChainTranslated != null)
                {
                    identChainTranslated = identChainTranslated.Insert(identChainTranslated.IndexOf("."), this.hiddenSectionIdent);
                    varname = EscapeString(identChainTranslated + "." + varParsed[varParsed.Length - 1]);
                }
                else
                {
                    varname = Constants.referenceNotAvailable;
                }

                sourceAttributeXml = string.Format("varname=\"{0}\"", varname);
            }
            else if (actionType == ActionType.DisplayQuestion)
            {
                // Index data is "flag-chain". With flag "I" the last segment minus its first
                // character is the index and the rest is the chain, so "I-4.6.r3" gives index="3"
                // and chain "4.6"; any other flag keeps the whole text as the chain.
                string index = actionData.Substring(0, actionData.IndexOf("-"));
                string id = actionData.Substring(actionData.IndexOf("-") + 1);
                string indexValue = "";

                if (index == "I")
                {
                    indexValue = id.Substring(id.LastIndexOf(".") + 2);
                    id = id.Substring(0, id.LastIndexOf("."));
                    if (indexValue.Length > 0)
                        indexValue = string.Format("index=\"{0}\"", indexValue);
                }

                id = DynamicContent.GetIdentChainFromIDChain(id, this.xmlDoc, styleNode, xmlnsmgr);

                if (id != null)
                {
                    id = id.Insert(id.IndexOf("."), this.hiddenSectionIdent);
                }
                else
                {
                    id = Constants.referenceNotAvailable;
                }

                // The respident is escaped, and the index attribute, when present, follows after a
                // space.
                sourceAttributeXml = string.Format("respident=\"{0}\" {1}", EscapeString(id), indexValue);
            }

            DataRow dr2 = DataAccess.dsNodeSystem.Properties.Rows.Find(213);
            string width = PropertyShared.GetValue(target, styleNode, dr2, xmlnsmgr, null, false);
            width = GetUnit(width);

            DataRow dr3 = DataAccess.dsNodeSystem.Properties.Rows.Find(214);
            string height = PropertyShared.GetValue(target, styleNode, dr3, xmlnsmgr, null, false);
            height = GetUnit(height);

            XmlNode dr4 = target.SelectSingleNode(string.Format("Properties/Property[@Name='{0}']", "FIBCharSet"));

            DataRow dr5 = DataAccess.dsNodeSystem.Properties.Rows.Find(215);
            string strCharType = PropertyShared.GetValue(target, styleNode, dr5, xmlnsmgr, null, false);
            // The character-type value must contain a ';'; its two fields fill {3} and {4}.
            string[] strCharType2 = strCharType.Split(';');
            string strCharType3 = strCharType2[0];
            strCharType = strCharType2[1];

            // Placeholders: {0} source attribute, {1} width, {2} height, {3} and {4}
            // character-type fields.
            rawXml = string.Format(rawXml, sourceAttributeXml, width, height, strCharType3, strCharType);
        }
        #endregion
        #region Add Feedback Node Properties.
        /// <summary>
        /// Add Feedback node property values into the xml for export.
        /// </summary>
        /// <param name="target">The Feedback node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddFeedbackNodeProperties(XmlNode target, ref string rawXml)
        {
            string identName = target.Attributes["id"].Value;
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(287);
            string title = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            title = EscapeString(title);
            DataRow dr2 = DataAccess.dsNodeSystem.Properties.Rows.Find(288);
            string showFeedback = PropertyShared.GetValue(target, styleNode, dr2, xmlnsmgr, null, false);
            // bool.Parse requires "True" or "False"; the bool is formatted back as "True" or
            // "False" into {1}.
            bool showFB = bool.Parse(showFeedback);

            rawXml = string.Format(rawXml, DynamicContent.GetIdentName(title, identName), showFB);
        }
        #endregion


        /// <summary>
        /// Reports an ignored node by type and id and sets ignoredNodes, but only when a handler
        /// was supplied; otherwise nothing is recorded.
        /// </summary>
        private void SendMessage(XmlNode target, string message)
        {
            if (this.compilationHandler != null)
            {
                this.compilationHandler.SendMessage(string.Format("Ignoring Node: Type = {0}, id = {1}",target.Attributes["Type"].Value, target.Attributes["id"].Value));
                ignoredNodes = true;
            }
        }

        #region Add Question Node Properties.
        /// <summary>
        /// Builds a question's page, and its feedback item, with getQuestionPage from the question's
        /// properties and from its answers as the answer editors store them: "flag;tick;text;
        /// feedback;..." (MultipleChoice, MultipleResponse, TrueFalse), "answer;answer;..."
        /// (FillInTheBlank), "left;right;..." (Matching) and the essay's model answer as plain text.
        /// Placeholders: {0} the page ident, {1} the node id, {2} the page text.
        /// </summary>
        /// <param name="target">The question node to extract property values from.</param>
        /// <param name="rawXml">The xml to insert the property values into.</param>
        private void AddQuestionNodeProperties(XmlNode target, ref string rawXml)
        {
            XmlNode styleNode  = xmlDoc.DocumentElement.SelectSingleNode("Style");
            string id = target.Attributes["id"].Value;
            string type = target.Attributes["Type"].Value;
            // Read as getQuestionPage reads it, because the answer texts are read before that runs.
            this.treatAsHTML = getEscapedValueForAssessment(styleNode, 410, false, ";", 0).ToLower().Equals("true");

            // The page ident is built from the question text (property 340) like the other idents.
            // Its full path is the id chain from the assessment down to the question, named as
            // the answer checks name theirs, with the hidden section put after the assessment. The
            // response on the page takes the page ident, so its full path is one segment longer.
            string pageID = EscapeString(DynamicContent.GetIdentName(getValueFor(target, styleNode, 340), id));
            string idChain = "";
            foreach (XmlNode ancestor in target.SelectNodes("ancestor::Node[@Type!='ExternalReference']"))
            {
                idChain = idChain + ancestor.Attributes["id"].Value + ".";
            }
            string fullPageID = DynamicContent.GetIdentChainFromIDChain(idChain + id, this.xmlDoc, styleNode, xmlnsmgr);
            fullPageID = EscapeString(fullPageID.Insert(fullPageID.IndexOf("."), this.hiddenSectionIdent));
            string questionIDfullPath = fullPageID + "." + pageID;
            // As in the answer checks, QtiExport names the response by its last segment only.
            string respIdent = (this.buildType == BuildType.QtiExport) ? pageID : questionIDfullPath;
            string randomID = this.assessmentID + this.hiddenSectionIdent;
            string maxPoints = getMaxPoints(target, styleNode);
            string setMaxPoints = "<setvar varname=\"SCORE\" action=\"Set\">" + maxPoints + "</setvar>";

            // The answer element is written twice, named by the page ident on the page and by the
            // page response's path in the feedback item, which thus shows the answer given.
            string answerElement = "response_lid";
            string answerAttributes = "";
            string answerContent = "";
            string responseCondition = "";
            string answerSummary = "";
            string selectedAnswers = "";
            string answerFeedbacks = "";
            string feedbackConditions = "";
            bool isPartialCredit = type.Equals("QEPartialCreditQuestion");

            if (type.Equals("QEFIBQuestion") || type.Equals("QEEssayQuestion"))
            {
                // A typed answer. Each accepted answer scores the points; an essay has no rule,
                // it is marked by hand, and its model answer is shown as the correct answer.
                answerElement = "response_str";
                answerContent = "<render_fib/>";
                if (type.Equals("QEEssayQuestion"))
                {
                    answerSummary = "<material><mattext texttype=\"text/html\">" + getHTMLEscapedXMLEscapedValueFor(target, styleNode, 559, this.treatAsHTML) + "</mattext></material>";
                }
                else
                {
                    string answers = getValueFor(target, styleNode, 552);
                    int count = (answers.Length > 0) ? answers.Split(';').Length : 0;
                    for (int i = 0; i < count; i++)
                    {
                        responseCondition = responseCondition + "<respcondition continue=\"No\"><conditionvar><varequal respident=\"" + respIdent + "\">" + getEscapedValueFor(target, styleNode, 552, ";", i) + "</varequal></conditionvar>" + setMaxPoints + "</respcondition>";
                        answerSummary = answerSummary + "<material><mattext texttype=\"text/html\">" + getHTMLEscapedXMLEscapedValueFor(target, styleNode, 552, ";", i, this.treatAsHTML) + "</mattext><matbreak/></material>";
                    }
                }
            }
            else if (type.Equals("QESequencingQuestion"))
            {
                // The items are stored in their right order and shown shuffled; the points go to
                // the answer that has every item in its stored place.
                string items = getValueFor(target, styleNode, 554);
                int count = (items.Length > 0) ? items.Split(';').Length : 0;
                string labels = "";
                string order = "";
                for (int i = 0; i < count; i++)
                {
                    string text = getHTMLEscapedXMLEscapedValueFor(target, styleNode, 554, ";", i, this.treatAsHTML);
                    labels = labels + "<response_label ident=\"A" + (i + 1) + "\"><material><mattext texttype=\"text/html\">" + text + "</mattext></material></response_label>";
                    order = order + "<varequal respident=\"" + respIdent + "\" index=\"" + (i + 1) + "\">A" + (i + 1) + "</varequal>";
                    answerSummary = answerSummary + "<material><mattext texttype=\"text/html\">" + text + "</mattext><matbreak/></material>";
                }
                answerAttributes = " rcardinality=\"Ordered\"";
                answerContent = "<render_choice shuffle=\"Yes\">" + labels + "</render_choice>";
                responseCondition = "<respcondition continue=\"No\"><conditionvar><and>" + order + "</and></conditionvar>" + setMaxPoints + "</respcondition>";
            }
            else if (type.Equals("QEMatchingQuestion"))
            {
                // Each left item is matched with one right item; the points go to the answer that
                // pairs every left item with the right item stored beside it.
                string pairs = getValueFor(target, styleNode, 553);
                int count = (pairs.Length > 0) ? pairs.Split(';').Length / 2 : 0;
                string leftLabels = "";
                string rightLabels = "";
                string matches = "";
                for (int i = 0; i < count; i++)
                {
                    string left = getHTMLEscapedXMLEscapedValueFor(target, styleNode, 553, ";", i * 2, this.treatAsHTML);
                    string right = getHTMLEscapedXMLEscapedValueFor(target, styleNode, 553, ";", i * 2 + 1, this.treatAsHTML);
                    leftLabels = leftLabels + "<response_label ident=\"L" + (i + 1) + "\" match_max=\"1\"><material><mattext texttype=\"text/html\">" + left + "</mattext></material></response_label>";
                    rightLabels = rightLabels + "<response_label ident=\"R" + (i + 1) + "\"><material><mattext texttype=\"text/html\">" + right + "</mattext></material></response_label>";
                    matches = matches + "<varequal respident=\"" + respIdent + "\">L" + (i + 1) + " R" + (i + 1) + "</varequal>";
                    answerSummary = answerSummary + "<material><mattext texttype=\"text/html\">" + left + " - " + right + "</mattext><matbreak/></material>";
                }
                answerElement = "response_grp";
                answerAttributes = " rcardinality=\"Multiple\"";
                answerContent = "<render_choice shuffle=\"Yes\">" + leftLabels + rightLabels + "</render_choice>";
                responseCondition = "<respcondition continue=\"No\"><conditionvar><and>" + matches + "</and></conditionvar>" + setMaxPoints + "</respcondition>";
            }
            else
            {
                // Choices with ticks for the correct ones. A single choice scores the points when
                // a ticked answer is chosen. Several choices score them when exactly the ticked
                // answers are chosen; for partial credit each other answer then adds its share of
                // the points when ticked and takes it off when not, and the score stays at 0 or
                // above.
                int propertyID = 555;
                string cardinality = "Single";
                if (type.Equals("QEMultipleResponseQuestion"))
                {
                    propertyID = 556;
                    cardinality = "Multiple";
                }
                else if (type.Equals("QETrueFalseQuestion"))
                {
                    propertyID = 557;
                }
                else if (isPartialCredit)
                {
                    propertyID = 558;
                    cardinality = "Multiple";
                }

                // Field 0 is the editor's feedback-per-answer switch, then three fields per answer.
                int count = (getValueFor(target, styleNode, propertyID).Split(';').Length - 1) / 3;
                bool giveAnswerFeedback = getEscapedValueFor(target, styleNode, propertyID, ";", 0).ToLower().Equals("true");
                int correctCount = 0;
                for (int i = 0; i < count; i++)
                {
                    if (getEscapedValueFor(target, styleNode, propertyID, ";", i * 3 + 1).ToLower().Equals("true"))
                    {
                        correctCount++;
                    }
                }
                string share = (correctCount > 0) ? (double.Parse(maxPoints) / correctCount).ToString() : maxPoints;

                string labels = "";
                string exactAnswer = "";
                string partialCredit = "";
                for (int i = 0; i < count; i++)
                {
                    bool correct = getEscapedValueFor(target, styleNode, propertyID, ";", i * 3 + 1).ToLower().Equals("true");
                    string text = getHTMLEscapedXMLEscapedValueFor(target, styleNode, propertyID, ";", i * 3 + 2, this.treatAsHTML);
                    string feedback = getHTMLEscapedXMLEscapedValueFor(target, styleNode, propertyID, ";", i * 3 + 3, this.treatAsHTML);
                    string chosen = "<varequal respident=\"" + respIdent + "\">A" + (i + 1) + "</varequal>";

                    labels = labels + "<response_label ident=\"A" + (i + 1) + "\"><material><mattext texttype=\"text/html\">" + text + "</mattext></material></response_label>";

                    // The chosen answer is shown, with its own feedback when the editor's switch is on.
                    selectedAnswers = selectedAnswers + createAnswerFeedback(target, styleNode, "Selected Answer " + (i + 1) + " # " + id, "false", "<material><mattext texttype=\"text/html\">" + text + "</mattext></material>");
                    feedbackConditions = feedbackConditions + "<respcondition continue=\"Yes\"><conditionvar>" + chosen + "</conditionvar><displayfeedback linkrefid=\"Selected Answer " + (i + 1) + " # " + id + "\"/>";
                    if (giveAnswerFeedback && feedback.Length > 0)
                    {
                        answerFeedbacks = answerFeedbacks + createAnswerFeedback(target, styleNode, "Answer Feedback " + (i + 1) + " # " + id, "false", "<material><mattext texttype=\"text/html\">" + feedback + "</mattext></material>");
                        feedbackConditions = feedbackConditions + "<displayfeedback linkrefid=\"Answer Feedback " + (i + 1) + " # " + id + "\"/>";
                    }
                    feedbackConditions = feedbackConditions + "</respcondition>";

                    if (correct)
                    {
                        answerSummary = answerSummary + "<material><mattext texttype=\"text/html\">" + text + "</mattext><matbreak/></material>";
                        exactAnswer = exactAnswer + chosen;
                    }
                    else
                    {
                        exactAnswer = exactAnswer + "<not>" + chosen + "</not>";
                    }

                    if (cardinality.Equals("Single") && correct)
                    {
                        responseCondition = responseCondition + "<respcondition continue=\"No\"><conditionvar>" + chosen + "</conditionvar>" + setMaxPoints + "</respcondition>";
                    }
                    partialCredit = partialCredit + "<respcondition continue=\"Yes\"><conditionvar>" + chosen + "</conditionvar><setvar varname=\"SCORE\" action=\"" + (correct ? "Add" : "Subtract") + "\">" + share + "</setvar></respcondition>";
                }

                if (cardinality.Equals("Multiple"))
                {
                    responseCondition = "<respcondition continue=\"No\"><conditionvar><and>" + exactAnswer + "</and></conditionvar>" + setMaxPoints + "</respcondition>";
                }
                if (isPartialCredit)
                {
                    responseCondition = responseCondition + partialCredit + "<respcondition continue=\"Yes\"><conditionvar><varlt varname=\"SCORE\">0</varlt></conditionvar><setvar varname=\"SCORE\" action=\"Set\">0</setvar></respcondition>";
                }
                answerAttributes = " rcardinality=\"" + cardinality + "\"";
                answerContent = "<render_choice>" + labels + "</render_choice>";
            }

            string activeElement = "<" + answerElement + " ident=\"" + pageID + "\"" + answerAttributes + ">" + answerContent + "</" + answerElement + ">";
            string feedbackActiveElement = "<" + answerElement + " ident=\"" + respIdent + "\"" + answerAttributes + ">" + answerContent + "</" + answerElement + ">";

            string page = getQuestionPage(target, styleNode, id, fullPageID, pageID, randomID, questionIDfullPath, this.numberOfQuestions, activeElement, responseCondition, answerSummary, selectedAnswers, answerFeedbacks, feedbackConditions, feedbackActiveElement, maxPoints, isPartialCredit);
            this.numberOfQuestions++;

            rawXml = string.Format(rawXml, pageID, id, page);
        }
        #endregion

        #region Question pages.
        /// <summary>
        /// Builds the Correct and Incorrect itemfeedback blocks of a question's feedback item, with
        /// idents ending in " # " and the question id, which the conditions in getQuestionPage link
        /// to. Partial credit shows the points text and the page's SCORE variable; otherwise a tick
        /// or cross application is shown next to the correct or incorrect text.
        /// </summary>
        private string createFeedbacks(XmlNode target, XmlNode styleNode, string id, string maxPoints, bool isPartialCredit, string fullPageID)
        {
            string feedbackClass = "position";
            // A non-empty field 0 of property 341 counts as the question having an image; together
            // with the layout setting it decides the flow class.
            bool hasImage = getEscapedValueFor(target, styleNode, 341, ";", 0).Length > 0;
            bool inlineImage = getEscapedValueForAssessment(styleNode, 412, false, ";", 0).ToLower().Equals("false");

            if (hasImage && !inlineImage)
            {
                feedbackClass = "feedbackposition";
                // Available width is property 33 minus the sum of 35 and 36: 640 − (20 + 20) = 600
                // keeps "feedbackposition", while 220 − (20 + 20) = 180 adds ",flashlite". All
                // three values must be integers.
                int availableWidth = Convert.ToInt32(getEscapedValueForAssessment(styleNode, 33, true)) - (Convert.ToInt32(getEscapedValueForAssessment(styleNode, 35, true)) + Convert.ToInt32(getEscapedValueForAssessment(styleNode, 36, true)));
                if (availableWidth < 200)
                {
                    feedbackClass += ",flashlite";
                }
            }

            string s = "";
            string correctText = "";
            string incorrectText = "";
            // The texts are read only when field 0 of property 343 is "true"; otherwise both stay
            // empty while the blocks are still written.
            if (getEscapedValueFor(target, styleNode, 343, ";", 0).ToLower().Equals("true"))
            {
                correctText = getHTMLEscapedXMLEscapedValueFor(target, styleNode, 343, ";", 1, this.treatAsHTML);
                incorrectText = getHTMLEscapedXMLEscapedValueFor(target, styleNode, 343, ";", 2, this.treatAsHTML);
            }

            // The Correct block is opened here and closed by whichever branch below runs. Correct
            // does not reserve its area; Incorrect does.
            s = s + "<itemfeedback ident=\"Correct # " + id + "\" reservearea=\"false\">";
            s = s + getShowPoints(target, styleNode, maxPoints);

            if (isPartialCredit)
            {
                string scoredText = getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 419, false, this.treatAsHTML);
                string outOfText = getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 420, false, this.treatAsHTML);

                // The text reads scored text, maximum points and out-of text, followed by the live
                // SCORE of the page's full id, such as "S.P.SCORE".
                s = s + "<flow><material><mattext texttype=\"text/html\">" + scoredText + maxPoints + outOfText + "</mattext>" +
                    "<matvar varname=\"" + fullPageID + ".SCORE\"/><matbreak/>" +
                    "<mattext texttype=\"text/html\">" + correctText + "</mattext></material></flow></itemfeedback>";

                s = s + "<itemfeedback ident=\"Incorrect # " + id + "\" reservearea=\"true\">";
                s = s + getShowPoints(target, styleNode, maxPoints);
                s = s + "<flow><material><mattext texttype=\"text/html\">" + scoredText + maxPoints + outOfText + "</mattext>" +
                    "<matvar varname=\"" + fullPageID + ".SCORE\"/><matbreak/>" +
                    "<mattext texttype=\"text/html\">" + incorrectText + "</mattext></material></flow></itemfeedback>";
            }
            else
            {
                s = s + "<flow class=\"" + feedbackClass + "\">" +
                    "<material><matapplication uri=\"ticklarge.swf\" label=\"Tick\" parameters=\"\" background=\"True\" embed=\"true\"/></material>" +
                    "<flow class=\"tickposition\"><material><mattext texttype=\"text/html\">" + correctText + "</mattext></material></flow>" +
                    "</flow></itemfeedback>";

                s = s + "<itemfeedback ident=\"Incorrect # " + id + "\" reservearea=\"true\">";
                s = s + getShowPoints(target, styleNode, maxPoints);
                s = s + "<flow class=\"" + feedbackClass + "\">" +
                    "<material><matapplication uri=\"crosslarge.swf\"  label=\"Cross\" parameters=\"\" background=\"True\" embed=\"true\"/></material>" +
                    "<flow class=\"tickposition\"><material><mattext texttype=\"text/html\">" + incorrectText + "</mattext></material></flow>" +
                    "</flow></itemfeedback>";
            }

            return s;
        }

        /// <summary>
        /// Builds the question body: an optional side image flow, then a flow with the quiz title,
        /// the question number, an inline image if chosen, the question text and finally the answer
        /// element passed in. getQuestionPage calls it twice, once with the answer element and once
        /// with its feedback form.
        /// </summary>
        private string createQuestion(XmlNode target, XmlNode styleNode, string id, string randomId, int questionNumber, string activeElement)
        {
            string s = "";
            string questionClass = "position";
            bool hasImage = getEscapedValueFor(target, styleNode, 341, ";", 0).Length > 0;
            int imageQuality = 80;
            try
            {
                // Quality stays at 80 when property 426 is missing or not an integer.
                imageQuality = Convert.ToInt32(getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 426, false, this.treatAsHTML));
            }
            catch (Exception)
            {
                // keep the default quality
            }
            // Field 0 of property 412 equal to "false" sets inlineImage. An image goes beside the
            // question when the field is anything else, and inside the text flow when it is
            // "false".
            bool inlineImage = getEscapedValueForAssessment(styleNode, 412, false, ";", 0).ToLower().Equals("false");

            if (hasImage && !inlineImage)
            {
                string imageUri = getEscapedValueFor(target, styleNode, 341, ";", 0);
                string imageCaption = getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 378, false, this.treatAsHTML);
                // Limits passed to the image application: width is 33 minus 35 and 36, height is
                // 32 minus 37 and 38. Below 200 available width the image is shrunk to 30 and both
                // flows get the flashlite classes.
                int maxWidth = Convert.ToInt32(getEscapedValueForAssessment(styleNode, 33, true)) - (Convert.ToInt32(getEscapedValueForAssessment(styleNode, 35, true)) + Convert.ToInt32(getEscapedValueForAssessment(styleNode, 36, true)));
                int maxHeight = Convert.ToInt32(getEscapedValueForAssessment(styleNode, 32, true)) - (Convert.ToInt32(getEscapedValueForAssessment(styleNode, 37, true)) + Convert.ToInt32(getEscapedValueForAssessment(styleNode, 38, true)));
                int imageWidth = 100;
                string imageClass = "position,imageposition";
                questionClass = "position,questionposition";

                if (maxWidth < 200)
                {
                    imageWidth = 30;
                    questionClass += ",flashlite";
                    imageClass += ",flashliteposition";
                }

                s = s + "<flow class=\"" + imageClass + "\">" +
                    "<material><matapplication width=\"" + imageWidth + "\" class=\"imagecontrol\" uri=\"" + imageUri + "\" parameters=\"_maxWidth=" + maxWidth + "&amp;_maxHeight=" + maxHeight + "\" background=\"False\" alignment=\"Left\" embed=\"true\" quality=\"" + imageQuality + "\"/></material>" +
                    "<material><mattext class=\"rightalign\" texttype=\"text/html\">&lt;font size=&quot;-2&quot;&gt;" + imageCaption + "&lt;/font&gt;</mattext></material>" +
                    "</flow>";
            }

            s = s + "<flow class=\"" + questionClass + "\">";

            string quizTitle = getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 25, false, this.treatAsHTML);
            string questionText = getHTMLEscapedXMLEscapedValueFor(target, styleNode, 340, this.treatAsHTML);
            // hideTitle is true when field 0 of property 414 is "false"; the title is written only
            // when it is not.
            bool hideTitle = getEscapedValueForAssessment(styleNode, 414, false, ";", 0).ToLower().Equals("false");

            if (!hideTitle)
            {
                s = s + "<material><matemtext texttype=\"text/html\">" + quizTitle + "</matemtext><matbreak/></material>";
            }

            // The question-number flag must parse as a boolean.
            bool showQuestionNumber = bool.Parse(getEscapedValueForAssessment(styleNode, 353, false, ";", 0));
            if (showQuestionNumber)
            {
                // Xander builds show a variable bound to the random selection at index
                // questionNumber*2+2, so question 3 reads index 8. Other builds write a fixed
                // "label 1 of-label 1" text with both labels escaped twice.
                if (this.buildType == BuildType.XanderExport)
                {
                    string embedFont = getEscapedValueForAssessment(styleNode, 362, false, ";", 0);
                    string charset = getEscapedValueForAssessment(styleNode, 362, false, ";", 1);
                    s = s + "<matvar respident=\"" + randomId + "\" index=\"" + (questionNumber * 2 + 2) + "\" rows=\"1\" columns=\"30\" embedfont=\"" + embedFont + "\" charset=\"" + charset + "\"/>";
                }
                else
                {
                    string questionLabel = getXMLEscapedHTMLEscapedValueForAssessment(styleNode, 382, false, ";", 0);
                    string ofLabel = getXMLEscapedHTMLEscapedValueForAssessment(styleNode, 383, false, ";", 0);
                    s = s + "<material><mattext texttype=\"text/html\">" + questionLabel + " 1 " + ofLabel + " 1</mattext><matbreak/></material>";
                }
            }

            // An extra break separates the heading from the body only when a title or a number was
            // written.
            if (!hideTitle || showQuestionNumber)
            {
                s = s + "<material><matbreak/></material>";
            }

            if (hasImage && inlineImage)
            {
                string imageUri = getEscapedValueFor(target, styleNode, 341, ";", 0);
                s = s + "<material><matapplication uri=\"" + imageUri + "\" background=\"False\" alignment=\"Left\" embed=\"true\" quality=\"" + imageQuality + "\"/><matbreak/></material>";
            }

            // The question text is escaped following treatAsHTML; two breaks then come before the
            // answer element.
            s = s + "<material><mattext texttype=\"text/html\">" + questionText + "</mattext><matbreak/></material>";
            s = s + "<material><matbreak/></material>";
            s = s + activeElement;
            s = s + "</flow>";
            return s;
        }

        /// <summary>
        /// Wraps ready-made feedback text in an itemfeedback with the given ident and reservearea,
        /// using the same image-dependent flow class as createFeedbacks.
        /// </summary>
        private string createAnswerFeedback(XmlNode target, XmlNode styleNode, string theIdent, string reserveArea, string feedbackText)
        {
            string s = "";
            string feedbackClass = "position";
            bool hasImage = getEscapedValueFor(target, styleNode, 341, ";", 0).Length > 0;
            bool inlineImage = getEscapedValueForAssessment(styleNode, 412, false, ";", 0).ToLower().Equals("false");

            if (hasImage && !inlineImage)
            {
                int availableWidth = Convert.ToInt32(getEscapedValueForAssessment(styleNode, 33, true)) - (Convert.ToInt32(getEscapedValueForAssessment(styleNode, 35, true)) + Convert.ToInt32(getEscapedValueForAssessment(styleNode, 36, true)));
                feedbackClass = "feedbackposition";
                if (availableWidth < 200)
                {
                    feedbackClass += ",flashlite";
                }
            }

            s = s + "<itemfeedback ident=\"" + theIdent + "\" reservearea=\"" + reserveArea + "\">";
            s = s + "<flow class=\"" + feedbackClass + "\">";
            s = s + feedbackText;
            s = s + "</flow>";
            s = s + "</itemfeedback>";
            return s;
        }

        /// <summary>
        /// When field 0 of property 352 parses as true, returns a right-aligned italic note such as
        /// "(5 points)" built from the points and the label of property 381; otherwise returns
        /// empty text. A non-boolean value throws.
        /// </summary>
        private string getShowPoints(XmlNode target, XmlNode styleNode, string questionPoints)
        {
            bool showPoints = bool.Parse(getEscapedValueForAssessment(styleNode, 352, false, ";", 0));
            if (showPoints)
            {
                string pointsText = getHTMLEscapedXMLEscapedValueForAssessment(styleNode, 381, false, this.treatAsHTML);
                return "<material><mattext class=\"rightalign,italic\" texttype=\"text/html\">(" + questionPoints + " " + pointsText + ")</mattext></material>";
            }
            return "";
        }

        /// <summary>
        /// Returns the question's escaped property 345 value as text. It is used both in displays
        /// and as the comparison and sum value in score conditions.
        /// </summary>
        private string getMaxPoints(XmlNode target, XmlNode styleNode)
        {
            string maxPoints = getEscapedValueFor(target, styleNode, 345);
            return maxPoints;
        }

        /// <summary>
        /// Short form for whole-score questions: the maximum comes from getMaxPoints and partial
        /// credit is off.
        /// </summary>
        private string getQuestionPage(XmlNode target, XmlNode styleNode, string id, string fullPageID, string pageID, string randomID, string questionIDfullPath, int questionNumber, string activeElement, string responseCondition, string answerSummary, string selectedAnswers, string answerFeedbacks, string feedbackConditions, string feedbackActiveElement)
        {
            return getQuestionPage(target, styleNode, id, fullPageID, pageID, randomID, questionIDfullPath, questionNumber, activeElement, responseCondition, answerSummary, selectedAnswers, answerFeedbacks, feedbackConditions, feedbackActiveElement, getMaxPoints(target, styleNode), false);
        }

        /// <summary>
        /// Builds one question page item and its feedback item, registers the page in the final
        /// score sums and returns the page text. Depending on the feedback mode, the feedback is
        /// appended after the page, saved in endOfQuiz or left out.
        /// </summary>
        private string getQuestionPage(XmlNode target, XmlNode styleNode, string id, string fullPageID, string pageID, string randomID, string questionIDfullPath, int questionNumber, string activeElement, string responseCondition, string answerSummary, string selectedAnswers, string answerFeedbacks, string feedbackConditions, string feedbackActiveElement, string maxPoints, bool isPartialCredit)
        {
            // Sets the shared treatAsHTML flag from field 0 of property 410 before any text is
            // read, so every lookup here and after honours it.
            this.treatAsHTML = getEscapedValueForAssessment(styleNode, 410, false, ";", 0).ToLower().Equals("true");
            // The feedback mode decides the item class in Xander builds ("After Each Question",
            // "End Of Quiz" or "No Feedback"). Other builds always use questionpreview, and an
            // unknown mode keeps endofquiz.
            string feedbackMode = getEscapedValueForAssessment(styleNode, 385, false);
            string itemClass = " class=\"endofquiz\" ";

            if (this.buildType != BuildType.XanderExport)
            {
                itemClass = " class=\"questionpreview\" ";
            }
            else if (feedbackMode.Equals("After Each Question"))
            {
                itemClass = " class=\"aftereachquestion\" ";
            }
            else if (feedbackMode.Equals("End Of Quiz"))
            {
                itemClass = " class=\"endofquiz\" ";
            }
            else if (feedbackMode.Equals("No Feedback"))
            {
                itemClass = " class=\"nofeedback\" ";
            }

            string s = "";
            // Xander builds put a branch item before each page. When index questionNumber*2+1 of
            // the random selection is below 1, the player branches to the next question's branch
            // item and this page is skipped. Question 2 tests index 5 and jumps to "Branch 3".
            if (this.buildType == BuildType.XanderExport)
            {
                s = "<item ident=\"Branch " + questionNumber + "\" title=\"Branch " + questionNumber + "\">" +
                    "<resprocessing><outcomes></outcomes><respcondition continue=\"No\">" +
                    "<branch target=\"Branch " + (questionNumber + 1) + "\"/>" +
                    "<conditionvar><varlt respident=\"" + randomID + "\" index=\"" + (questionNumber * 2 + 1) + "\">1</varlt></conditionvar>" +
                    "</respcondition></resprocessing></item>";
            }

            // The page item: a scroller flow with the question and points, then response
            // processing that declares a page-local SCORE starting at 0, followed by the caller's
            // conditions that set it.
            s = s + "<item ident=\"" + pageID + "\" title=\"" + pageID + "\"" + itemClass + "><presentation><flow class=\"scroller\">";
            s = s + createQuestion(target, styleNode, id, randomID, questionNumber, activeElement);
            s = s + getShowPoints(target, styleNode, maxPoints);
            s = s + "<material><matbreak/><matbreak/></material>";
            s = s + "</flow></presentation>";
            s = s + "<resprocessing><outcomes><decvar defaultval=\"0\" varname=\"SCORE\" vartype=\"Decimal\"/></outcomes>";
            s = s + responseCondition;
            s = s + "</resprocessing>";
            s = s + "</item>";

            // Registered for every page whatever the feedback mode, so the report page sums every
            // question the random selection includes.
            addFinalScoreCalculations(randomID, questionNumber, fullPageID, maxPoints);

            string feedback = "";
            // In End Of Quiz mode the feedback items get their own branch chain with the same skip
            // test, so questions left out of the selection are skipped during review too.
            if (this.buildType == BuildType.XanderExport && feedbackMode.Equals("End Of Quiz"))
            {
                feedback = feedback + "<item ident=\"FB: Branch " + questionNumber + "\" title=\"FB: Branch " + questionNumber + "\">" +
                    "<resprocessing><outcomes></outcomes><respcondition continue=\"No\">" +
                    "<branch target=\"FB: Branch " + (questionNumber + 1) + "\"/>" +
                    "<conditionvar><varlt respident=\"" + randomID + "\" index=\"" + (questionNumber * 2 + 1) + "\">1</varlt></conditionvar>" +
                    "</respcondition></resprocessing></item>";
            }

            feedback = feedback + "<item ident=\"FB: " + pageID + "\" title=\"FB: " + pageID + "\"" + itemClass + ">";
            // The repeat block shows the question again with the feedback form of the answer
            // element; forceddepth is written as given.
            feedback = feedback + "<itemfeedback forceddepth=\"15999\" ident=\"Repeat Question # " + id + "\" reservearea=\"True\">";
            feedback = feedback + createQuestion(target, styleNode, id, randomID, questionNumber, feedbackActiveElement);
            feedback = feedback + "</itemfeedback>";
            feedback = feedback + selectedAnswers;
            feedback = feedback + createFeedbacks(target, styleNode, id, maxPoints, isPartialCredit, fullPageID);
            feedback = feedback + answerFeedbacks;
            feedback = feedback + createAnswerFeedback(target, styleNode, "Correct Answers # " + id, "true", answerSummary);
            feedback = feedback + "<resprocessing><outcomes></outcomes>";
            feedback = feedback + feedbackConditions;
            // Response processing always shows the repeated question and the correct-answer
            // summary, after any per-answer conditions from the caller.
            feedback = feedback + "<respcondition continue=\"Yes\"><displayfeedback linkrefid=\"Repeat Question # " + id + "\"/><displayfeedback linkrefid=\"Correct Answers # " + id + "\"/></respcondition>";

            // Except for the QEEssayQuestion type, Correct is shown when the page's SCORE equals
            // maxPoints exactly, and processing stops there; otherwise Incorrect is shown. With
            // maxPoints "5", a score of 4 shows Incorrect.
            if (!target.Attributes["Type"].Value.Equals("QEEssayQuestion"))
            {
                feedback = feedback + "<respcondition continue=\"No\"><conditionvar><and>";
                feedback = feedback + "<varequal varname=\"" + fullPageID + ".SCORE\">" + maxPoints + "</varequal>";
                feedback = feedback + "</and></conditionvar><displayfeedback linkrefid=\"Correct # " + id + "\"/></respcondition>";
                feedback = feedback + "<respcondition continue=\"Yes\"><displayfeedback linkrefid=\"Incorrect # " + id + "\"/></respcondition>";
            }

            feedback = feedback + "</resprocessing>";
            feedback = feedback + "</item>";

            // Only two modes use the feedback: After Each Question appends it right after the
            // page, and End Of Quiz collects it in endOfQuiz. Any other mode drops it.
            if (feedbackMode.Equals("After Each Question"))
            {
                s = s + feedback;
            }
            else if (feedbackMode.Equals("End Of Quiz"))
            {
                this.endOfQuiz = this.endOfQuiz + feedback;
            }

            return s;
        }

        /// <summary>
        /// Appends two conditions to scoreCalculations for one page, both gated on index
        /// questionNumber*2+1 of the random selection being 1. The first adds the page's SCORE to
        /// OVERALLSCORE; the second adds maxPoints to TOTALPOSSIBLESCORE. Question 0 uses index 1
        /// and question 1 index 3, while the even indices are the ones createQuestion shows as
        /// numbers.
        /// </summary>
        private void addFinalScoreCalculations(string randomID, int questionNumber, string fullPageID, string maxPoints)
        {
            this.scoreCalculations = this.scoreCalculations + "<respcondition continue=\"Yes\">";
            this.scoreCalculations = this.scoreCalculations + "<conditionvar><and><varequal respident=\"" + randomID + "\" index=\"" + (questionNumber * 2 + 1) + "\">1</varequal></and></conditionvar>";
            this.scoreCalculations = this.scoreCalculations + "<setvar varname=\"OVERALLSCORE\" action=\"Add\" sourcevarname=\"" + fullPageID + ".SCORE\"></setvar>";
            this.scoreCalculations = this.scoreCalculations + "</respcondition>";

            this.scoreCalculations = this.scoreCalculations + "<respcondition continue=\"Yes\">";
            this.scoreCalculations = this.scoreCalculations + "<conditionvar><and><varequal respident=\"" + randomID + "\" index=\"" + (questionNumber * 2 + 1) + "\">1</varequal></and></conditionvar>";
            this.scoreCalculations = this.scoreCalculations + "<setvar varname=\"TOTALPOSSIBLESCORE\" action=\"Add\">" + maxPoints + "</setvar>";
            this.scoreCalculations = this.scoreCalculations + "</respcondition>";
        }
        #endregion

        #region Property value helpers.
        /// <summary>
        /// Raw property value for a node, read through the property's row in the node system table,
        /// with no escaping.
        /// </summary>
        private string getValueFor(XmlNode target, XmlNode styleNode, int idNumber)
        {
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
            string value = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            return value;
        }

        /// <summary>
        /// Same lookup, escaped once for XML.
        /// </summary>
        private string getEscapedValueFor(XmlNode target, XmlNode styleNode, int idNumber)
        {
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
            string value = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            return EscapeString(value);
        }

        /// <summary>
        /// Passes the value, delimiter and index to HttpUtility.ExtractUrlEncodedValue, which
        /// callers use to pick one delimited field, such as field 0 of "true;Well done", and
        /// escapes the result.
        /// </summary>
        private string getEscapedValueFor(XmlNode target, XmlNode styleNode, int idNumber, string delimiter, int theIndex)
        {
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
            string value = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            return EscapeString(HttpUtility.ExtractUrlEncodedValue(value, delimiter, theIndex));
        }

        /// <summary>
        /// Always reads from the assessment node, whichever node is being generated. isStyle is
        /// passed through to PropertyShared.GetValue, whereas the node-level helpers always pass
        /// false.
        /// </summary>
        private string getEscapedValueForAssessment(XmlNode styleNode, int idNumber, bool isStyle)
        {
            XmlNode assessmentNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
            string value = PropertyShared.GetValue(assessmentNode, styleNode, dr, xmlnsmgr, null, isStyle);
            return EscapeString(value);
        }

        /// <summary>
        /// Field-picking form of the assessment lookup, escaped once.
        /// </summary>
        private string getEscapedValueForAssessment(XmlNode styleNode, int idNumber, bool isStyle, string delimiter, int theIndex)
        {
            XmlNode assessmentNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
            string value = PropertyShared.GetValue(assessmentNode, styleNode, dr, xmlnsmgr, null, isStyle);
            return EscapeString(HttpUtility.ExtractUrlEncodedValue(value, delimiter, theIndex));
        }

        /// <summary>
        /// Same field extraction as the method above, but without any escaping.
        /// </summary>
        private string getUnEscapedValueForAssessment(XmlNode styleNode, int idNumber, bool isStyle, string delimiter, int theIndex)
        {
            XmlNode assessmentNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
            string value = PropertyShared.GetValue(assessmentNode, styleNode, dr, xmlnsmgr, null, isStyle);
            return HttpUtility.ExtractUrlEncodedValue(value, delimiter, theIndex);
        }

        /// <summary>
        /// Escapes the extracted field twice, so that after the XML parser removes one level the
        /// text still carries entities when it is rendered as HTML; createQuestion uses it for the
        /// question-number labels.
        /// </summary>
        private string getXMLEscapedHTMLEscapedValueForAssessment(XmlNode styleNode, int idNumber, bool isStyle, string delimiter, int theIndex)
        {
            XmlNode assessmentNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
            string value = PropertyShared.GetValue(assessmentNode, styleNode, dr, xmlnsmgr, null, isStyle);
            value = HttpUtility.ExtractUrlEncodedValue(value, delimiter, theIndex);
            value = EscapeString(EscapeString(value));
            return value;
        }

        /// <summary>
        /// Convenience form that takes field 0 with ';' as the delimiter; the next overload does
        /// the same for a given node.
        /// </summary>
        private string getHTMLEscapedXMLEscapedValueForAssessment(XmlNode styleNode, int idNumber, bool isStyle, bool useHTML)
        {
            return getHTMLEscapedXMLEscapedValueForAssessment(styleNode, idNumber, isStyle, ";", 0, useHTML);
        }

        private string getHTMLEscapedXMLEscapedValueFor(XmlNode target, XmlNode styleNode, int idNumber, bool useHTML)
        {
            return getHTMLEscapedXMLEscapedValueFor(target, styleNode, idNumber, ";", 0, useHTML);
        }

        /// <summary>
        /// Extracts a field and, unless useHTML is set, turns its line breaks and spaces into HTML
        /// markup before a single XML escape. Plain text thus keeps its layout when rendered as
        /// HTML, while HTML text passes through as written.
        /// </summary>
        private string getHTMLEscapedXMLEscapedValueForAssessment(XmlNode styleNode, int idNumber, bool isStyle, string delimiter, int theIndex, bool useHTML)
        {
            XmlNode assessmentNode = xmlDoc.DocumentElement.SelectSingleNode("Structure/Node/Nodes/Node");
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
            string value = PropertyShared.GetValue(assessmentNode, styleNode, dr, xmlnsmgr, null, isStyle);
            value = HttpUtility.ExtractUrlEncodedValue(value, delimiter, theIndex);
            if (!useHTML)
            {
                value = useHtmlWhitespace(value);
            }
            value = EscapeString(value);
            return value;
        }

        /// <summary>
        /// Node-level form of the method above; isStyle is always false here.
        /// </summary>
        private string getHTMLEscapedXMLEscapedValueFor(XmlNode target, XmlNode styleNode, int idNumber, string delimiter, int theIndex, bool useHTML)
        {
            DataRow dr = DataAccess.dsNodeSystem.Properties.Rows.Find(idNumber);
            string value = PropertyShared.GetValue(target, styleNode, dr, xmlnsmgr, null, false);
            value = HttpUtility.ExtractUrlEncodedValue(value, delimiter, theIndex);
            if (!useHTML)
            {
                value = useHtmlWhitespace(value);
            }
            value = EscapeString(value);
            return value;
        }

        /// <summary>
        /// CRLF is replaced first, so a Windows line ending becomes a single "&lt;BR&gt;" rather
        /// than two breaks. Any remaining lone CR or LF becomes "&lt;BR/&gt;" and every space
        /// "&amp;nbsp;", so "a\r\nb c" becomes "a&lt;BR&gt;b&amp;nbsp;c".
        /// </summary>
        private string useHtmlWhitespace(string strText)
        {
            strText = strText.Replace("\r\n", "<BR>");
            strText = strText.Replace("\r", "<BR/>");
            strText = strText.Replace("\n", "<BR/>");
            strText = strText.Replace(" ", "&nbsp;");
            return strText;
        }
        #endregion
    }
}
