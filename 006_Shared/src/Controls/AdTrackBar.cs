/*
 * Slider for an integer property whose range comes from the Tag row's arguments. It saves its
 * position as decimal text whenever the user scrolls it.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;


namespace Shared.Controls
{
	public class AdTrackBar : TrackBar, IPropertyChild
	{
		private string propertyName;

		public string PropertyName
		{
			get
			{
				return propertyName;
			}
			set
			{
				propertyName = value;
			}
		}

		public AdTrackBar() : base()
		{}

		public void Initialize()
		{
			Width = Constants.tbWidth;
			Height = Constants.ctrHeight;
			Scroll += new System.EventHandler(AdTrackBar_Scroll);
		}

		public string GetValueToSave()
		{
			return this.Value.ToString();
		}
		
		public void PrePopulate()
		{
			string [] args = ((System.Data.DataRow) Tag)["Arguments"].ToString().Split(';');
			if (args.Length >= 2)
			{
				this.Minimum = int.Parse(args[0]);
				this.Maximum = int.Parse(args[1]);
				// Arguments "0;100" give ticks and small steps of 10 and large steps of 20.
				// Integer division makes the first two 0 when Maximum is below 10, and the large
				// step 0 when Maximum is below 5.
				this.SmallChange = this.TickFrequency = this.Maximum/10;
				this.LargeChange = this.Maximum/5;
			}
		}
		
		public void PopulateControl(object val)
		{
			PrePopulate();
			// val must be integer text inside Minimum..Maximum, or parsing or the Value setter
			// throws.
			Value = int.Parse(val.ToString());
		}

		private void InitializeComponent() {

			((ISupportInitialize)(this)).BeginInit();

			((ISupportInitialize)(this)).EndInit();
		}

		private void AdTrackBar_Scroll(object sender, System.EventArgs e)
		{
			PropertyShared.SaveValue(this);
		}
	}
}
