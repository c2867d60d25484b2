/*
 * Holds cloud-drawing parameters and stores them as XML under the user's roaming application data
 * folder. The constructor sets defaults first and then reads the file, so stored values can
 * replace them. Save writes the current values back to the same path.
 */
using System;
using System.IO;
using System.Reflection;
using VectorDraw.Geometry;
using WireCAD;
using WireCAD.Drawing;

namespace WireCAD10_1Clouds
{
	[Serializable]
	[Obfuscation(Exclude = true)]
	public class MyPluginSettings : VIZ.Utils.VIZAppConfiguration
	{
		Workspace workSpace = null;

		public MyPluginSettings(Workspace ws) : base(true)
		{
			string saveDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WireCAD\\WireCAD10");
			// Creates the folder when it is missing, so later writes of the settings file have a
			// directory to go into.
			if (!Directory.Exists(saveDir))
				Directory.CreateDirectory(saveDir);
			this.UserSettingsFilePath = Path.Combine(saveDir, "CloudsPluginSettings.xml");
			// The chained assignment sets RDist, CBulge and RBulge all to 1.
			this.RBulge = CBulge = RDist = 1;
			this.CSegCount = ESegCount = 32;
			this.EBulge = 1;
			this.ReadKeysFromConfig(this.UserSettingsFilePath);
		}
		public void Save()
		{
			this.WriteKeysToConfig(this.UserSettingsFilePath);
		}
		public double RBulge { get; set; }
		public double CBulge { get; set; }
		public double RDist { get; set; }
		public int CSegCount { get; set; }
		public double EBulge { get; set; }
		public int ESegCount { get; set; }
		public string UserSettingsFilePath { get; set; }
	}
}
