/*
 * Lets an author choose one action for an event: show a feedback, branch to a forward page, or
 * change a score. The choice is turned into a single text value and back again. PopulateControl
 * fills the pick lists once from the owning properties window, then parses a saved value into
 * radio buttons, enabled groups and selections. Each later user change runs a handler that updates
 * actionType or setScoreType and calls PropertyShared.SaveValue. cboScore picks the score to
 * change, and cboScoreType picks the operation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Shared;
using Shared.Dynamics;
namespace Shared.Controls
{
	/// <summary>
	/// Summary description for ActionControl.
	/// </summary>
	public class ActionControl : UserControl, IPropertyChild
	{
		#region Fields

		private System.Windows.Forms.ComboBox cboFeedback;
		private AdTreeCombo cboBranchTo;
		private System.Windows.Forms.ComboBox cboScoreType;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox gbShowFeedback;
		private System.Windows.Forms.GroupBox gbBrachTo;
		private System.Windows.Forms.GroupBox gbSetScore;
		private System.Windows.Forms.RadioButton rbShowFeedback;
		private System.Windows.Forms.RadioButton rbBranchTo;
		private System.Windows.Forms.RadioButton rbSetScore;
		private System.Windows.Forms.TextBox txtConstant;
		private System.Windows.Forms.RadioButton rbConstant;
		private System.Windows.Forms.RadioButton rbQuestion;
		private System.Windows.Forms.RadioButton rbScore;
		private AdTreeCombo cboFromQuestion;
		private AdTreeCombo cboFromScore;
		private System.Windows.Forms.ComboBox cboScore;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The chosen action; GetValueToSave picks its format from this, and the radio handlers set
		/// it.
		/// </summary>
		ActionType actionType;
		DynamicContent dynamicContent;
		/// <summary>
		/// Where a SetScore action takes its operand: the constant text box, a question or another
		/// score.
		/// </summary>
		SetScoreType setScoreType;
		/// <summary>
		/// Set on the first PopulateControl call so the dynamic lists are generated only once per
		/// control.
		/// </summary>
		Boolean loaded = false;
		string propertyName;

		#endregion Fields 

		#region Constructors (1) 

		public ActionControl()
		{
			InitializeComponent();
			dynamicContent = new DynamicContent();
			// start with default values of all panels disabled and textbox set as the default value
			rbShowFeedback.Checked = gbShowFeedback.Enabled = false;
			gbSetScore.Enabled = gbBrachTo.Enabled = false;
			// Handlers are not attached yet, so these defaults save nothing; index 0 of
			// cboScoreType selects Set.
			rbConstant.Checked = txtConstant.Enabled = true;
			cboFromQuestion.Enabled = cboFromScore.Enabled = false;
			cboScoreType.SelectedIndex = 0;
		}

		#endregion Constructors 

		#region Properties (1) 

		public string PropertyName
		{
			get { return propertyName; }
			set { propertyName = value; }
		}

		#endregion Properties 

		#region Methods

		// Protected Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gbShowFeedback = new System.Windows.Forms.GroupBox();
			this.cboFeedback = new System.Windows.Forms.ComboBox();
			this.gbBrachTo = new System.Windows.Forms.GroupBox();
			this.cboBranchTo = new AdTreeCombo();
			this.gbSetScore = new System.Windows.Forms.GroupBox();
			this.cboScore = new System.Windows.Forms.ComboBox();
			this.cboFromScore = new AdTreeCombo();
			this.cboFromQuestion = new AdTreeCombo();
			this.rbScore = new System.Windows.Forms.RadioButton();
			this.rbQuestion = new System.Windows.Forms.RadioButton();
			this.rbConstant = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtConstant = new System.Windows.Forms.TextBox();
			this.cboScoreType = new System.Windows.Forms.ComboBox();
			this.rbShowFeedback = new System.Windows.Forms.RadioButton();
			this.rbBranchTo = new System.Windows.Forms.RadioButton();
			this.rbSetScore = new System.Windows.Forms.RadioButton();
			this.gbShowFeedback.SuspendLayout();
			this.gbBrachTo.SuspendLayout();
			this.gbSetScore.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbShowFeedback
			// 
			this.gbShowFeedback.Controls.Add(this.cboFeedback);
			this.gbShowFeedback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.gbShowFeedback.Location = new System.Drawing.Point(0, 0);
			this.gbShowFeedback.Name = "gbShowFeedback";
			this.gbShowFeedback.Size = new System.Drawing.Size(304, 48);
			this.gbShowFeedback.TabIndex = 0;
			this.gbShowFeedback.TabStop = false;
			this.gbShowFeedback.Text = "  Show Feedback";
			// 
			// cboFeedback
			// 
			this.cboFeedback.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFeedback.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.cboFeedback.Location = new System.Drawing.Point(12, 14);
			this.cboFeedback.Name = "cboFeedback";
			this.cboFeedback.Size = new System.Drawing.Size(280, 21);
			this.cboFeedback.TabIndex = 0;
			// 
			// gbBrachTo
			// 
			this.gbBrachTo.Controls.Add(this.cboBranchTo);
			this.gbBrachTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.gbBrachTo.Location = new System.Drawing.Point(0, 56);
			this.gbBrachTo.Name = "gbBrachTo";
			this.gbBrachTo.Size = new System.Drawing.Size(304, 48);
			this.gbBrachTo.TabIndex = 0;
			this.gbBrachTo.TabStop = false;
			this.gbBrachTo.Text = "  Branch To";
			// 
			// cboBranchTo
			// 
			this.cboBranchTo.DynamicContentType = DynamicContentType.Questions;
			this.cboBranchTo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.cboBranchTo.Location = new System.Drawing.Point(12, 16);
			this.cboBranchTo.Name = "cboBranchTo";
			this.cboBranchTo.Size = new System.Drawing.Size(280, 21);
			this.cboBranchTo.TabIndex = 0;
			this.cboBranchTo.Text = "adTreeCombo1";
			this.cboBranchTo.TreeImageList = null;
			// 
			// gbSetScore
			// 
			this.gbSetScore.Controls.Add(this.cboScore);
			this.gbSetScore.Controls.Add(this.cboFromScore);
			this.gbSetScore.Controls.Add(this.cboFromQuestion);
			this.gbSetScore.Controls.Add(this.rbScore);
			this.gbSetScore.Controls.Add(this.rbQuestion);
			this.gbSetScore.Controls.Add(this.rbConstant);
			this.gbSetScore.Controls.Add(this.label2);
			this.gbSetScore.Controls.Add(this.label1);
			this.gbSetScore.Controls.Add(this.txtConstant);
			this.gbSetScore.Controls.Add(this.cboScoreType);
			this.gbSetScore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.gbSetScore.Location = new System.Drawing.Point(0, 112);
			this.gbSetScore.Name = "gbSetScore";
			this.gbSetScore.Size = new System.Drawing.Size(304, 176);
			this.gbSetScore.TabIndex = 0;
			this.gbSetScore.TabStop = false;
			this.gbSetScore.Text = "  Set Score";
			// 
			// cboScore
			// 
			this.cboScore.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboScore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.cboScore.Items.AddRange(new object[] {
														  "Set",
														  "Add",
														  "Subtract",
														  "Divide",
														  "Multiply"});
			this.cboScore.Location = new System.Drawing.Point(88, 16);
			this.cboScore.Name = "cboScore";
			this.cboScore.Size = new System.Drawing.Size(192, 21);
			this.cboScore.TabIndex = 10;
			// 
			// cboFromScore
			// 
			this.cboFromScore.DynamicContentType = DynamicContentType.Questions;
			this.cboFromScore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.cboFromScore.Location = new System.Drawing.Point(120, 144);
			this.cboFromScore.Name = "cboFromScore";
			this.cboFromScore.Size = new System.Drawing.Size(176, 21);
			this.cboFromScore.TabIndex = 9;
			this.cboFromScore.Text = "adTreeCombo2";
			this.cboFromScore.TreeImageList = null;
			// 
			// cboFromQuestion
			// 
			this.cboFromQuestion.DynamicContentType = DynamicContentType.Questions;
			this.cboFromQuestion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.cboFromQuestion.Location = new System.Drawing.Point(120, 112);
			this.cboFromQuestion.Name = "cboFromQuestion";
			this.cboFromQuestion.Size = new System.Drawing.Size(176, 21);
			this.cboFromQuestion.TabIndex = 8;
			this.cboFromQuestion.Text = "adTreeCombo2";
			this.cboFromQuestion.TreeImageList = null;
			// 
			// rbScore
			// 
			this.rbScore.Location = new System.Drawing.Point(8, 144);
			this.rbScore.Name = "rbScore";
			this.rbScore.Size = new System.Drawing.Size(104, 20);
			this.rbScore.TabIndex = 7;
			this.rbScore.Text = "From Score:";
			// 
			// rbQuestion
			// 
			this.rbQuestion.Location = new System.Drawing.Point(8, 112);
			this.rbQuestion.Name = "rbQuestion";
			this.rbQuestion.Size = new System.Drawing.Size(104, 20);
			this.rbQuestion.TabIndex = 6;
			this.rbQuestion.Text = "From Question: ";
			// 
			// rbConstant
			// 
			this.rbConstant.Location = new System.Drawing.Point(8, 80);
			this.rbConstant.Name = "rbConstant";
			this.rbConstant.Size = new System.Drawing.Size(104, 20);
			this.rbConstant.TabIndex = 5;
			this.rbConstant.Text = "From Constant: ";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 20);
			this.label2.TabIndex = 4;
			this.label2.Text = "Action: ";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 20);
			this.label1.TabIndex = 3;
			this.label1.Text = "Score: ";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// txtConstant
			// 
			this.txtConstant.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.txtConstant.Location = new System.Drawing.Point(120, 80);
			this.txtConstant.Name = "txtConstant";
			this.txtConstant.TabIndex = 2;
			this.txtConstant.Text = "";
			// 
			// cboScoreType
			// 
			this.cboScoreType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboScoreType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.cboScoreType.Items.AddRange(new object[] {
															  "Set",
															  "Add",
															  "Subtract",
															  "Divide",
															  "Multiply"});
			this.cboScoreType.Location = new System.Drawing.Point(88, 48);
			this.cboScoreType.Name = "cboScoreType";
			this.cboScoreType.Size = new System.Drawing.Size(136, 21);
			this.cboScoreType.TabIndex = 1;
			// 
			// rbShowFeedback
			// 
			this.rbShowFeedback.Location = new System.Drawing.Point(0, 0);
			this.rbShowFeedback.Name = "rbShowFeedback";
			this.rbShowFeedback.Size = new System.Drawing.Size(15, 15);
			this.rbShowFeedback.TabIndex = 1;
			// 
			// rbBranchTo
			// 
			this.rbBranchTo.Location = new System.Drawing.Point(0, 54);
			this.rbBranchTo.Name = "rbBranchTo";
			this.rbBranchTo.Size = new System.Drawing.Size(15, 15);
			this.rbBranchTo.TabIndex = 2;
			// 
			// rbSetScore
			// 
			this.rbSetScore.Location = new System.Drawing.Point(0, 112);
			this.rbSetScore.Name = "rbSetScore";
			this.rbSetScore.Size = new System.Drawing.Size(15, 15);
			this.rbSetScore.TabIndex = 3;
			// 
			// ActionControl
			// 
			this.Controls.Add(this.rbSetScore);
			this.Controls.Add(this.rbBranchTo);
			this.Controls.Add(this.rbShowFeedback);
			this.Controls.Add(this.gbShowFeedback);
			this.Controls.Add(this.gbBrachTo);
			this.Controls.Add(this.gbSetScore);
			this.Name = "ActionControl";
			this.Size = new System.Drawing.Size(304, 288);
			this.gbShowFeedback.ResumeLayout(false);
			this.gbBrachTo.ResumeLayout(false);
			this.gbSetScore.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		// Public Methods (3) 

		public string GetValueToSave()
		{
			// Encodes the selection as the action name, a hyphen and the content value, for
			// example ShowFeedback-V, where V is what GetDynamicContentvalue returns for
			// cboFeedback. Returns null for any action outside the three handled cases.
			Control control = null;
			DynamicContentType type = DynamicContentType.Questions;
			switch(actionType)
			{
				case ActionType.ShowFeedback:
				{
					control = cboFeedback;
					type = DynamicContentType.LocalFeedbacks;
					return actionType+"-"+dynamicContent.GetDynamicContentvalue(type,control,propertyName);
				}
				case ActionType.BranchToPage:
				{
					control = cboBranchTo;
					type = DynamicContentType.ForwardPages;
					return actionType+"-"+dynamicContent.GetDynamicContentvalue(type,control,propertyName);
				}
				case ActionType.SetScore:
				{
					control = cboScore;
					type = DynamicContentType.LocalScores;
					// Builds SetScore-source;target;operation; and then appends the operand. For
					// example, source Constant, target value S, operation Add and text 5 give
					// SetScore-Constant;S;Add;5, the same four fields that PopulateControl splits
					// on semicolons.
					string retVal = String.Format("{0}-{1};{2};{3};",actionType,setScoreType,
					dynamicContent.GetDynamicContentvalue(type,cboScore,propertyName),cboScoreType.Text);
					switch (setScoreType)
					{
						case SetScoreType.Constant:
						{
							retVal+=String.Format("{0}",txtConstant.Text);
							break;
						}
						case SetScoreType.Question:
						{
							retVal+=dynamicContent.GetDynamicContentvalue(DynamicContentType.QuestionsWithIndex,cboFromQuestion,propertyName);
							break;
						}
						case SetScoreType.Score:
						{
							retVal+=dynamicContent.GetDynamicContentvalue(DynamicContentType.ScoresWithAggregation,cboFromScore,propertyName);
							break;
						}
					}
					return retVal;
				}
			}
			return null;
		}
		
		public void Initialize()
		{
			// Attaching handlers here rather than in the constructor keeps the constructor's
			// defaults from triggering saves. Each call adds another subscription, so calling it
			// twice saves twice per change.
			rbSetScore.CheckedChanged += new EventHandler(rbSetScore_CheckedChanged);
			rbBranchTo.CheckedChanged += new EventHandler(rbBranchTo_CheckedChanged);
			rbShowFeedback.CheckedChanged += new EventHandler(rbShowFeedback_CheckedChanged);
			cboBranchTo.TreeDropDown.AfterSelect+=new TreeViewEventHandler(TreeDropDown_AfterSelect);
			cboFeedback.SelectedIndexChanged += new EventHandler(ValueChange);
			cboScore.SelectedIndexChanged += new EventHandler(ValueChange);
			cboScoreType.SelectedIndexChanged += new EventHandler(ValueChange);
			txtConstant.TextChanged += new EventHandler(ValueChange);
			rbConstant.CheckedChanged += new EventHandler(rbConstant_CheckedChanged);
			rbQuestion.CheckedChanged += new EventHandler(rbQuestion_CheckedChanged);
			rbScore.CheckedChanged += new EventHandler(rbScore_CheckedChanged);
			cboFromQuestion.TreeDropDown.AfterSelect+=new TreeViewEventHandler(TreeDropDown_AfterSelect);
			cboFromScore.TreeDropDown.AfterSelect+=new TreeViewEventHandler(TreeDropDown_AfterSelect);
		}

		public void PopulateControl(object val)
		{
			// Requires this control to sit two levels below a control implementing
			// IPropertiesWindow; otherwise the cast throws.
			IPropertiesWindow owner = (IPropertiesWindow)Parent.Parent;
			if(!loaded)
			{				
				// Lists are filled only on the first call, so later calls just reload selections;
				// both plain combos then start with nothing selected.
				loaded = true;
				// populate all the combo boxes non-hard coded value
				dynamicContent.GenerateDynamicContent(owner,cboFeedback,DynamicContentType.LocalFeedbacks);
				dynamicContent.GenerateDynamicContent(owner,cboBranchTo,DynamicContentType.ForwardPages);
				dynamicContent.GenerateDynamicContent(owner,cboScore,DynamicContentType.LocalScores);
				dynamicContent.GenerateDynamicContent(owner,cboFromQuestion,DynamicContentType.QuestionsWithIndex);
				dynamicContent.GenerateDynamicContent(owner,cboFromScore,DynamicContentType.ScoresWithAggregation);
				cboFeedback.SelectedIndex = -1;
				cboScore.SelectedIndex = -1;
			}
			// A null or empty value leaves the constructor defaults in place, after the lists have
			// been filled.
			if(val==null || val.ToString().Length<1)
			{
				return;
			}
			// format the data to be used for loading
			string data  = val.ToString();
			// Text before the first hyphen names the action, matched case-insensitively, and a
			// value with no hyphen makes Substring throw. SetScore-Constant;S;Add;5 gives
			// SetScore, and the next line keeps Constant;S;Add;5.
			actionType = (ActionType)Enum.Parse(typeof(ActionType),data.Substring(0,data.IndexOf("-")),true);
			data = data.Substring(data.IndexOf("-")+1,(data.Length-data.IndexOf("-")-1));
			Control controlToLoad=null;
			DynamicContentType typeToLoad = DynamicContentType.Questions;
			// disable all the panels so that only the needed action's details will be displayed
			gbBrachTo.Enabled = gbSetScore.Enabled = gbShowFeedback.Enabled = false;
			// All three groups were just disabled, so only the loaded action's group ends up
			// enabled.
			switch(actionType)
			{
				case ActionType.ShowFeedback:
				{
					controlToLoad = cboFeedback;
					typeToLoad = DynamicContentType.LocalFeedbacks;
					// If Initialize has run and the button was unchecked, checking it raises its
					// CheckedChanged handler, which also saves.
					rbShowFeedback.Checked = gbShowFeedback.Enabled = true;
					dynamicContent.LoadDynamicContent(data,controlToLoad,typeToLoad);
					break;
				}
				case ActionType.BranchToPage:
				{
					controlToLoad = cboBranchTo;
					typeToLoad = DynamicContentType.ForwardPages;
					rbBranchTo.Checked = gbBrachTo.Enabled = true;
					dynamicContent.LoadDynamicContent(data,controlToLoad,typeToLoad);
					break;
				}
				case ActionType.SetScore:
				{
					// fields[0] is the source, fields[1] the target score, fields[2] the operation and
					// fields[3] the operand, in GetValueToSave's order.
					string[] fields = data.Split(';');
					setScoreType = (SetScoreType)Enum.Parse(typeof(SetScoreType),fields[0],true);
					controlToLoad = cboScore;
					typeToLoad = DynamicContentType.LocalScores;
					dynamicContent.LoadDynamicContent(fields[1],controlToLoad,typeToLoad);
					rbSetScore.Checked = gbSetScore.Enabled = true;
					// All operand inputs start disabled; the case below re-enables only the one
					// matching setScoreType.
					txtConstant.Enabled = cboFromScore.Enabled = cboFromQuestion.Enabled = false;
					cboScoreType.Text = fields[2];
					switch (setScoreType)
					{
						case SetScoreType.Constant:
						{
							txtConstant.Text = fields[3];
							rbConstant.Checked = txtConstant.Enabled = true;
							break;
						}
						case SetScoreType.Question:
						{
							dynamicContent.LoadDynamicContent(fields[3],cboFromQuestion,DynamicContentType.QuestionsWithIndex);
							rbQuestion.Checked = cboFromQuestion.Enabled = true;
							break;
						}
						case SetScoreType.Score:
						{
							dynamicContent.LoadDynamicContent(fields[3],cboFromScore,DynamicContentType.ScoresWithAggregation);
							rbScore.Checked = cboFromScore.Enabled = true;
							break;
						}
					}
					break;
				}

			}
		}

		// Private Methods (8) 

		private void rbConstant_CheckedChanged(object sender, System.EventArgs e)
		{
			setScoreType = SetScoreType.Constant;
			// CheckedChanged also fires when the button is cleared, which disables the text box
			// again.
			txtConstant.Enabled = rbConstant.Checked;
			PropertyShared.SaveValue(this);
		}
		private void rbQuestion_CheckedChanged(object sender, System.EventArgs e)
		{
			// Passes ScoresWithAggregation, the type cboFromScore is filled with, as the source
			// moves to a question.
			DynamicContent.RemoveOldReferences(this,DynamicContentType.ScoresWithAggregation);
			setScoreType = SetScoreType.Question;
			cboFromQuestion.Enabled = rbQuestion.Checked;
			PropertyShared.SaveValue(this);
		}
		private void rbScore_CheckedChanged(object sender, System.EventArgs e)
		{
			DynamicContent.RemoveOldReferences(this,DynamicContentType.QuestionsWithIndex);
			setScoreType = SetScoreType.Score;
			cboFromScore.Enabled = rbScore.Checked;
			PropertyShared.SaveValue(this);
		}
		private void rbBranchTo_CheckedChanged(object sender, EventArgs e)
		{
			// actionType is set before the save because GetValueToSave chooses its format from it;
			// the group stays enabled only while this button is checked.
			DynamicContent.RemoveOldReferences(this);
			actionType = ActionType.BranchToPage;
			PropertyShared.SaveValue(this);
			gbBrachTo.Enabled = rbBranchTo.Checked;
		}
		private void rbSetScore_CheckedChanged(object sender, EventArgs e)
		{
			DynamicContent.RemoveOldReferences(this);
			actionType = ActionType.SetScore;
			PropertyShared.SaveValue(this);
			gbSetScore.Enabled = rbSetScore.Checked;
		}

		private void rbShowFeedback_CheckedChanged(object sender, EventArgs e)
		{
			DynamicContent.RemoveOldReferences(this);
			actionType = ActionType.ShowFeedback;
			PropertyShared.SaveValue(this);
			gbShowFeedback.Enabled = rbShowFeedback.Checked;
		}
		private void TreeDropDown_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Tree combo selections arrive through AfterSelect rather than SelectedIndexChanged,
			// so they are forwarded to ValueChange, which ignores its arguments.
			ValueChange(null,null);
		}
		private void ValueChange(object sender, EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		#endregion Methods 
	}
}
