/*
 * A three-part version number that can be read from and written to a dotted string, compared field
 * by field, or built from the running assembly.
 */
namespace ZentaDex.Settings.Support
{
	public class VigilVersion
	{
		public int Major { get; set; }
		public int Minor { get; set; }
		public int Revision { get; set; }

		/// <summary>
		/// String version of Major and Minor. For example, "13.01.0000"
		/// </summary>
		public string VersionString
		{
			get
			{
				// Pads Minor to two digits and Revision to four; Major 13, Minor 1 and Revision 0
				// give "13.01.0000".
				return $"{Major}.{Minor:00}.{Revision:0000}";
			}
			set
			{
				// A part that is missing or fails to parse keeps its current value, and parts
				// after the third are ignored; "13.x.5" sets Major 13 and Revision 5 only.
				string[] tok = value.Split('.');
				if (tok.Length >= 1)
				{
					if (int.TryParse(tok[0], out int ver0))
					{
						Major = ver0;
					}
				}

				if (tok.Length >= 2)
				{
					if (int.TryParse(tok[1], out int ver1))
					{
						Minor = ver1;
					}
				}

				if (tok.Length >= 3)
				{
					if (int.TryParse(tok[2], out int ver2))
					{
						Revision = ver2;
					}
				}
			}
		}

		public VigilVersion()
		{
		}

		public VigilVersion(string version)
		{
			VersionString = version;
		}

		public int CompareTo(VigilVersion version)
		{
			// Returns the first non-zero comparison, checking Major, then Minor, then Revision.
			if (Major.CompareTo(version.Major) != 0)
				return Major.CompareTo(version.Major);

			if (Minor.CompareTo(version.Minor) != 0)
				return Minor.CompareTo(version.Minor);

			if (Revision.CompareTo(version.Revision) != 0)
				return Revision.CompareTo(version.Revision);

			return 0;
		}

		public int CompareTo(string version)
		{
			VigilVersion version2 = new VigilVersion(version);
			return this.CompareTo(version2);
		}

		public static VigilVersion GetThisAppVersion()
		{
			Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version ?? new Version(0, 0, 0, 0);

			return new VigilVersion()
			{
				Major = version.Major,
				Minor = version.Minor,
				Revision = version.Revision
			};
		}
	}
}
