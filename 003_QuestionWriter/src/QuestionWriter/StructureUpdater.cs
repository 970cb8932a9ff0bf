/*
 * Asks whether a document saved with an older structure may be brought up to date, and if so runs
 * the FileStructureUpdater it was given. The update itself may report false when it removed broken
 * references or the user cancelled a font choice; the document still opens then, with whatever the
 * update changed, so only declining the question stops the opening.
 */
using System;
using System.Windows.Forms;
using Shared;

namespace QuestionWriter
{
	/// <summary>
	/// Confirms and runs the structure update of an older document.
	/// </summary>
	public class StructureUpdater
	{
		private FileStructureUpdater updater;

		public StructureUpdater(FileStructureUpdater updater)
		{
			this.updater = updater;
		}

		/// <summary>
		/// Asks the user, then updates the document's structure.
		/// </summary>
		/// <param name="owner">window that owns the question</param>
		/// <returns>false only when the user declines the update</returns>
		public bool Update(Form owner)
		{
			if(MessageBox.Show(owner,
				"This file was saved by an older version and its structure must be updated before it can be opened.\nUpdate it now?",
				Constants.productName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return false;
			updater.UpdateFileStructure();
			return true;
		}
	}
}
