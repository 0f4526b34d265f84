/*
 * Loads and saves the base Configuration through a file. Read stores the path and loads from it,
 * and Write later overwrites that same stored path. Read must run before Write, or Write has no
 * path to use.
 */
using System;
using System.IO;

namespace IndianHealthService.WellChildModule.KnowledgeBaseEditor
{
	public class LocalConfiguration : Configuration
	{
		private String m_filePath;

		public LocalConfiguration()
		{
		}

		public void Read(string aFileName)
		{
			FileStream stream = null;
			try
			{
				// The path is stored before the file is opened, so Write targets it even if
				// loading fails.
				m_filePath = aFileName;

				stream = new FileStream(m_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				Load(stream);
			}
			catch (Exception exception)
			{
				// Read failures are only printed, so ReadFrom still returns a configuration
				// object.
				Console.WriteLine(exception.ToString());
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		public override void Write()
		{
			FileStream stream = null;
			try
			{
				// FileMode.Create replaces any existing file. Unlike in Read, exceptions here
				// reach the caller.
				stream = new FileStream(m_filePath, FileMode.Create, FileAccess.Write, FileShare.Read);
				Save(stream);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		#region Public Methods

		public static LocalConfiguration ReadFromApplicationData(string aPath)
		{
			// A path such as "App\config.xml" is joined under the machine-wide application data
			// folder with a backslash.
			return ReadFrom(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\" + aPath);
		}

		public static LocalConfiguration ReadFrom(string aPath)
		{
			LocalConfiguration configuration = new LocalConfiguration();
			configuration.Read(aPath);
			return configuration;
		}
		#endregion
	}
}
