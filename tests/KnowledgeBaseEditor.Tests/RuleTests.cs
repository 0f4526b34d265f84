/*
 * Unit checks on two parts that need no window: LocalConfiguration's typed reads with fallback
 * defaults and its round trip through a file, and the check box data filter that maps the RPMS
 * strings YES and NO to check states and back.
 */
namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor.Tests {
	using System.IO;
	using System.Windows.Forms;
	using Infragistics.Win;
	using Xunit;

	public class RuleTests {
		[Fact]
		public void SettingsFallBackToDefaultsAndStoreThem() {
			// GetTempFileName creates an empty file, so no setting exists yet; a typed Get with a
			// default returns that default and also stores it, which the string Get on the next
			// line proves by reading "9200".
			LocalConfiguration config = LocalConfiguration.ReadFrom(Path.GetTempFileName());
			Assert.Equal(9200, config.Get("Port", 9200));
			Assert.Equal("9200", config.Get("Port"));
			// Text that does not parse as an int gives back the default on a typed read but stays
			// stored as the raw string.
			config.Put("Port", "not a port");
			Assert.Equal(9200, config.Get("Port", 9200));
			Assert.Equal("not a port", config.Get("Port"));
			config.Put("AutoOpen", "yes");
			// Unlike the int case, text that is not a bool reads as false here, not as the default
			// true.
			Assert.False(config.Get("AutoOpen", true));
			config.Put("AutoOpen", true);
			Assert.True(config.Get("AutoOpen", false));
		}

		[Fact]
		public void SettingsWriteToTheFileTheyWereReadFrom() {
			// GetRandomFileName does not create the file, so ReadFrom starts from a path that does
			// not exist and Write must create it.
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			LocalConfiguration config = LocalConfiguration.ReadFrom(path);
			config.Put("LastEditor", "Periodic Exams");
			config.Write();
			// Each setting is written as a setting element named by its key, with the value as its
			// text.
			Assert.Contains("<setting name=\"LastEditor\">Periodic Exams</setting>", File.ReadAllText(path));
			Assert.Equal("Periodic Exams", LocalConfiguration.ReadFrom(path).Get("LastEditor", ""));
		}

		[Fact]
		public void CheckFilterTurnsYesAndNoIntoTicksAndBack() {
			IEditorDataFilter filter = new InfraCheckEditorDataFiler();
			Assert.Equal(CheckState.Checked, filter.Convert(new EditorDataFilterConvertArgs(ConversionDirection.OwnerToEditor, "YES")));
			Assert.Equal(CheckState.Unchecked, filter.Convert(new EditorDataFilterConvertArgs(ConversionDirection.OwnerToEditor, "NO")));
			// Lower-case "yes" still gives Checked, so the match ignores case.
			Assert.Equal(CheckState.Checked, filter.Convert(new EditorDataFilterConvertArgs(ConversionDirection.OwnerToEditor, "yes")));
			Assert.Equal("YES", filter.Convert(new EditorDataFilterConvertArgs(ConversionDirection.EditorToOwner, CheckState.Checked)));
			Assert.Equal("NO", filter.Convert(new EditorDataFilterConvertArgs(ConversionDirection.EditorToOwner, CheckState.Unchecked)));
			// Indeterminate has no RPMS value and turns into an empty string.
			Assert.Equal("", filter.Convert(new EditorDataFilterConvertArgs(ConversionDirection.EditorToOwner, CheckState.Indeterminate)));
		}
	}
}
