/*
 * Field-only records written and read by XmlSerializer under their public field names. device,
 * driver and system describe an adapter and machine, and dddata pairs a driver with a rating,
 * link, url and note as returned by IDriverDbAPI.
 */
using System.Management;
using System.Xml.Serialization;
using System.Reflection;
using log4net;

using Microsoft.Win32;

using Ixledor.Library;

namespace Ixledor.DriverDbClient {
	[Obfuscation( Feature="xml serializable", Exclude=false )]
	public class device {
		public string id;
		public string name;
		public string caps;
	}
	
	[Obfuscation( Feature="xml serializable", Exclude=false )]
	public class driver {
		public string name;
		public string vendor;
		public string provider;
		public string version;
		public string date;
	}
	
	[Obfuscation( Feature="xml serializable", Exclude=false )]
	public class system {
		public string mfg;
		public string model;
		public string cpuid;
		public string os;
	}

	[Obfuscation( Feature="xml serializable", Exclude=false )]
	public class dddata {
		public int rating;
		public int link;
		public driver driver;
		public string url;
		public string note;
	}
}
