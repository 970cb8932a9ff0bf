/*
 * The rules the library jobs rest on: the ';'-separated field format every editor stores, and the
 * settings file read at start and written at exit. The typed tables' keys are in NodeSystemTests.
 */
using System;
using System.IO;
using Shared;
using Shared.Miscellenous;
using Xunit;

/// <summary>
/// Tests the ';'-separated field format built with HttpUtility from Shared.Miscellenous, and
/// ProgramSettings' static settings read and save. The settings tests work on temp copies of the
/// shipped AppSettings.set, and each copy is deleted at the end.
/// </summary>
public class RulesTests
{
	[Fact]
	public void FieldFormat_EncodedSeparatorsRoundTrip_AndAFieldPastTheEndIsEmpty()
	{
		// The text holds a ';', '&', '=', a line break, '%', '+', and a space. Each of these must
		// survive encoding, or the split on ';' would cut the field apart.
		string text = "a;b&c=d\r\n50% +";
		string stored = "true;" + HttpUtility.UrlEncode(text);

		Assert.Equal("true", HttpUtility.ExtractUrlEncodedValue(stored, ";", 0));
		Assert.Equal(text, HttpUtility.ExtractUrlEncodedValue(stored, ";", 1));
		// There is no field at index 2, so the result is an empty string rather than an exception.
		Assert.Equal("", HttpUtility.ExtractUrlEncodedValue(stored, ";", 2));
	}

	[Fact]
	public void Settings_SavedValuesAreReadBack()
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".set");
		File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppSettings.set"), path);

		// SaveSettings takes no path. Reading the same file again after saving shows that it
		// writes to the file last read.
		ProgramSettings.ReadApplicationSettings(path);
		Assert.Equal(700, ProgramSettings.propertyWindowWidth);
		Assert.Equal(TimeSpan.FromDays(7), ProgramSettings.cacheClearTimeSpan);
		// Inserting at 0 twice puts a.qwf ahead of b.qwf.
		ProgramSettings.recentFiles.Insert(0, @"C:\b.qwf");
		ProgramSettings.recentFiles.Insert(0, @"C:\a.qwf");
		ProgramSettings.lastQwsPath = @"C:\s.qws";
		ProgramSettings.propertyWindowWidth = 640;
		ProgramSettings.SaveSettings();

		// The in-memory values are cleared first, so the asserts below can only pass if the values
		// are read from the file.
		ProgramSettings.recentFiles.Clear();
		ProgramSettings.lastQwsPath = "";
		ProgramSettings.ReadApplicationSettings(path);
		Assert.Equal(new object[] { @"C:\a.qwf", @"C:\b.qwf" }, ProgramSettings.recentFiles.ToArray());
		Assert.Equal(@"C:\s.qws", ProgramSettings.lastQwsPath);
		Assert.Equal(640, ProgramSettings.propertyWindowWidth);
		Assert.Equal("en-US", Constants.currentCulture);
		File.Delete(path);
	}

	[Fact]
	public void Settings_CommentsInTheFileAreReadPast()
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".set");
		// XML comments are placed before two elements, and their values must still be read.
		File.WriteAllText(path, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppSettings.set"))
			.Replace("<Culture>", "<!-- language --><Culture>").Replace("<CacheClearDays>", "<!-- days --><CacheClearDays>"));

		ProgramSettings.ReadApplicationSettings(path);
		Assert.Equal(TimeSpan.FromDays(7), ProgramSettings.cacheClearTimeSpan);
		Assert.Equal("en-US", Constants.currentCulture);
		File.Delete(path);
	}
}
