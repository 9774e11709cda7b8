/*
 * Wraps one SharpSvn client bound to a repository URL and credentials, exposing import, commit,
 * add, revision-property and working-copy lookups as thin calls. Connect is the only way to build
 * an instance, and every later call reuses the same client and credentials.
 */
using System;
using System.Net;
using SharpSvn;

namespace Vss2Svn.Classes.SVN {
  public class SvnDatabase {
    private SvnClient _client = new SvnClient();

    private Uri _svnUrl;
    public static SvnDatabase Connect( string url, string userName, string password ) {
      return new SvnDatabase( url, userName, password );
    }

    private SvnDatabase( string url, string userName, string password ) {
      // A trailing slash is appended when absent, so a URL ending in repo and one ending in repo/
      // give the same base Uri.
      _svnUrl = new Uri( url.EndsWith( @"/" ) ? url : url + @"/" );

      // Clearing first drops any previously registered authentication handlers, so the supplied
      // name and password are the credentials used.
      _client.Authentication.Clear();
      _client.Authentication.DefaultCredentials = new NetworkCredential( userName, password );
    }

    public SvnCommitResult ImportFolder( string path, string logMessage ) {
      SvnCommitResult commitResult;
      // Import and Commit return null instead of a result when the client call reports false.
      return _client.Import( path, _svnUrl, new SvnImportArgs() { Depth = SvnDepth.Infinity, LogMessage = logMessage }, out commitResult ) ? commitResult : null;
    }
    public SvnCommitResult Commit( string[] fileNames, string logMessage ) {
      SvnCommitResult commitResult;
      // Depth Empty commits only the listed paths, not the children of a listed folder.
      return _client.Commit( fileNames, new SvnCommitArgs() { Depth = SvnDepth.Empty, LogMessage = logMessage }, out commitResult ) ? commitResult : null;
    }
    public void AddFile( string fileName ) {
      _client.Add( fileName );
    }
    public void SetRevisionProperty( Uri svnTarget, long revision, string propertyName, string propertyValue ) {
      _client.SetRevisionProperty( svnTarget, new SvnRevision( revision ), propertyName, propertyValue );
    }
    public Uri GetUri( string localFile ) {
      return _client.GetUriFromWorkingCopy( localFile );
    }
  }
}
