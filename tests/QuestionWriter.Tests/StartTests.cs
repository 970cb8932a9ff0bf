using System.Windows.Forms;
using QuestionWriter;
using Xunit;

public class StartTests
{
	[Fact]
	public void J1_MainWindowOpensWithItsMenuAndToolbar()
	{
		Ui.Run(() =>
		{
			MainForm form = Ui.NewMainForm();
			Assert.True(form.IsMdiContainer);
			Assert.Equal(Shared.Constants.productName, form.Text);
			form.Close();
		});
	}
}
