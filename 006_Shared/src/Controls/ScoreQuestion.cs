/*
 * Lets an author choose between showing a score and showing a question, each picked from its own
 * tree combo, and stores the choice as one string: the action name, a dash, then the content
 * value. The constructor starts in score mode. Initialize hooks the radio and tree events, and
 * each of them saves through PropertyShared. PopulateControl fills both trees once from the owning
 * properties window, then restores the saved mode and selection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Shared;
using Shared.Dynamics;

namespace Shared.Controls
{
	/// <summary>
	/// Summary description for ScoreQuestion.
	/// </summary>
	public class ScoreQuestion : System.Windows.Forms.UserControl, IPropertyChild
	{
		private System.Windows.Forms.GroupBox gbScore;
		private System.Windows.Forms.GroupBox gbQuestion;
		private AdTreeCombo cboQuestion;
		private System.Windows.Forms.RadioButton rbScore;
		private System.Windows.Forms.RadioButton rbQuestion;
		private AdTreeCombo cboScore;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Shared helper that builds both trees, reads the selection in GetValueToSave and
		/// reselects it in PopulateControl.
		/// </summary>
		private Shared.Dynamics.DynamicContent dynamicContent;
		private string propertyName = null;
		private ActionType actionType = ActionType.DisplayScore;
		/// <summary>
		/// Set on the first PopulateControl so the trees are generated only once per control.
		/// </summary>
		private bool loaded = false;

		public string PropertyName
		{
			get { return propertyName; }
			set { propertyName = value; }
		}

		public ScoreQuestion()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			dynamicContent = new DynamicContent();
			// Runs before Initialize attaches the handlers, so this default does not trigger a
			// save.
			rbScore.Checked = gbScore.Enabled = true;
			gbQuestion.Enabled = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gbScore = new System.Windows.Forms.GroupBox();
			this.gbQuestion = new System.Windows.Forms.GroupBox();
			this.cboQuestion = new AdTreeCombo();
			this.rbScore = new System.Windows.Forms.RadioButton();
			this.rbQuestion = new System.Windows.Forms.RadioButton();
			this.cboScore = new AdTreeCombo();
			this.gbScore.SuspendLayout();
			this.gbQuestion.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbScore
			// 
			this.gbScore.Controls.Add(this.cboScore);
			this.gbScore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this.gbScore.Location = new System.Drawing.Point(0, 0);
			this.gbScore.Name = "gbScore";
			this.gbScore.Size = new System.Drawing.Size(280, 48);
			this.gbScore.TabIndex = 0;
			this.gbScore.TabStop = false;
			this.gbScore.Text = "  Display Score";
			// 
			// gbQuestion
			// 
			this.gbQuestion.Controls.Add(this.cboQuestion);
			this.gbQuestion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this.gbQuestion.Location = new System.Drawing.Point(0, 56);
			this.gbQuestion.Name = "gbQuestion";
			this.gbQuestion.Size = new System.Drawing.Size(280, 48);
			this.gbQuestion.TabIndex = 0;
			this.gbQuestion.TabStop = false;
			this.gbQuestion.Text = "  Display Question";
			// 
			// cboQuestion
			// 
			this.cboQuestion.DynamicContentType = Shared.Dynamics.DynamicContentType.Questions;
			this.cboQuestion.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this.cboQuestion.Location = new System.Drawing.Point(16, 16);
			this.cboQuestion.Name = "cboQuestion";
			this.cboQuestion.Size = new System.Drawing.Size(256, 21);
			this.cboQuestion.TabIndex = 0;
			this.cboQuestion.Text = "adTreeCombo1";
			this.cboQuestion.TreeImageList = null;
			// 
			// rbScore
			// 
			this.rbScore.Location = new System.Drawing.Point(0, 0);
			this.rbScore.Name = "rbScore";
			this.rbScore.Size = new System.Drawing.Size(15, 15);
			this.rbScore.TabIndex = 1;
			// 
			// rbQuestion
			// 
			this.rbQuestion.Location = new System.Drawing.Point(0, 54);
			this.rbQuestion.Name = "rbQuestion";
			this.rbQuestion.Size = new System.Drawing.Size(15, 15);
			this.rbQuestion.TabIndex = 2;
			// 
			// cboScore
			// 
			this.cboScore.DynamicContentType = Shared.Dynamics.DynamicContentType.Questions;
			this.cboScore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(178)));
			this.cboScore.Location = new System.Drawing.Point(12, 14);
			this.cboScore.Name = "cboScore";
			this.cboScore.Size = new System.Drawing.Size(256, 21);
			this.cboScore.TabIndex = 1;
			this.cboScore.Text = "adTreeCombo1";
			this.cboScore.TreeImageList = null;
			// 
			// ScoreQuestion
			// 
			this.Controls.Add(this.rbQuestion);
			this.Controls.Add(this.rbScore);
			this.Controls.Add(this.gbScore);
			this.Controls.Add(this.gbQuestion);
			this.Name = "ScoreQuestion";
			this.Size = new System.Drawing.Size(280, 104);
			this.gbScore.ResumeLayout(false);
			this.gbQuestion.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void rbScore_CheckedChanged(object sender, System.EventArgs e)
		{
			// Runs on every state change, unchecking included. Old references are cleared before
			// the new value is saved, and the group box follows this button's own state.
			DynamicContent.RemoveOldReferences(this);
			actionType = ActionType.DisplayScore;
			PropertyShared.SaveValue(this);
			gbScore.Enabled = rbScore.Checked;
		}

		private void rbQuestion_CheckedChanged(object sender, System.EventArgs e)
		{
			DynamicContent.RemoveOldReferences(this);
			actionType = ActionType.DisplayQuestion;
			PropertyShared.SaveValue(this);
			gbQuestion.Enabled = rbQuestion.Checked;
		}

		#region IPropertyChild Members

		public void Initialize()
		{
			rbScore.CheckedChanged += new System.EventHandler(this.rbScore_CheckedChanged);
			rbQuestion.CheckedChanged += new System.EventHandler(this.rbQuestion_CheckedChanged);
			cboScore.TreeDropDown.AfterSelect += new TreeViewEventHandler(TreeDropDown_AfterSelect);
			cboQuestion.TreeDropDown.AfterSelect += new TreeViewEventHandler(TreeDropDown_AfterSelect);
		}

		public string GetValueToSave()
		{
			Control ctrl = null;
			DynamicContentType type = DynamicContentType.ScoresWithAggregation;
			switch(actionType)
			{
				case ActionType.DisplayQuestion:
					ctrl = cboQuestion;
					type = DynamicContentType.QuestionsWithIndex;
					break;
				case ActionType.DisplayScore:
					ctrl = cboScore;
					type = DynamicContentType.ScoresWithAggregation;
					break;
			}
			// A question is read with its index and a score with its aggregation, e.g. question
			// mode yields "DisplayQuestion-" followed by the value read from cboQuestion.
			return actionType.ToString() + "-" + dynamicContent.GetDynamicContentvalue(type, ctrl, propertyName);
		}

		public void PopulateControl(object val)
		{
			// The control must sit two levels below a properties window, or this cast throws.
			IPropertiesWindow ipw = (IPropertiesWindow) Parent.Parent;
			if(!loaded)
			{
				loaded = true;
				dynamicContent.GenerateDynamicContent(ipw, cboScore, DynamicContentType.ScoresWithAggregation);
				dynamicContent.GenerateDynamicContent(ipw, cboQuestion, DynamicContentType.QuestionsWithIndex);
			}
			if(val == null || val.ToString().Length < 1) return;

			// Splits at the first dash, so "DisplayScore-a-b" yields action "DisplayScore" and
			// resource "a-b"; a value without a dash makes Substring throw.
			string 
				strVal = val.ToString(),
				actionName = strVal.Substring(0, strVal.IndexOf("-")),
				resourceName = strVal.Substring(strVal.IndexOf("-") + 1);
		
			actionType = (ActionType) Enum.Parse(typeof(ActionType), actionName, true);		
			Control ctrl = null;
			DynamicContentType type = DynamicContentType.Questions;

			// Both groups start disabled so that only the restored mode's group is enabled; an
			// action no case matches returns with both disabled and nothing loaded.
			gbScore.Enabled = gbQuestion.Enabled = false;
			switch(actionType)
			{
				case ActionType.DisplayQuestion:
					ctrl = cboQuestion;
					type = DynamicContentType.QuestionsWithIndex;
					// Once Initialize has hooked the radio handlers, this assignment runs them,
					// which saves the value again.
					rbQuestion.Checked = gbQuestion.Enabled = true;
					break;
				case ActionType.DisplayScore:
					ctrl = cboScore;
					type = DynamicContentType.ScoresWithAggregation;
					rbScore.Checked = gbScore.Enabled = true;
					break;
				default:
					return;
			}
			dynamicContent.LoadDynamicContent(resourceName, ctrl, type);
		}

		#endregion

		private void ValueChange(object sender, EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		private void TreeDropDown_AfterSelect(object sender, TreeViewEventArgs e)
		{
			PropertyShared.SaveValue(this);
		}
	}
}
