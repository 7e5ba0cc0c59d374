/*
 * Checks a remote host for a newer build of the installed application and, if one exists,
 * downloads a zip, stops the running application, extracts the zip over the install directory,
 * records the new version in the registry and relaunches the application. Main reads the install
 * path and version from the registry and builds the base address from the "host" entry of the
 * "hostSection" config section. All remaining work runs inside a continuation on the version
 * request. With the "patchUpdater" argument it instead kills the application and restarts it
 * elevated.
 */
using log4net;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Net.Http;
using System.Net;

namespace DiningManagerLgUpdater {
	class Program {
		private static ILog log = LogManager.GetLogger(typeof(Program).Name);

		private static readonly string PATCH_FILE_NAME = "DiningManagerLg.zip";
		private static readonly string VERSION_FILE_NAME = "version.txt";
		private static readonly string REG_KEY = "Software\\DiningManager\\DiningManagerLg";

		/// <summary>
		/// Opened read-only when the type initializes and disposed by the using block in Main; the
		/// install step reopens the key writable and reassigns this field.
		/// </summary>
		private static RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_KEY);
		/// <summary>
		/// Starts at 0.0.0 and is replaced by the version parsed from the server response.
		/// </summary>
		private static Version distVersion = new Version(0, 0, 0);

		private static WebClient downloadClient = new WebClient();

		static void Main( string[] args ) {
			// The "patchUpdater" argument skips the version check entirely.
			if( args.Length != 0 && args[ 0 ] == "patchUpdater" ) {
				PatchDiningManagerLg();
				Environment.Exit( 0 );
			}else {
				Version installedVersion = new Version( 0, 0, 0 );
				string installedExe = "";
				string registryVersion = "0.0.0";

				// If the key is absent, the defaults remain and the check proceeds; if the key
				// exists but has no "Installed" value, the process exits with code 0.
				try {
					using( key ) {						
						if( key != null ) {
							object installedObj = key.GetValue( "Installed" );
							if( installedObj != null ) {
								installedExe = (string) installedObj;
							}else {
								Environment.Exit( 0 );
							}
							object versionObj = key.GetValue( "Version" );
							if( versionObj != null ) {
								registryVersion = (string) versionObj;
							}
						}
					}

					NameValueCollection diningManagerLgSection = ConfigurationManager.GetSection("hostSection") as NameValueCollection;
					String host = diningManagerLgSection.Get("host");

					var distHttpClient = new HttpClient() { BaseAddress = new Uri("http://" + host + "/dist/lgu/") };

					var versionRequest = new HttpRequestMessage( HttpMethod.Get, VERSION_FILE_NAME );
					try {
						// The continuation is itself async, so ContinueWith yields a task of a
						// task: .Result gets the inner task and Wait blocks Main until the body
						// finishes or throws, surfacing failures as an AggregateException to the
						// catch below.
						distHttpClient.SendAsync( versionRequest ).ContinueWith(( async ( responseTask ) => {
							var versionResponse = responseTask.Result;
							if( versionResponse.StatusCode != HttpStatusCode.OK ) {
								log.Info("http error : "+ versionResponse.StatusCode.ToString());
								Environment.Exit(-1);
							}

							// The response body must parse as a version such as "1.2.3"; any other
							// text makes the constructor throw.
							distVersion = new Version( await versionResponse.Content.ReadAsStringAsync() );
							Console.WriteLine( "version:{0}", distVersion );
							installedVersion = new Version( registryVersion );

							// Example: a server version of 1.2.3 against a registry value of 1.2.3
							// exits with 0, while a server version of 1.3.0 goes on to install.
							if( distVersion <= installedVersion ) {
								log.Info( "Version is lastest" );
								Environment.Exit( 0 );
							}

							Uri uri = new Uri( "http://" + host + "/dist/lgu/" );
							String patchDirName = Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) + Path.DirectorySeparatorChar + "DiningManagerLg\\patch";
							String patchFileFullPath = patchDirName + Path.DirectorySeparatorChar + PATCH_FILE_NAME;

							if( !Directory.Exists( patchDirName ) ) {
								Directory.CreateDirectory( patchDirName );
							}
							downloadClient.DownloadFile( new Uri( uri.ToString() + PATCH_FILE_NAME ), patchFileFullPath ) ;

							// The application is stopped before extraction so its files can be
							// overwritten.
							KillDiningManagerLg();

							// The registry value may hold a quoted path; the quotes are stripped
							// before taking its directory, which becomes the extraction root.
							string maruDirName = Path.GetDirectoryName( installedExe.Replace( "\"", "" ) );

							ZipArchive archive = ZipFile.OpenRead( patchFileFullPath );
							foreach( ZipArchiveEntry file in archive.Entries ) {
								var completeFileName = Path.Combine( maruDirName, file.FullName );
								// Entries ending in "/" are directory entries, so they are created
								// and skipped; file entries overwrite any existing file.
								if( file.FullName.EndsWith( "/" ) ) {
									if( !Directory.Exists( Path.Combine( maruDirName, file.FullName ) ) ) {
										Directory.CreateDirectory( Path.Combine( maruDirName, file.FullName ) );
									}
									continue;
								}
								file.ExtractToFile( completeFileName, true );
							}

							log.InfoFormat( "Version:{0} installed successfully...", distVersion.ToString( 3 ) );

							key = Registry.LocalMachine.OpenSubKey( REG_KEY, true );
							// The Version object is stored as its string form.
							key.SetValue( "Version", distVersion );
							key.Close();

							StartDiningManagerLg();
							Environment.Exit( 0 );
						} ) ).Result.Wait();
					}catch( Exception ex ){
						log.Info("Error ocurred in installing");
						log.Info(ex.StackTrace);
						Environment.Exit(-1);
					}
					
				}catch( Exception ex ) {
					log.Info( "Error ocurred in reading registry" );
					log.Info( ex.StackTrace );
					Environment.Exit( -1 );
				}
			}

			Application.Run();

		}

		/// <summary>
		/// Reads the version from the assembly manifest of the file at assemblyPath.
		/// </summary>
		private static Version GetVersion( string assemblyPath ) {
			AssemblyName asmblyName = AssemblyName.GetAssemblyName( assemblyPath );
			Version asmblyVersion = asmblyName.Version;
			return asmblyVersion;
		}

		/// <summary>
		/// Runs in "patchUpdater" mode: stops the application, then relaunches it with elevation.
		/// </summary>
		private static void PatchDiningManagerLg() {
			KillDiningManagerLg();
			StartDiningManagerLgByAdmin();
		}

		private static void StartDiningManagerLg() {
			RegistryKey key = Registry.LocalMachine.OpenSubKey( REG_KEY );
			object installedObj = key.GetValue( "Installed" );
			if( installedObj != null ) {
				string installedExe = ((string) installedObj).Replace( "\"", "" );
				Process myProcess = new Process();

				myProcess.StartInfo.FileName = installedExe;
				// The relaunched application receives "skipupdate" as its argument.
				myProcess.StartInfo.Arguments = "skipupdate";
				myProcess.Start();
			}
		}

		private static void StartDiningManagerLgByAdmin() {
			RegistryKey key = Registry.LocalMachine.OpenSubKey( REG_KEY );
			object installedObj = key.GetValue( "Installed" );
			if( installedObj != null ) {
				string installedExe = ((string) installedObj).Replace( "\"", "" );
				ProcessStartInfo processInfo = new ProcessStartInfo( installedExe );
				processInfo.UseShellExecute = true;
				processInfo.Arguments = "patchUpdater";
				// The "runas" verb together with UseShellExecute asks Windows to start the process
				// elevated.
				processInfo.Verb = "runas";
				Process.Start( processInfo );
			}
		}

		private static void KillDiningManagerLg() {
			bool processFind = true;

			// Loops until no process named "DiningManagerLg" remains, running taskkill /F on each
			// pass and sleeping one second between checks; taskkill failures are swallowed, so the
			// method only returns once no matching process is found.
			while( processFind ) {
				if( Process.GetProcessesByName( "DiningManagerLg" ).Length == 0 ) {
					processFind = false;
				} else {
					try {
						Process process = new Process();
						string taskkillPath = @"taskkill";

						process.StartInfo.FileName = taskkillPath;
						process.StartInfo.Arguments = "/F /IM DiningManagerLg.exe";
						process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
						process.Start();
						process.WaitForExit();

					} catch( Exception ) {
					}
					Thread.Sleep( 1000 );
				}
			}
		}
	}
}
