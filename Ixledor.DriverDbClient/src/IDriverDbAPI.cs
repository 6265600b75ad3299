/*
 * An XML-RPC contract in which each attribute binds a method to a remote ddb_api name; every call
 * takes a client key, and some also send the device record.
 */
using CookComputing.XmlRpc;

namespace Ixledor.DriverDbClient {
	public interface IDriverDbAPI {
		[XmlRpcMethod( "ddb_api.get_best_driver" )]
		dddata GetBestDriver(string client_key, device dev);

		[XmlRpcMethod( "ddb_api.get_alt_driver" )]
		dddata GetAltDriver( string client_key, device dev, int link );
		
		[XmlRpcMethod( "ddb_api.get_current_quality" )]
		int GetCurrentQuality( string client_key );
		
		[XmlRpcMethod( "ddb_api.get_report_new_settings" )]
		string GetReportNewSettings( string client_key, device dev );

    }
}
