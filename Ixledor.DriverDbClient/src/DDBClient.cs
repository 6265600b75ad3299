/*
 * Gathers a hardware, driver and system snapshot for one network adapter, and sends report text to
 * an Amazon SQS queue. Each static reader on Client uses one source: the registry, the native
 * Wi-Fi API, CPUID, the SoftwareChecks troubleshooter or WMI. Each reader swallows its own
 * exceptions, so a failed source yields null or an empty string instead of throwing.
 * DDB.SendReport takes text built elsewhere from those results, runs it through Zip, finds the
 * queue by name and posts it as one message, unless the UsageData registry value opts out.
 */
using System;
using System.IO;
using System.Text;
using System.Management;
using System.Xml.Serialization;
using System.Diagnostics;
using log4net;
using CookComputing.XmlRpc;
using Amazon;
using Amazon.SQS;
using Amazon.SQS.Model;

using Microsoft.Win32;
using System.IO.Compression;

using Ixledor.Library;
using NativeWifi; //see http://managedwifi.codeplex.com/
using Ixledor.Help.Troubleshooter;
using BuildProps;

namespace Ixledor.DriverDbClient {
	public class Client {		
		/// <summary>
		/// Scans each subkey of the adapter class key and, for the subkey whose NetCfgInstanceId
		/// matches guid, builds a device from DeviceInstanceID, DriverDesc and a capability string.
		/// The loop does not stop at a match, so the last matching subkey wins. The result is null
		/// when nothing matches or the class key cannot be read.
		/// </summary>
		public static device GetDeviceFor( string guid ) {
			device retDevice = null;

			try {
				RegistryKey networkClasses = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}" );
				foreach( string subKeyName in networkClasses.GetSubKeyNames() ) {
					// A subkey that cannot be opened, or whose values are missing or not strings,
					// is skipped and the scan continues.
					try {
						RegistryKey subKey = networkClasses.OpenSubKey( subKeyName );
						string subKeyGuid = (string) subKey.GetValue( "NetCfgInstanceId" );
						if( Comparators.CompareGuidStrings( subKeyGuid, guid ) ) {
							//found it!
							string deviceInstanceID = (string) subKey.GetValue( "DeviceInstanceID" );
							string caps = "";
							bool supports_a_band = false;
							bool supports_bg_band = false;
							bool supports_g_band = false;
							bool supports_n_band = false;
							bool supports_fhss = false;
							bool supports_irbaseband = false;
							bool supports_hosted_network = false;
							
							NativeWifi.WlanClient client = null;
							
							// Failures in the native Wi-Fi calls are swallowed, so the flags keep
							// whatever was set before the failure and the device is still built,
							// possibly with an empty caps string.
							try {
								client = new NativeWifi.WlanClient();
								
								NativeWifi.WlanClient.WlanInterface[] wirelessIfaces = client.Interfaces;
								foreach( NativeWifi.WlanClient.WlanInterface iface in wirelessIfaces ) {
									if( !Comparators.CompareGuidStrings( iface.InterfaceGuid.ToString(), guid ) ) continue;
									NativeWifi.Wlan.WlanInterfaceCapability cap = iface.GetInterfaceCapability();
									// Bounded by both the reported PHY count and the array length,
									// so an oversized count cannot index past the array.
									for( int i=0; i < cap.dwNumberOfSupportedPhys && i < cap.dot11PhyTypes.Length; i++ ) {
										if( cap.dot11PhyTypes[i] == NativeWifi.Wlan.Dot11PhyType.OFDM ) {
											supports_a_band = true;
										}
										if( cap.dot11PhyTypes[i] == NativeWifi.Wlan.Dot11PhyType.HRDSSS || cap.dot11PhyTypes[i] == NativeWifi.Wlan.Dot11PhyType.DSSS ) {
											supports_bg_band = true;
										}
										
										if( cap.dot11PhyTypes[i] == NativeWifi.Wlan.Dot11PhyType.ERP ) {
											supports_g_band = true;
										}
										if( cap.dot11PhyTypes[i] == NativeWifi.Wlan.Dot11PhyType.HT ) {
											supports_n_band = true;
										}
										
										if( cap.dot11PhyTypes[i] == NativeWifi.Wlan.Dot11PhyType.FHSS ) {
											supports_fhss = true;
										}
										if( cap.dot11PhyTypes[i] == NativeWifi.Wlan.Dot11PhyType.IrBaseband ) {
											supports_irbaseband = true;
										}
									}
									
									if( Comparators.CompareGuidStrings( iface.InterfaceGuid.ToString(), guid ) ) {
										if( iface.GetHostedNetworkSupport() ) {
											supports_hosted_network = true;
										}
									}
								}
							}
							catch( Exception ) {
							}
							finally {
								//make 100% SURE to get rid off the resource even if it hasnt yet been gcd
								try {
									client.Dispose();
									client = null;
								}
								catch( Exception ) {
									client = null;
								}
							}
							
							// caps holds one letter per flag in the fixed order a b g n t i h; for
							// example, HRDSSS, ERP and HT PHYs plus hosted network support give
							// "bgnh".
							if( supports_a_band ) {
								caps += "a";
							}
							if( supports_bg_band ) {
								caps += "b";
							}
							if( supports_g_band ) {
								caps += "g";
							}
							if( supports_n_band ) {
								caps += "n";
							}
							if( supports_fhss ) {
								caps += "t";
							}
							if( supports_irbaseband ) {
								caps += "i";
							}
							if( supports_hosted_network ) {
								caps += "h";
							}
							retDevice = new device();
							retDevice.id = deviceInstanceID;
							retDevice.name = (string) subKey.GetValue( "DriverDesc" );
							retDevice.caps = caps;
						}
					}
					catch( Exception ) {
					}
				}			
			}
			catch( Exception ) {
			}

			return retDevice;
		}
		
		/// <summary>
		/// Same registry scan as GetDeviceFor, but builds a driver record; ProviderName fills both
		/// vendor and provider. A missing or unparsable DriverDate throws inside the per-subkey
		/// try, so that subkey yields no driver.
		/// </summary>
		public static driver GetDriverFor( string guid ) {
			driver retDriver = null;

			try {
				RegistryKey networkClasses = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}" );
				foreach( string subKeyName in networkClasses.GetSubKeyNames() ) {
					try {
						RegistryKey subKey = networkClasses.OpenSubKey( subKeyName );
						string subKeyGuid = (string) subKey.GetValue( "NetCfgInstanceId" );
						if( Comparators.CompareGuidStrings( subKeyGuid, guid ) ) {
							//found it!
							string name = (string) subKey.GetValue( "DriverDesc" );
							string vendor = (string) subKey.GetValue( "ProviderName" );
							string provider = (string) subKey.GetValue( "ProviderName" );
							string version = (string) subKey.GetValue( "DriverVersion" );
							//present as dd/mm/yyyy
							DateTime date = DateTime.Parse( (string) subKey.GetValue( "DriverDate" ), System.Globalization.CultureInfo.InvariantCulture );
							retDriver = new driver();
							retDriver.name = name;
							retDriver.vendor = vendor;
							retDriver.provider = provider;
							retDriver.version = version;
							retDriver.date = date.ToString( "dd/MM/yyyy" );
						}
					}
					catch( Exception ) {
					}
				}			
			}
			catch( Exception ) {
			}

			return retDriver;
		}
		
		/// <summary>
		/// Joins a CPU signature with dots: the vendor field, vendor id, family, model, stepping
		/// and 1 or 0 for a 64-bit OS. The vendor variable stays empty, so the signature starts
		/// with a dot. Each CPUID part stays empty unless Cpu.CpuID returns exactly four values.
		/// </summary>
		public static system GetSystem() {
			system s = new system();
			string vendor = "";
			string vendorId = "";
			string steppingHex = "";
			string modelHex = "";
			string familyHex = "";
			bool isAMD = false;
						
			// Leaf 0: element 0 is skipped, and 12 characters come from the bytes of elements 1, 3
			// and 2 in that order, low byte first.
			int[] registers = Cpu.CpuID( 0 );
			if( registers.Length == 4 ) {
				//concat 4 ints, status,[1],[3],[2]
				vendorId += (char) ( registers[1] & 0xff );
				vendorId += (char) ( ( registers[1] & 0xff00 ) >> 8 );
				vendorId += (char) ( ( registers[1] & 0xff0000 ) >> 16 );
				vendorId += (char) ( ( registers[1] & 0xff000000 ) >> 24 );
				
				vendorId += (char) ( registers[3] & 0xff );
				vendorId += (char) ( ( registers[3] & 0xff00 ) >> 8 );
				vendorId += (char) ( ( registers[3] & 0xff0000 ) >> 16 );
				vendorId += (char) ( ( registers[3] & 0xff000000 ) >> 24 );
				
				vendorId += (char) ( registers[2] & 0xff );
				vendorId += (char) ( ( registers[2] & 0xff00 ) >> 8 );
				vendorId += (char) ( ( registers[2] & 0xff0000 ) >> 16 );
				vendorId += (char) ( ( registers[2] & 0xff000000 ) >> 24 );
				
				if( vendorId.Contains( "AMD" ) ) {
					isAMD = true;
				}
			}
			
			// Leaf 1, element 1: stepping is bits 0-3, model 4-7, family 8-11, extended model
			// 16-19 and extended family 20-23.
			registers = Cpu.CpuID( 1 );
			if( registers.Length == 4 ) {
				int family 			= ( registers[1] & 0xf00 ) >> 8;
				int extModel 		= ( registers[1] & 0xf0000 ) >> 16;
				int model 			= ( registers[1] & 0xf0 ) >> 4;
				int extFamily 		= ( registers[1] & 0xf00000 ) >> 20;
				// AMD parts whose base family is not 0xF use the base values alone; all others add
				// the extended fields shifted left by four. For example, family 6, model 0xE and
				// extended model 9 give model "009E" here but "000E" on the AMD path.
				if( isAMD && family != 0xF ) {
					//https://support.amd.com/TechDocs/25481.pdf
					modelHex = string.Format( "{0:X4}", model );
					familyHex = string.Format( "{0:X4}", family );
				}
				else {
					//http://en.wikipedia.org/wiki/CPUID
					modelHex = string.Format( "{0:X4}", model + ( extModel << 4 ) );
					familyHex = string.Format( "{0:X4}", family + ( extFamily << 4 ) );
				}
				
				steppingHex = string.Format( "{0:X1}", registers[1] & 0xf );
			}
			
			string is64bit = OS.Is64BitOperatingSystem ? "1" : "0";
			
			s.mfg = Ixledor.Library.Registry.ReadString( Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation", "Manufacturer" );
			s.model = Ixledor.Library.Registry.ReadString( Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation", "Model" );
			s.cpuid = vendor + "." + vendorId + "." + familyHex + "." + modelHex + "." + steppingHex + "." + is64bit;
			s.os = OS.Version().ToString();
			
			return s;
		}
		
		/// <summary>
		/// Runs the software-conflict check with a callback that appends each reported label's tag
		/// plus a space. It returns whatever was collected, possibly "" if the check throws first.
		/// </summary>
		public static string GetInstalledSoftware() {
			AbstractTShootCheck.AddReportItem report = null;
			SoftwareChecks software = null;
			
			string ret = "";
			
			try {
				if( report == null ) {
					report = new AbstractTShootCheck.AddReportItem( delegate( ReportLabel r ) {
														ret += r.getTag() + " ";
														}
													 );
				}
				software = new SoftwareChecks( report );
				software.CheckSoftwareConflicts( false, "" );
			}
			catch( Exception ) {
			}
			
			return ret;
		}
		
		/// <summary>
		/// Joins each HotFixID from WMI Win32_QuickFixEngineering with a leading space, so a
		/// non-empty result starts with a space. An unreadable hotfix is skipped, and a failed
		/// query returns "".
		/// </summary>
		public static string GetOSPatches() {
			string ret = "";
			
			try {
				ManagementObjectSearcher query = new ManagementObjectSearcher( "SELECT * FROM Win32_QuickFixEngineering" );
				
				ManagementObjectCollection osPatches = query.Get();
				foreach( ManagementObject hotfix in osPatches ) {
					try {
						ret = ret + " " + hotfix["HotFixID"];
					}
					catch( Exception ) {
					}
				}
			}
			catch( Exception ) {
			}
			
			return ret;
		}
	}
	
	public partial class DDB : IDriverDbAPI {
		protected static readonly ILog log = LogManager.GetLogger( typeof(DDB) );
		
		/// <summary>
		/// UTF-8 bytes are deflated, each byte is XORed with 152, and the result is Base64-encoded.
		/// leaveOpen is true so the MemoryStream stays readable after zip.Close() flushes the
		/// compressed data. A reader must Base64-decode, XOR with the same value and then inflate.
		/// </summary>
		private static String Zip( string value ) {
			byte[] inputBytes = new UTF8Encoding().GetBytes( value );
			string output = "";
			 
			using( MemoryStream outputStream = new MemoryStream() ) {
				using( DeflateStream zip = new DeflateStream( outputStream, CompressionMode.Compress, true ) ) {
					//write and close to flush the compression buffers
					zip.Write( inputBytes, 0, inputBytes.Length );
					 
					zip.Close();

					//do our own xor on it, keeps anti-virus from being stupid
					byte[] bytes = new byte[outputStream.Length];
					outputStream.Seek(0, SeekOrigin.Begin );
					outputStream.Read(bytes, 0, (int) outputStream.Length);
					for(int n=0; n<bytes.Length; n++)
						bytes[n] = (byte) (bytes[n] ^ 152);
					output = Convert.ToBase64String(bytes);
				}
			}
			
			return output;
		}
		
		/// <summary>
		/// True only when UsageData under SOFTWARE\Ixledor is exactly "0"; a missing, empty or
		/// other value allows reporting.
		/// </summary>
		private static bool DoNotTrack() {
			string usageData = Ixledor.Library.Registry.ReadString( Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Ixledor", "UsageData" );
			if( !string.IsNullOrEmpty( usageData ) && usageData.Equals( "0" ) ) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns true after a send and also when opted out, and false for an empty name, an
		/// unfound queue or a failed send. Callers that clear on true therefore drop opted-out
		/// records.
		/// </summary>
		public bool SendReport( string queueName, string reportText ) {
			//bail if we should not report
			if( DoNotTrack() ) {
				log.Debug( "not sending because of DoNotTrack" );
				return true;
			}
			
			//find queue url
			if( string.IsNullOrEmpty( queueName ) ) return false;
			AmazonSQS sqs = AWSClientFactory.CreateAmazonSQSClient( "YOUR_AWS_ACCESS_KEY_ID", "YOUR_AWS_SECRET_ACCESS_KEY" );
			String queueUrl = null;
			try{
			  ListQueuesRequest listQueuesRequest = new ListQueuesRequest();
			  ListQueuesResponse listQueuesResponse = sqs.ListQueues(listQueuesRequest);
			  log.Debug("Printing list of Amazon SQS queues.\n");
			  if (listQueuesResponse.IsSetListQueuesResult()) {
			    ListQueuesResult listQueuesResult = listQueuesResponse.ListQueuesResult;
			    // Each URL ending in "/" plus the name is taken, so the last match in the listing
			    // wins; "reports" matches ".../reports" but not ".../myreports".
			    foreach (String urlString in listQueuesResult.QueueUrl) {
			      log.Debug( "  QueueUrl: " + urlString );
			      if( urlString.EndsWith( "/" + queueName ) ) {
			    		queueUrl = urlString;
			      }
			    }
			  }
			}catch(Exception e){
				log.Error( "problem listing queues", e );
			}
			if( string.IsNullOrEmpty( queueUrl ) ) {
				log.Error( "could not find queue url" );
				return false;
			}

			log.Info( "report text:\n" + reportText );
			
			string reportBase64Z = Zip( reportText );
			
			//send message contents
			try {
				SendMessageRequest sendMessageRequest = new SendMessageRequest();
				sendMessageRequest.QueueUrl = queueUrl;
				sendMessageRequest.MessageBody = reportBase64Z;
				sqs.SendMessage( sendMessageRequest );
			}
			catch( Exception e ) {
				// A send failure goes to the console rather than the log and returns false, so the
				// caller keeps its records for a later attempt.
				Console.WriteLine( e );
				return false;
			}
			log.Debug( "sent report" );
			return true;
		}
	}
}
