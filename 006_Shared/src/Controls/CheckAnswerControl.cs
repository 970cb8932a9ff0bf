/*
 * A panel where the user picks a question, then checks its answer either against a fixed value
 * using a comparison or against one of the question's options. The chosen mode and fields are
 * written as a single "Mode-field;field" string and parsed back from that form. Initialize wires
 * the events, and every edit after that passes the control to PropertyShared.SaveValue.
 * PopulateControl fills the question list the first time it runs, then loads any saved string into
 * the fields.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using System.Windows.Forms;
using System.Xml.XPath;
using Shared.Dynamics;
using System.ComponentModel;

namespace Shared.Controls
{
	public class CheckAnswerControl : System.Windows.Forms.UserControl, IPropertyChild
	{
		#region Class level declarations

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox gbValue;
		private System.Windows.Forms.RadioButton rbOption;
		private System.Windows.Forms.RadioButton rbValue;
		private System.Windows.Forms.ComboBox cboCheckType;
		private System.Windows.Forms.ComboBox cboOptions;
		private System.Windows.Forms.TextBox txtFixedAnswer;
		private System.Windows.Forms.GroupBox gbOption;

		/// <summary>
		/// Decides which string layout GetValueToSave writes. It is set by the radio-button
		/// handlers and by PopulateControl.
		/// </summary>
		private CheckType checkType;
		private DynamicContent dynamicContent;

		private string propertyName;
		public string PropertyName
		{
			get { return propertyName; }
			set { propertyName = value; }
		}

		private System.Windows.Forms.Label label4;
		private AdTreeCombo cboQuestions;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		public enum CheckType
		{
			Value,
			Option
		}

		/// <summary>
		/// Makes sure the question list is generated only on the first PopulateControl call.
		/// </summary>
		private bool loaded = false;

		/// <summary>
		/// The comparison labels shown in cboCheckType. The selected label is saved as text, so
		/// loading restores it by matching cboCheckType.Text.
		/// </summary>
		private string[] values = new string[] {	"Answer equals",
												"Answer contains",
												"Answer is greater than",
												"Answer is greater or equal to",
												"Answer is less than",
												"Answer is less than or equal to",
											   };
        #region Public

        #region Constructor, Destructor

		public CheckAnswerControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			dynamicContent = new DynamicContent();

			// A new panel starts in Value mode. The handlers are not wired yet, so nothing is
			// saved here.
			rbValue.Checked = gbValue.Enabled = true;
			rbOption.Checked = gbOption.Enabled = false;

			this.cboCheckType.DataSource = values;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}


		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gbValue = new System.Windows.Forms.GroupBox();
			this.txtFixedAnswer = new System.Windows.Forms.TextBox();
			this.cboCheckType = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.gbOption = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cboOptions = new System.Windows.Forms.ComboBox();
			this.rbOption = new System.Windows.Forms.RadioButton();
			this.rbValue = new System.Windows.Forms.RadioButton();
			this.cboQuestions = new AdTreeCombo();
			this.label4 = new System.Windows.Forms.Label();
			this.gbValue.SuspendLayout();
			this.gbOption.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbValue
			// 
			this.gbValue.Controls.Add(this.txtFixedAnswer);
			this.gbValue.Controls.Add(this.cboCheckType);
			this.gbValue.Controls.Add(this.label2);
			this.gbValue.Controls.Add(this.label1);
			this.gbValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.gbValue.Location = new System.Drawing.Point(0, 40);
			this.gbValue.Name = "gbValue";
			this.gbValue.Size = new System.Drawing.Size(280, 80);
			this.gbValue.TabIndex = 0;
			this.gbValue.TabStop = false;
			this.gbValue.Text = "   Check against value";
			// 
			// txtFixedAnswer
			// 
			this.txtFixedAnswer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.txtFixedAnswer.Location = new System.Drawing.Point(120, 48);
			this.txtFixedAnswer.Name = "txtFixedAnswer";
			this.txtFixedAnswer.Size = new System.Drawing.Size(152, 20);
			this.txtFixedAnswer.TabIndex = 3;
			this.txtFixedAnswer.Text = "";
			// 
			// cboCheckType
			// 
			this.cboCheckType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboCheckType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.cboCheckType.Location = new System.Drawing.Point(120, 16);
			this.cboCheckType.Name = "cboCheckType";
			this.cboCheckType.Size = new System.Drawing.Size(152, 21);
			this.cboCheckType.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 20);
			this.label2.TabIndex = 1;
			this.label2.Text = "Fixed Answer: ";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Check Type: ";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// gbOption
			// 
			this.gbOption.Controls.Add(this.label3);
			this.gbOption.Controls.Add(this.cboOptions);
			this.gbOption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.gbOption.Location = new System.Drawing.Point(0, 128);
			this.gbOption.Name = "gbOption";
			this.gbOption.Size = new System.Drawing.Size(280, 56);
			this.gbOption.TabIndex = 0;
			this.gbOption.TabStop = false;
			this.gbOption.Text = "   Check against option";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 20);
			this.label3.TabIndex = 4;
			this.label3.Text = "Option List: ";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cboOptions
			// 
			this.cboOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.cboOptions.Location = new System.Drawing.Point(120, 24);
			this.cboOptions.Name = "cboOptions";
			this.cboOptions.Size = new System.Drawing.Size(152, 21);
			this.cboOptions.TabIndex = 3;
			// 
			// rbOption
			// 
			this.rbOption.Location = new System.Drawing.Point(0, 128);
			this.rbOption.Name = "rbOption";
			this.rbOption.Size = new System.Drawing.Size(15, 15);
			this.rbOption.TabIndex = 0;
			// 
			// rbValue
			// 
			this.rbValue.Location = new System.Drawing.Point(0, 40);
			this.rbValue.Name = "rbValue";
			this.rbValue.Size = new System.Drawing.Size(15, 15);
			this.rbValue.TabIndex = 1;
			// 
			// cboQuestions
			// 
			this.cboQuestions.DynamicContentType = Shared.Dynamics.DynamicContentType.QuestionsWithIndex;
			this.cboQuestions.Location = new System.Drawing.Point(72, 8);
			this.cboQuestions.Name = "cboQuestions";
			this.cboQuestions.Size = new System.Drawing.Size(200, 23);
			this.cboQuestions.TabIndex = 2;
			this.cboQuestions.Text = "adTreeCombo1";
			this.cboQuestions.TreeImageList = null;
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(178)));
			this.label4.Location = new System.Drawing.Point(8, 8);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 20);
			this.label4.TabIndex = 3;
			this.label4.Text = "Question: ";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// CheckAnswerControl
			// 
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cboQuestions);
			this.Controls.Add(this.rbOption);
			this.Controls.Add(this.rbValue);
			this.Controls.Add(this.gbValue);
			this.Controls.Add(this.gbOption);
			this.Name = "CheckAnswerControl";
			this.Size = new System.Drawing.Size(280, 184);
			this.gbValue.ResumeLayout(false);
			this.gbOption.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Enables the value group to match the button's new checked state, then saves.
		/// </summary>
		private void rbValue_CheckedChanged(object sender, System.EventArgs e)
		{
			checkType = CheckType.Value;

			gbValue.Enabled = rbValue.Checked;

			PropertyShared.SaveValue( this);
		}

		private void rbOption_CheckedChanged(object sender, System.EventArgs e)
		{
			checkType = CheckType.Option;

			gbOption.Enabled = rbOption.Checked;

			PropertyShared.SaveValue( this);
		}

		/// <summary>
		/// Must be called after construction, or edits are never saved. Calling it twice would
		/// attach every handler twice.
		/// </summary>
		public void Initialize()
		{
			// wire up events
			rbValue.CheckedChanged += new EventHandler( rbValue_CheckedChanged);
			rbOption.CheckedChanged += new EventHandler(rbOption_CheckedChanged);
			cboCheckType.SelectedIndexChanged += new EventHandler(ValueChanged);
			cboOptions.SelectedIndexChanged += new EventHandler(ValueChanged);
			txtFixedAnswer.TextChanged += new EventHandler(ValueChanged);
			cboQuestions.TreeDropDown.AfterSelect += new TreeViewEventHandler(TreeDropDown_AfterSelect);
		}

		/// <summary>
		/// Example: in Value mode, with question string Q, "Answer equals" selected and "yes"
		/// typed, the result is "Value-Q;Answer equals;yes". In Option mode, with option string O,
		/// the result is "Option-Q;O".
		/// </summary>
		public string GetValueToSave()
		{
			DynamicContentType dType = DynamicContentType.QuestionsWithIndex;
			string questIndex = dynamicContent.GetDynamicContentvalue(dType, cboQuestions, propertyName);

			switch(checkType)
			{
				case(CheckType.Option):
				{
					return checkType.ToString() + "-" + String.Format("{0};{1}",
						questIndex,
						dynamicContent.GetDynamicContentvalue(DynamicContentType.Options, cboOptions, propertyName));
				}
				case(CheckType.Value):
				{
					return checkType.ToString() + "-" + String.Format("{0};{1};{2}",
						questIndex, 
						cboCheckType.Text,
						txtFixedAnswer.Text);
				}
				default:
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Parent.Parent must be an IPropertiesWindow, or the cast throws. A null or empty value
		/// only fills the question list. If Initialize has run, checking a radio button here fires
		/// its handler, which saves again.
		/// </summary>
		public void PopulateControl(object val)
		{
			IPropertiesWindow parentWindow = (IPropertiesWindow)Parent.Parent;
			if (!loaded)
			{
				loaded = true;
				dynamicContent.GenerateDynamicContent( parentWindow, cboQuestions, DynamicContentType.QuestionsWithIndex);
			}

			if( val == null || val.ToString().Length < 1)
				return;

			// retrieve the checkType
			string text = val.ToString();
			// Only the text before the first '-' names the mode, and it is matched without regard
			// to case. Field 0 is always the question.
			checkType = (CheckType)Enum.Parse(typeof(CheckType), text.Substring(0, text.IndexOf("-")), true) ;

			string[] fields = text.Substring(text.IndexOf("-") + 1).Split(';');

			gbOption.Enabled = gbValue.Enabled = false;


			dynamicContent.LoadDynamicContent( fields[0], cboQuestions, DynamicContentType.QuestionsWithIndex);

			switch( checkType)
			{

				case(CheckType.Option):
				{
					rbOption.Checked = gbOption.Enabled = true;
					// The option list is rebuilt before field 1 is selected in it.
					dynamicContent.GenerateDynamicContent( parentWindow, cboOptions, DynamicContentType.Options);
					dynamicContent.LoadDynamicContent( fields[1], cboOptions, DynamicContentType.Options);
					break;
				}
				case(CheckType.Value):
				{
					// cboCheckType is a drop-down list, so setting Text selects the matching
					// label.
					cboCheckType.Text = fields[1];
					// The fixed answer is the last field, so any ';' it holds is kept.
					txtFixedAnswer.Text = String.Join(";", fields, 2, fields.Length - 2);

					rbValue.Checked = gbValue.Enabled = true;
					break;
				}
			}
		}

		private void ValueChanged(object sender, System.EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}

		/// <summary>
		/// Saves after a new question is chosen, then rebuilds cboOptions from the parent window.
		/// </summary>
		private void TreeDropDown_AfterSelect(object sender, TreeViewEventArgs e)
		{
			ValueChanged(null, null);
			IPropertiesWindow parentWindow = (IPropertiesWindow)Parent.Parent;
			dynamicContent.GenerateDynamicContent( parentWindow, cboOptions, DynamicContentType.Options);
		}
    }
    #endregion
}
