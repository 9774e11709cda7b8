// Stand-in for the SourceSafe automation library, a COM database engine that cannot run here and
// is not rebuilt. It holds only what the converter calls and reads a database kept as plain files
// beside the srcsafe.ini given to Open:
//   versions.txt            one version a line, tab-separated: item spec ($/Project/file.txt),
//                           version number, date yyyy-MM-ddTHH:mm:ss (local time), user, action
//                           (Checked in, Created, Labeled v1, ...) and comment (may be empty);
//   data/<spec>/<number>    each version's content, the spec without its leading $/ (labels have
//                           none; a version without it is one that can no longer be got).
// Projects are the folders the specs imply. User and password are not checked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SourceSafeTypeLib {
  public enum VSSItemType {
    VSSITEM_PROJECT,
    VSSITEM_FILE
  }

  [Flags]
  public enum VSSFlags {
    VSSFLAG_GETYES = 1,
    VSSFLAG_REPREPLACE = 2
  }

  public interface VSSDatabase {
    void Open( string SrcSafeIni, string Username, string Password );
    VSSItem get_VSSItem( string Spec, bool Deleted );
  }

  public interface IVSSItem {
    int Type { get; }
    string Spec { get; }
    string LocalSpec { get; set; }
    IEnumerable Versions { get; }
    IEnumerable get_Items( bool IncludeDeleted );
  }

  public interface IVSSVersion {
    string Action { get; }
    string Comment { get; }
    DateTime Date { get; }
    string Username { get; }
    int VersionNumber { get; }
    VSSItem VSSItem { get; }
  }

  public class VSSDatabaseClass : VSSDatabase {
    private string _folder;
    private List<string[]> _lines;

    public void Open( string SrcSafeIni, string Username, string Password ) {
      if ( !File.Exists( SrcSafeIni ) )
        throw new FileNotFoundException( "SourceSafe database not found", SrcSafeIni );
      _folder = Path.GetDirectoryName( Path.GetFullPath( SrcSafeIni ) );
      _lines = File.ReadAllLines( Path.Combine( _folder, "versions.txt" ) ).Where( n => n.Length > 0 ).Select( n => n.Split( '\t' ) ).ToList();
    }
    /// <summary>
    /// The project at Spec; "$/" is the root.
    /// </summary>
    public VSSItem get_VSSItem( string Spec, bool Deleted ) {
      return new VSSItem( this, null, Spec.TrimEnd( '/' ), true, 0 );
    }
    internal IEnumerable<string[]> Lines {
      get { return _lines; }
    }
    internal string ContentPath( string spec, int versionNumber ) {
      return Path.Combine( _folder, "data", spec.Substring( 2 ), versionNumber.ToString( CultureInfo.InvariantCulture ) );
    }
  }

  /// <summary>
  /// A project or a file; a file item got from a version stands for that version.
  /// </summary>
  public class VSSItem : IVSSItem {
    private readonly VSSDatabaseClass _database;
    private readonly VSSItem _parent;
    private readonly string _spec;
    private readonly bool _isProject;
    private readonly int _versionNumber;
    private string _localSpec;

    internal VSSItem( VSSDatabaseClass database, VSSItem parent, string spec, bool isProject, int versionNumber ) {
      _database = database;
      _parent = parent;
      _spec = spec;
      _isProject = isProject;
      _versionNumber = versionNumber;
    }
    public int Type {
      get { return ( int )( _isProject ? VSSItemType.VSSITEM_PROJECT : VSSItemType.VSSITEM_FILE ); }
    }
    public string Spec {
      get { return _spec == "$" ? "$/" : _spec; }
    }
    public string LocalSpec {
      get { return _localSpec ?? ( _parent != null && _parent.LocalSpec != null ? Path.Combine( _parent.LocalSpec, _spec.Substring( _spec.LastIndexOf( '/' ) + 1 ) ) : null ); }
      set { _localSpec = value; }
    }
    public IEnumerable Versions {
      get {
        return ( from n in _database.Lines
                 where n[ 0 ] == _spec
                 select new VSSVersion( n, new VSSItem( _database, _parent, _spec, false, int.Parse( n[ 1 ], CultureInfo.InvariantCulture ) ) ) ).ToList();
      }
    }
    public IEnumerable get_Items( bool IncludeDeleted ) {
      var prefix = _spec + "/";
      return ( from n in _database.Lines
               where n[ 0 ].StartsWith( prefix )
               let rest = n[ 0 ].Substring( prefix.Length )
               group rest by rest.Split( '/' )[ 0 ] into g
               select new VSSItem( _database, this, prefix + g.Key, g.Any( m => m.Contains( "/" ) ), 0 ) ).ToList();
    }
    /// <summary>
    /// Writes this version's content to Local, replacing the file there; the file gets the current
    /// time, so Subversion sees it changed. A version without content writes nothing.
    /// </summary>
    public void Get( ref string Local, int iFlags ) {
      var content = _database.ContentPath( _spec, _versionNumber );
      if ( File.Exists( content ) )
        File.WriteAllBytes( Local, File.ReadAllBytes( content ) );
    }
  }

  internal class VSSVersion : IVSSVersion {
    private readonly string[] _fields;
    private readonly VSSItem _item;

    internal VSSVersion( string[] fields, VSSItem item ) {
      _fields = fields;
      _item = item;
    }
    public string Action {
      get { return _fields[ 4 ]; }
    }
    public string Comment {
      get { return _fields.Length > 5 ? _fields[ 5 ] : String.Empty; }
    }
    public DateTime Date {
      get { return DateTime.ParseExact( _fields[ 2 ], "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture ); }
    }
    public string Username {
      get { return _fields[ 3 ]; }
    }
    public int VersionNumber {
      get { return int.Parse( _fields[ 1 ], CultureInfo.InvariantCulture ); }
    }
    public VSSItem VSSItem {
      get { return _item; }
    }
  }
}
