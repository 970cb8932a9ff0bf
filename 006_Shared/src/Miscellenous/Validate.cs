/*
 * Static text-input helpers: two KeyPress filters that either pass a key or suppress it through
 * e.Handled, and a routine that capitalizes each space-separated word.
 */
using System;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Shared.Miscellenous
{
	/// <summary>
	/// Summary description for Validate.
	/// </summary>
	public class Validate
	{
		#region Methods

		public static void ValidateAsNumber(System.Windows.Forms.KeyPressEventArgs e)
		{
			int charCode = System.Convert.ToInt32(e.KeyChar);
			
			// Allows the digits '0' to '9', backspace (8) and space (32).
			if ((charCode >= 48 && charCode<=57) || charCode == 8 || charCode==32) 
			{
				e.Handled = false;
			}
			else
			{
				e.Handled = true;
			}
		}


		public static void ValidateAsLetter(System.Windows.Forms.KeyPressEventArgs e)
		{
			
			int charCode = System.Convert.ToInt32(e.KeyChar);

			// Allows every code above '9' (letters as well as symbols such as ':' and '@'), plus
			// backspace and space.
			if (charCode>57 || charCode == 8 || charCode==32) 
			{
				e.Handled = false;
			}
			else
			{
				e.Handled = true;
			}
		}
		/// <summary>
		/// Capitalizes the first letter of the string
		/// </summary>
		/// <param name="oldString"></param>
		/// <returns></returns>
		public static string ProperCasing(string oldString)
		{
			// For example, "hELLO  world" becomes "Hello  World": the empty part between the two
			// spaces adds back one space.
			oldString=oldString.ToLower();
			string newString="";
			char[] delimiter=new char[]{' '};
			string[] parts=oldString.Split(delimiter);
			foreach(string word in parts)
			{
				if(word.Length==0)
				{
					newString+=' ';
					continue;
				}
				newString+=Char.ToUpper(word[0]);
				newString+=word.Substring(1,word.Length-1)+' ';
			}
			// Drops the trailing space. An empty input yields an empty string.
			return newString.Substring(0, newString.Length - 1);
		}
		#endregion
	}
}
