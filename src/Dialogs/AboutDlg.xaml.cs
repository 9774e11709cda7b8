/*
 * Shows the program's version details and license text, and opens hyperlinks clicked in the dialog
 * with the system's default handler for their address.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;

namespace Vss2Svn.Dialogs {
  public partial class AboutDlg : Window {
    public AboutDlg() {
      InitializeComponent();
      gInfo.DataContext = FileVersionInfo.GetVersionInfo( Assembly.GetExecutingAssembly().Location );
      // Registered on the window, so a navigate request raised by any hyperlink inside it bubbles
      // up to this handler.
      this.AddHandler( Hyperlink.RequestNavigateEvent, new RoutedEventHandler( OnRequestNavigateEvent ) );
    }
    private void OnRequestNavigateEvent( object sender, RoutedEventArgs e ) {
      Hyperlink hyperlink = e.OriginalSource as Hyperlink;
      if ( hyperlink != null )
        Process.Start( hyperlink.NavigateUri.ToString() );
    }

    private void Window_Loaded( object sender, RoutedEventArgs e ) {
      var content = new FlowDocument();
      var range = new TextRange( content.ContentStart, content.ContentEnd );
      using ( var memoryStream = new MemoryStream() ) {
        using ( var streamWriter = new StreamWriter( memoryStream ) ) {
          streamWriter.Write( Properties.Resources.gpl_3_0 );
          streamWriter.Flush();
          // Rewinding is needed because writing left the position at the end, and Load reads the
          // RTF from the current position.
          memoryStream.Position = 0;
          range.Load( memoryStream, DataFormats.Rtf );
        }
      }
      fdrLicenceDoc.ViewingMode = System.Windows.Controls.FlowDocumentReaderViewingMode.Scroll;
      fdrLicenceDoc.Document = content;
    }
  }
}
