// Replacement for the SharpSvn client library, whose Windows-only mixed-mode build cannot run here.
// It holds only what the converter calls and hands each call to the Subversion command line client
// (svn, which must be on PATH). A failing svn surfaces as an exception carrying svn's message.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace SharpSvn {
  public enum SvnDepth {
    Empty,
    Infinity
  }

  public class SvnCommitArgs {
    public SvnDepth Depth { get; set; }
    public string LogMessage { get; set; }
  }

  public class SvnImportArgs : SvnCommitArgs {
  }

  public class SvnCommitResult {
    public long Revision { get; internal set; }
  }

  public class SvnRevision {
    internal readonly long Number;

    public SvnRevision( long revision ) {
      Number = revision;
    }
  }

  public static class SvnPropertyNames {
    public const string SvnAuthor = "svn:author";
    public const string SvnDate = "svn:date";
  }

  public class SvnAuthentication {
    public NetworkCredential DefaultCredentials { get; set; }

    public void Clear() {
      DefaultCredentials = null;
    }
  }

  public class SvnClient {
    private readonly SvnAuthentication _authentication = new SvnAuthentication();

    public SvnAuthentication Authentication {
      get { return _authentication; }
    }

    /// <summary>
    /// Imports the folder to the target, then checks the target out over it, so the folder becomes
    /// its working copy.
    /// </summary>
    public bool Import( string path, Uri target, SvnImportArgs args, out SvnCommitResult result ) {
      result = ToCommitResult( RunWithFile( args.LogMessage, "import", "--depth", Depth( args.Depth ), Quote( path ), Quote( target.AbsoluteUri ) ) );
      Run( "checkout", "--force", Quote( target.AbsoluteUri ), Quote( path ) );
      return true;
    }
    /// <summary>
    /// Commits the paths, listed in a file so that any number fits; the result is null when nothing
    /// was committed.
    /// </summary>
    public bool Commit( ICollection<string> paths, SvnCommitArgs args, out SvnCommitResult result ) {
      result = ToCommitResult( WithFile( Encoding.Default.GetBytes( String.Join( Environment.NewLine, paths ) ),
        targets => RunWithFile( args.LogMessage, "commit", "--depth", Depth( args.Depth ), "--targets", Quote( targets ) ) ) );
      return true;
    }
    public bool Add( string path ) {
      Run( "add", Quote( path ) );
      return true;
    }
    public bool SetRevisionProperty( Uri target, SvnRevision revision, string propertyName, string value ) {
      RunWithFile( value, "propset", "--revprop", "-r", revision.Number.ToString(), Quote( propertyName ), Quote( target.AbsoluteUri ) );
      return true;
    }
    public Uri GetUriFromWorkingCopy( string path ) {
      return new Uri( Run( "info", "--show-item", "url", Quote( path ) ).Trim() );
    }

    private static string Depth( SvnDepth depth ) {
      return depth.ToString().ToLowerInvariant();
    }
    private static string Quote( string value ) {
      return "\"" + value.Replace( "\"", "\\\"" ) + "\"";
    }
    private static SvnCommitResult ToCommitResult( string output ) {
      var match = Regex.Match( output, @"Committed revision (\d+)\." );
      return match.Success ? new SvnCommitResult() { Revision = long.Parse( match.Groups[ 1 ].Value ) } : null;
    }
    /// <summary>
    /// Runs svn with the text (a log message or property value) handed over in a file, so quotes
    /// and line breaks arrive intact.
    /// </summary>
    private string RunWithFile( string text, params string[] arguments ) {
      return WithFile( Encoding.UTF8.GetBytes( text ?? String.Empty ),
        fileName => Run( arguments.Concat( new[] { "--encoding", "UTF-8", "-F", Quote( fileName ) } ).ToArray() ) );
    }
    /// <summary>
    /// Hands a temporary file holding the content to use, and deletes it afterwards.
    /// </summary>
    private static string WithFile( byte[] content, Func<string, string> use ) {
      var fileName = Path.GetTempFileName();
      try {
        File.WriteAllBytes( fileName, content );
        return use( fileName );
      } finally {
        File.Delete( fileName );
      }
    }
    private string Run( params string[] arguments ) {
      var credentials = _authentication.DefaultCredentials;
      var login = credentials != null && !String.IsNullOrEmpty( credentials.UserName )
        ? String.Format( " --username {0} --password {1} --no-auth-cache", Quote( credentials.UserName ), Quote( credentials.Password ?? String.Empty ) )
        : String.Empty;
      var startInfo = new ProcessStartInfo( "svn", String.Join( " ", arguments ) + " --non-interactive" + login ) {
        UseShellExecute = false,
        CreateNoWindow = true,
        RedirectStandardOutput = true,
        RedirectStandardError = true
      };
      using ( var process = Process.Start( startInfo ) ) {
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        if ( process.ExitCode != 0 )
          throw new InvalidOperationException( error.Result.Trim() );
        return output;
      }
    }
  }
}
