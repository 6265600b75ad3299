/*
 * Collects telemetry records about start attempts, saves them as XML in the cache directory, and
 * periodically pulls a small remote config and pushes the batch through DDB.SendReport. A lazily
 * created singleton owns one savedReport holding the records, schedule and queue name. Each read
 * or write of it runs under a lock on that object, and saveReportXml rewrites the whole file after
 * each change. Start events run on background threads in the order config check, add record,
 * report check; Report runs the same two checks synchronously.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Net;
using log4net;
using System.Reflection;

using Ixledor.Library;
using NativeWifi;
using BuildProps;

namespace Ixledor.DriverDbClient {	
	[XmlRoot(ElementName="reportList")]
	[Obfuscation( Feature="xml serializable", Exclude=false )]
	public class reportList : List<reportData> { }
	
	/* how we save the report telemetery DDBReportManagerData */
	[Obfuscation( Feature="xml serializable", Exclude=false )]
	public class ixledorstats {
		public ulong secondsSinceStartup;
		public ulong secondsSinceLastSleepWake;
		public uint apStartAttemptsSinceStartup;
		public uint apStartAttemptsLastSleepWake;
	}
	/* how we save the report telemetery DDBReportManagerData */
	[Obfuscation( Feature="xml serializable", Exclude=false )]
	public class reportData {
		/// <summary>
		/// 0 for a successful start; addErrorStart stores the caller's error code here.
		/// </summary>
		public uint resultCode;
		public device dev;			/* wifi hardware */
		public driver drv;			/* wifi driver, what is being tested */
		public system sys;			/* os/mfg/model/ of machine tier, not wifi specific */
		public string swver;		/* version of ixledor used */
        public ixledorstats ixledorstats;	/* ixledor stats on failure, can help suggest */
		public string InstalledSoftware;	/* what we have that may interfere */
		public string OSPatches;	/* windows patches that could inteferw */
		/// <summary>
		/// Used by XmlSerializer when loading; only swver gets a value.
		/// </summary>
		public reportData() {
			this.resultCode = 0;
			this.dev = null;
			this.drv = null;
			this.sys = null;
			this.swver = BuildProps.Props.FullVersionStr;
			this.ixledorstats = null;
			this.InstalledSoftware = "";
			this.OSPatches = "";
		}
		/// <summary>
		/// Snapshots the adapter and machine at construction through the Client readers; dev or drv
		/// may be null and the two strings may be empty.
		/// </summary>
		public reportData( String adapterGuid, ixledorstats stats ) {
			this.resultCode = 0;
			this.dev = Client.GetDeviceFor( adapterGuid );
			this.drv = Client.GetDriverFor( adapterGuid );
			this.sys = Client.GetSystem();
			this.swver = BuildProps.Props.FullVersionStr;
			this.ixledorstats = stats;
			this.InstalledSoftware = Client.GetInstalledSoftware();
			this.OSPatches = Client.GetOSPatches();
		}
	}

	public class DDBReportManager {
		protected static readonly ILog log = LogManager.GetLogger( typeof(DDBReportManager) );

		private static string directory = Library.Directories.Cache;
		private static string file = "ddb.report.xml";
		
		/* self load reports from xml */
		[Obfuscation( Feature="xml serializable", Exclude=false )]
		public class savedReport {
			public reportList reports;
			public DateTime lastReport;
			public int daysBetweenReports;
			public string queueName;
			public DateTime lastUpdatePull;
			public int daysBetweenUpdatePull;
			public string lastVersionWhenUpdateCheck;
			
			/// <summary>
			/// Defaults for a first run or an unreadable file. lastReport is now, so the first push
			/// waits daysBetweenReports days. lastUpdatePull is MinValue and the version is empty,
			/// so the first config check pulls at once.
			/// </summary>
			public savedReport() {
				this.reports = new reportList();
				this.lastReport = DateTime.Now;
				this.daysBetweenReports = 7; 
				this.queueName = "";
				this.lastUpdatePull = DateTime.MinValue;
				this.daysBetweenUpdatePull = 2;
				this.lastVersionWhenUpdateCheck = "";
			}
		}
		
		protected delegate void dummyDelegate();
		private savedReport save;

		//singleton
		private static object _sync = new object();
		private static DDBReportManager _self = null;
		/// <summary>
		/// Created on first use under _sync, so concurrent first callers share one instance and the
		/// file is read once.
		/// </summary>
		private static DDBReportManager Self {
			get {
				lock( _sync ) {
					if( _self == null ) {
						_self = new DDBReportManager();
					}
				}
				return _self;
			}
		}
		
		/// <summary>
		/// A missing file or any read or parse error leaves fresh defaults, so save is never null
		/// afterwards.
		/// </summary>
		private DDBReportManager() {
			StreamReader fileReader = null;
			try {
				string path = directory + @"\" + file;
				if( File.Exists( path ) ) {
					XmlSerializer xs = new XmlSerializer( typeof( savedReport ) );
					fileReader = new StreamReader( path );
					save = (savedReport) xs.Deserialize( fileReader );
				}
				else {
					save = new savedReport();
				}
			}
			catch( Exception e ) {
				log.Error( "problem reading ddb report save file", e );
				save = new savedReport();
			}
			finally {
				try {
					if( fileReader != null ) {
						fileReader.Close();
					}
				}
				catch( Exception ) {
				}
			}
		}

		public static void AddSuccessfulStart( String adapterGuid, ixledorstats stats ) {
			Self.addSuccessfulStart( adapterGuid, stats );
		}

		public static void AddErrorStart( String adapterGuid, uint errorCode, ixledorstats stats ) {
			Self.addErrorStart( adapterGuid, errorCode, stats );
		}
		
		/// <summary>
		/// Returns at once; the work runs on a background thread that does not keep the process
		/// alive. A negative daysBetweenReports disables collection. The snapshot is taken while
		/// the lock is held, so other threads wait on its registry and WMI reads.
		/// </summary>
		private void addSuccessfulStart( String adapterGuid, ixledorstats stats ) {
			(new Thread( new ThreadStart( () => {
			 	/* run asynchronously */
				try {
					/* check config first */
					checkPullConfig( false );
					/* add success record */
					reportData data;
					lock( save ) {			
						if( save.daysBetweenReports >= 0 ) {
							data = new reportData( adapterGuid, stats );
							save.reports.Add( data ); 
							saveReportXml();
						}
					}
					/* then check if should report found issues */
					checkShouldReport( false );
				}
				catch( Exception e ) {
					log.Error( "problem adding success report", e );
				}
			} ) ) {
				IsBackground = true,
				Name = "DDBAddSuccess"
			}).Start();
		}

		/// <summary>
		/// Same flow as addSuccessfulStart, with the error code stored in resultCode.
		/// </summary>
		private void addErrorStart( string adapterGuid, uint errorCode, ixledorstats stats ) {
			(new Thread( new ThreadStart( () => {
			 	/* run asynchronously */
				try {
					/* check config first */
					checkPullConfig( false );
					/* add error data */
					reportData data;
					lock( save ) {			
						if( save.daysBetweenReports >= 0 ) {
							data = new reportData( adapterGuid, stats );
							data.resultCode = errorCode;
							save.reports.Add( data );
							saveReportXml();
						}
					}
					/* then check if should report found issues */
					checkShouldReport( false );
				}
				catch( Exception e ) {
					log.Error( "problem adding error report", e );
				}
			} ) ) {
				IsBackground = true,
				Name = "DDBAddError"
			}).Start();
		}

		/// <summary>
		/// Prunes records from other versions when the running version differs from the last
		/// checked one. It then pulls when the version changed, when forced, when the interval is
		/// 0, or when a positive interval has passed in whole days. A negative interval pulls only
		/// on version change or force. TimeSpan.Days truncates, so 6 days 23 hours counts as 6.
		/// </summary>
		private void checkPullConfig( bool forceConfigPull ) {			
			/* leave early if not supposed to do now */
			
			try {
				//load report config settings	
				lock( save ) {
				log.Debug( "current config" );
				printConfig();
				
				DateTime now = DateTime.Now;
				log.Debug( "it has been " + now.Subtract( save.lastUpdatePull ).Days + " days since last update pull" );

                bool versionChanged = false;
                if( !Props.FullVersionStr.Equals( save.lastVersionWhenUpdateCheck ) ) {
                    versionChanged = true;
                    /* goal is to brush them when upgrading ixledor for the time being */
                    try {
                        // Iterates a copy because removing from the live list would break
                        // enumeration; if pruning fails, all records are cleared.
                        foreach( reportData data in save.reports.ToArray() ) {
                            if( !data.swver.Equals( Props.FullVersionStr ) ) {
                                save.reports.Remove( data );
                            }
                        }
                        saveReportXml();
                    }
                    catch( Exception e ) {
                        log.Error( "problem pruning old reports, clearing all", e );
                        try {
                            save.reports.Clear();
                            saveReportXml();
                        }
                        catch( Exception e2 ) {
                            log.Error( "problem clearing all old reports", e2 );
                        }
                    }
                }
					
				if(
					versionChanged ||
					forceConfigPull ||
					save.daysBetweenUpdatePull == 0 ||
					( save.daysBetweenUpdatePull > 0 &&
					  now.Subtract( save.lastUpdatePull ).Days >= save.daysBetweenUpdatePull
					)
				  ) {
					log.Debug( "will do update pull" );
					
					//pull
					Version v = Props.Version;
					string url = "http://" + Props.reportingSub + "." + Props.baseUrl + "/" + Props.reportingConfigUpdate;
					url += string.Format( "?maj={0}&min={1}&bug={2}&rev={3}", v.Major, v.Minor, v.Build, v.Revision );
					log.Debug( "pulling from " + url );
					Uri configUrl = new Uri( url );
					WebRequest request = HttpWebRequest.Create( configUrl );
					request.Timeout = 15000;
					string line = "";
					using( StreamReader reader = new StreamReader( request.GetResponse().GetResponseStream() ) ) {
						while( !reader.EndOfStream && ( line = reader.ReadLine() ) != null ) {
							// Each line is split at the first pipe only, so
							// "DDB-Report-Frequency|7" sets weekly reports and a value may contain
							// pipes. A known key without a pipe, a non-numeric frequency or a
							// network error jumps to the catch with lastUpdatePull unchanged, so
							// the pull retries next call. Values parsed before the error stay in
							// memory.
							string[] parts = line.Split(@"|".ToCharArray(), 2); 
							switch( parts[0] ) {
							case "DDB-Report-Frequency":
								save.daysBetweenReports = Convert.ToInt32( parts[1].Trim() );
								break;
							case "DDB-Report-Queue":
								save.queueName = parts[1].Trim();
								break;
							case "DDB-Config-Frequency":
								save.daysBetweenUpdatePull = Convert.ToInt32( parts[1].Trim() );
								break;
							default:
								if( !string.IsNullOrEmpty( line ) ) {
									log.Error( "unknown line in ddb reporting config : '" + line + "'" );
								}
								break;
							}
						}
					}
					request.GetResponse().Close();
					
                    // Set only after a complete read, marking this version as checked and
                    // restarting the pull interval.
                    save.lastVersionWhenUpdateCheck = Props.FullVersionStr;     
					save.lastUpdatePull = now;
					
					saveReportXml();
					
					log.Debug( "loaded new config" );
					printConfig();
					}
				}
			}
			catch( Exception e ) {
				log.Error( "problem updating config", e );
			}
		}
		
		/// <summary>
		/// Pushes all records as one XML document when forced, when daysBetweenReports is 0, or
		/// when a positive interval has passed in whole days; a negative value pushes only when
		/// forced. With no records nothing happens and lastReport stays put, so the next call
		/// checks again.
		/// </summary>
		private void checkShouldReport( bool forceReportPush ) {
			try {
			lock( save ) {
				DateTime now = DateTime.Now;
				log.Debug( "it has been " + now.Subtract( save.lastReport ).Days + " days since last report" );
				if( forceReportPush ||
				    save.daysBetweenReports == 0 ||
				    ( save.daysBetweenReports > 0 &&
				      now.Subtract( save.lastReport ).Days >= save.daysBetweenReports
				      )
				  )
				    {
					//do send report
					log.Debug( "will do report" );
					
					if( save.reports.Count > 0 ) {
						//generate XML
						var serializer = new XmlSerializer( typeof(reportList) );
						var xmlns = new XmlSerializerNamespaces();
						xmlns.Add( "", "" ); // gets rid off xmlns header
						var buffer = new StringWriter();
						// With no declaration and no namespace attributes, the body is just the
						// reportList element.
						var writer = XmlWriter.Create( buffer, new XmlWriterSettings() { OmitXmlDeclaration = true } );
						serializer.Serialize( writer, save.reports, xmlns );
						
						DDB proxy = new DDB();
						// Records are cleared and lastReport is set only when SendReport returns
						// true; on false they wait for the next attempt.
						if( proxy.SendReport( save.queueName, buffer.ToString() ) ) {
							log.Debug( "report send routine complete, clearing" );
							//sort of an assumption we were to recieve queued up messages by the time we return
							save.reports.Clear();
							save.lastReport = now;
							saveReportXml();
						}
					}
				}			
			}
			}
			catch( Exception e ) {
				log.Error( "problem determining if should report", e );
			}
		}
		
		private void printConfig() {
			try {
			lock( save ) {
			log.Debug( "daysBetweenReports=" + save.daysBetweenReports );
			log.Debug( "daysBetweenUpdatePull=" + save.daysBetweenUpdatePull );
			log.Debug( "queueName=" + save.queueName );
			log.Debug( "lastReport=" + save.lastReport.ToShortDateString() );
			log.Debug( "lastUpdatePull=" + save.lastUpdatePull.ToShortDateString() );
			}
			}
			catch( Exception ) {
			}
		}
		
		/// <summary>
		/// Overwrites the file from save, creating the cache directory first; errors are logged and
		/// the in-memory state is kept. This lock nests inside callers' locks on the same object,
		/// which Monitor allows on one thread.
		/// </summary>
		private void saveReportXml() {
			StreamWriter fileWriter = null;
			try {
				lock( save ) {
				if( !Directory.Exists( directory ) ) {
					Directory.CreateDirectory( directory );
				}
				XmlSerializer xs = new XmlSerializer( typeof( savedReport ) );
				fileWriter = new StreamWriter( directory + @"\" + file );
				xs.Serialize( fileWriter, save );
				}
			}
			catch( Exception e ) {
				log.Error( "problem saving report xml", e );
			}
			finally {
				try {
					if( fileWriter != null ) {
						fileWriter.Close();
					}
				}
				catch( Exception ) {
				}
			}
		}

		/// <summary>
		/// Runs on the caller's thread with the config check first, so a freshly pulled queue name
		/// and frequency apply to this push.
		/// </summary>
		public static void Report( bool forceConfigPull, bool forceReportPush ) {
			Self.checkPullConfig( forceConfigPull );
			Self.checkShouldReport( forceReportPush );
		}
	}
}
