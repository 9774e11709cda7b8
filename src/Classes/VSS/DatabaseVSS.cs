/*
 * Reads a SourceSafe database through its COM automation library and replays file history one
 * change set at a time. LoadFullTree walks the project tree into VssFile objects, each holding its
 * non-label versions in version order and a cursor at the oldest. CommentToCommit groups the
 * versions under every cursor by comment and picks the group with the earliest average date; its
 * Get writes those versions to disk and advances their cursors. Repeated rounds of CommentToCommit
 * and Get step through the history until AnyVersionToCommit turns false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using SourceSafeTypeLib;

namespace Vss2Svn.Classes.VSS {
  public class VssDatabase {
    private readonly string _workingFolder;
    private readonly string _path;
    private readonly string _userName;
    private readonly string _password;

    private readonly List<VssFile> _files = new List<VssFile>();
    private readonly VSSDatabase _database = new VSSDatabaseClass();

    private bool _fullTreeLoaded = false;
    private int _versionCount;

    /// <summary>
    /// Opens the database at once, so the returned instance is connected; the tree stays empty
    /// until LoadFullTree.
    /// </summary>
    public static VssDatabase Connect( string workingFolder, string path, string userName, string password ) {
      var database = new VssDatabase( workingFolder, path, userName, password );
      database.Connect();
      return database;
    }
    private VssDatabase( string workingFolder, string path, string userName, string password ) {
      _path = path;
      _userName = userName;
      _password = password;
      // Trailing backslashes are removed, so C:\Work\ is stored as C:\Work.
      _workingFolder = workingFolder.TrimEnd( '\\' );
    }
    private void Connect() {
      _files.Clear();
      _database.Open( _path, _userName, _password );
    }
    private void DoProcessVssItem( IVSSItem item ) {
      // Files become VssFile entries and add their valid version count to the total; projects
      // recurse, with get_Items(false) leaving out deleted items; other item types are ignored.
      switch ( ( VSSItemType )item.Type ) {
        case VSSItemType.VSSITEM_FILE:
          var file = new VssFile( item );
          _files.Add( file );
          _versionCount += file.Versions.Count;
          break;
        case VSSItemType.VSSITEM_PROJECT:
          foreach ( IVSSItem vssItem in item.get_Items( false ) )
            DoProcessVssItem( vssItem );
          break;
      }
    }
    public void Clear() {
      _files.Clear();
      _fullTreeLoaded = false;
      _versionCount = 0;
    }
    /// <summary>
    /// Starts from the root project and sets its LocalSpec to the working folder before the walk,
    /// since each VssFile captures its item's LocalSpec when built; if the root is not found, the
    /// tree stays unloaded.
    /// </summary>
    public void LoadFullTree() {
      Clear();
      var vssItem = _database.get_VSSItem( "$/", false );
      if ( vssItem != null ) {
        vssItem.LocalSpec = _workingFolder;
        DoProcessVssItem( vssItem );
        _fullTreeLoaded = true;
      }
    }
    public string WorkingFolder {
      get { return _workingFolder; }
    }
    public int FilesCount {
      get { return _files.Count; }
    }
    public int VersionCount {
      get { return _versionCount; }
    }
    /// <summary>
    /// Creates one directory per distinct file folder, compared case-insensitively and in sorted
    /// order; the Aggregate only drives the loop and returns the working folder, or null when the
    /// tree is not loaded.
    /// </summary>
    public string CreateDirectoryStructure() {
      return _fullTreeLoaded
        ? _files.Select( n => n.Path ).Distinct( new CaseInsensitiveStringComparer() ).OrderBy( n => n, new CaseInsensitiveStringComparer() ).Aggregate( _workingFolder, ( seed, item ) => {
          Directory.CreateDirectory( item );
          return seed;
        } )
        : null;
    }
    public bool AnyVersionToCommit {
      get { return _fullTreeLoaded && _files.Any( n => n.CurrentVersion != null ); }
    }
    /// <summary>
    /// Valid only while AnyVersionToCommit is true, because First throws when no group exists.
    /// Example: comment "fix" on versions at day 10 and 12 averages 11, beating "init" at day 11.5,
    /// so "fix" is chosen.
    /// </summary>
    public VssCommitComment CommentToCommit {
      get {
        return _fullTreeLoaded
          ? new VssCommitComment(
            _files
            .Select( n => n.CurrentVersion )
            .Where( n => n != null )
            .GroupBy( n => n.VssVersionComment, new CaseInsensitiveStringComparer() )
            .OrderBy( n => n.Average( m => ( new TimeSpan( m.VssVersionDate.Ticks ) ).TotalDays ) )
            .First() )
          : null;
      }
    }
  }

  public class VssFile {
    private readonly IVSSItem _item;
    private readonly string _remoteSpec;
    private readonly string _localSpec;
    private readonly List<VssFileVersion> _versions;

    private int _currentVersionIndex = 0;

    internal VssFile( IVSSItem item ) {
      _item = item;
      _remoteSpec = _item.Spec;
      _localSpec = _item.LocalSpec;
      // Label entries are dropped and the rest sorted by version number ascending, so index 0 is
      // the earliest change.
      _versions = new List<VssFileVersion>(
        from version in item.Versions.OfType<IVSSVersion>()
        where VssFileVersion.IsValid( version )
        select new VssFileVersion( this, version ) into fileVersion
        orderby fileVersion.VssVersionNumber
        select fileVersion );
    }
    public string RemoteSpec {
      get { return _remoteSpec; }
    }
    public string LocalSpec {
      get { return _localSpec; }
    }
    public string Path {
      get { return System.IO.Path.GetDirectoryName( LocalSpec ); }
    }
    public IReadOnlyList<VssFileVersion> Versions {
      get { return _versions; }
    }
    public int CurrentVersionIndex {
      get { return _currentVersionIndex; }
    }
    public VssFileVersion CurrentVersion {
      // Null once the cursor passes the end: with 3 versions, the third NextVersion call moves the
      // index to 3 and returns null.
      get { return _currentVersionIndex >= 0 && _currentVersionIndex < _versions.Count ? _versions[ _currentVersionIndex ] : null; }
    }
    public VssFileVersion NextVersion() {
      _currentVersionIndex += 1;
      return CurrentVersion;
    }
    public override string ToString() {
      return RemoteSpec;
    }
    public override int GetHashCode() {
      return ToString().ToLower().GetHashCode();
    }
  }

  public class VssFileVersion {
    private readonly VssFile _parent;
    private readonly string _vssVersionComment;
    private readonly DateTime _vssVersionDate;
    private readonly string _vssVersionUsername;
    private readonly int _vssVersionNumber;

    private VSSItem _vssVersionFile;

    public static bool IsValid( IVSSVersion version ) {
      // Versions whose action text begins with "label", in any case, are skipped as non-changes.
      return version != null && !version.Action.StartsWith( "label", StringComparison.CurrentCultureIgnoreCase );
    }
    internal VssFileVersion( VssFile parent, IVSSVersion version ) {
      _parent = parent;
      // Blank or whitespace-only comments get a fixed placeholder so grouping by comment still has
      // a key.
      _vssVersionComment = version.Comment.Trim();
      if ( string.IsNullOrEmpty( _vssVersionComment ) )
        _vssVersionComment = "comment missing";
      _vssVersionDate = version.Date;
      _vssVersionUsername = version.Username;
      _vssVersionNumber = version.VersionNumber;
      _vssVersionFile = version.VSSItem;
    }
    public VssFile Parent {
      get { return _parent; }
    }
    public string VssVersionComment {
      get { return _vssVersionComment; }
    }
    public DateTime VssVersionDate {
      get { return _vssVersionDate; }
    }
    public string VssVersionUsername {
      get { return _vssVersionUsername; }
    }
    public int VssVersionNumber {
      get { return _vssVersionNumber; }
    }
    public string SvnVersionDate {
      get {
        DateTime localTime = VssVersionDate;
        // The VSS date is read as local time and converted with the local offset valid at that
        // moment, then written in round-trip format; 12:00 local at +01:00 becomes 11:00 UTC
        // ending in Z.
        return new DateTimeOffset( localTime, TimeZoneInfo.Local.GetUtcOffset( localTime ) ).UtcDateTime.ToString( "O" );
      }
    }
    public string Save() {
      var fileName = _parent.LocalSpec;
      // Writes this version's content to the parent file's local path, replacing any existing
      // copy; the name is passed by reference, so the returned value is what callers check.
      _vssVersionFile.Get( ref fileName, ( int )( VSSFlags.VSSFLAG_GETYES | VSSFlags.VSSFLAG_REPREPLACE ) );
      return fileName;
    }
    public override string ToString() {
      return string.Format( "{0}.{1}", _parent.RemoteSpec, _vssVersionNumber );
    }
    public override int GetHashCode() {
      return ToString().ToLower().GetHashCode();
    }
  }

  public class VssCommitComment {
    private readonly string _comment;
    private readonly List<VssFileVersion> _versions;

    /// <summary>
    /// Keyed by local file name ignoring case, so indexer lookups match whatever casing the caller
    /// uses.
    /// </summary>
    private readonly Dictionary<string, VssFileVersion> _filesToCommit = new Dictionary<string, VssFileVersion>( new CaseInsensitiveStringComparer() );
    private bool _needToGet = true;

    internal VssCommitComment( IGrouping<string, VssFileVersion> group ) {
      _comment = group.Key;
      _versions = new List<VssFileVersion>( group );
    }
    /// <summary>
    /// Fetches the files once and caches the list; only a file present on disk after the get is
    /// committed, and every owner advances to its next version either way. Add throws if two
    /// versions land on the same name ignoring case.
    /// </summary>
    public string[] Get() {
      if ( _needToGet ) {
        _filesToCommit.Clear();
        foreach ( var fileVersion in _versions ) {
          var fileName = fileVersion.Save();
          if ( File.Exists( fileName ) ) {
            _filesToCommit.Add( fileName, fileVersion );
          }
          fileVersion.Parent.NextVersion();
        }
        _needToGet = false;
      }
      return _filesToCommit.Keys.ToArray();
    }
    public string Comment {
      get { return _comment; }
    }
    public override string ToString() {
      return string.Format( "\"{0}\" - {1} change(s)", _comment, _versions.Count );
    }
    public VssFileVersion this[ string fileName ] {
      get { return _filesToCommit[ fileName ]; }
    }
  }
}
